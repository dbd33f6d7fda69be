// Stand-in for the maker's common library (TS.Common.Helper): records the user's registration state
// (3 registered, 2 not) in the program's uninstall entry for the uninstaller. The entry is the HKLM
// key named by the setting "UninstallerRegistryKey"; nothing is written when it is not set or the
// entry does not exist. Windows only.
using System;
using Microsoft.Win32;
using NLog;
using TSCommon;

namespace TS.Common.Helper
{
    /// <summary>
    ///     Uninstall entry status.
    /// </summary>
    public static class UninstallerHelper
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        ///     Writes the status (3 registered, 2 not) as the entry's DWORD "UserRegistryStatus".
        /// </summary>
        public static void UpdateUserRegistryStatus(int status)
        {
            string subKey = AppSetting.Instance().GetValue("UninstallerRegistryKey");
            if (subKey == null)
            {
                return;
            }

            try
            {
                using (RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                           Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default))
                using (RegistryKey key = root.OpenSubKey(subKey, true))
                {
                    key?.SetValue("UserRegistryStatus", status, RegistryValueKind.DWord);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "update uninstaller status failed");
            }
        }
    }
}
