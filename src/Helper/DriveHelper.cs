using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using NLog;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Drive letters and volume labels.
    /// </summary>
    public static class DriveHelper
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Characters a FAT volume label may not hold.
        /// </summary>
        public static readonly char[] InvalidDirveChars = { '*', '?', '/', '\\', '|', '.', ',', ';', ':', '+', '=', '[', ']', '<', '>', '"' };

        /// <summary>
        /// Letters C: to Z: that no drive uses yet, in order, e.g. "E:", "G:".
        /// </summary>
        public static List<string> GetUnallocatedLetters()
        {
            var usedLetters = DriveInfo.GetDrives().Select(d => d.Name.TrimEnd('\\').ToUpperInvariant()).ToList();
            return Enumerable.Range('C', 24).Select(c => $"{(char)c}:").Where(letter => !usedLetters.Contains(letter)).ToList();
        }

        /// <summary>
        /// The first free letter that is not in excludeLetters (letters already planned for other
        /// partitions); null when none is left.
        /// </summary>
        public static string GetUnallocatedLetterOrderBy(List<string> excludeLetters)
        {
            return GetUnallocatedLetters().FirstOrDefault(letter => !excludeLetters.Contains(letter));
        }

        /// <summary>
        /// Unlocks the encrypted volume ("D:") with the password through WMI
        /// (Win32_EncryptableVolume.UnlockWithPassphrase, as BcdCreateHelper's BitLocker calls).
        /// True when the method returns 0; false when no encryptable volume has that letter or WMI
        /// fails.
        /// </summary>
        public static bool BitlockerUnlock(string mountPoint, string password)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher(@"root\CIMV2\Security\MicrosoftVolumeEncryption", "SELECT * FROM Win32_EncryptableVolume"))
                {
                    foreach (ManagementObject volume in searcher.Get())
                    {
                        if (!string.Equals(volume["DriveLetter"] as string, mountPoint, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        return volume.InvokeMethod("UnlockWithPassphrase", new object[] { password }).ToString() == "0";
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "bitlocker unlock");
            }
            return false;
        }
    }
}
