// Stand-in for the maker's common library (TS.Common.Helper): reads and writes values under
// HKEY_LOCAL_MACHINE (64-bit view on a 64-bit system). Windows only.
using System;
using Microsoft.Win32;

namespace TS.Common.Helper
{
    /// <summary>
    ///     Values under HKEY_LOCAL_MACHINE.
    /// </summary>
    public static class RegistryHelper
    {
        private static RegistryKey OpenBase()
        {
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default);
        }

        /// <summary>
        ///     The value converted to T; default when the key or value is missing.
        /// </summary>
        public static T ReadKey<T>(string subKey, string name)
        {
            using (RegistryKey root = OpenBase())
            using (RegistryKey key = root.OpenSubKey(subKey))
            {
                object value = key?.GetValue(name);
                if (value == null)
                {
                    return default(T);
                }

                return value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T));
            }
        }

        /// <summary>
        ///     Whether the value exists.
        /// </summary>
        public static bool RegistryKeyExists(string subKey, string name)
        {
            using (RegistryKey root = OpenBase())
            using (RegistryKey key = root.OpenSubKey(subKey))
            {
                return key?.GetValue(name) != null;
            }
        }

        /// <summary>
        ///     Writes a DWORD value, creating the key when needed.
        /// </summary>
        public static void WriteKey(string subKey, string name, int value)
        {
            using (RegistryKey root = OpenBase())
            using (RegistryKey key = root.CreateSubKey(subKey, true))
            {
                key.SetValue(name, value, RegistryValueKind.DWord);
            }
        }
    }
}
