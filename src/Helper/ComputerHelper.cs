using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Facts about this computer and its files.
    /// </summary>
    public static class ComputerHelper
    {
        /// <summary>
        /// STORAGE_DEVICE_NUMBER.DeviceType of a disk (a CD-ROM volume reports 2 with its own
        /// numbering).
        /// </summary>
        private const uint FILE_DEVICE_DISK = 7;

        /// <summary>
        /// Working set of this process in bytes.
        /// </summary>
        public static long GetCurrentProgressMemory()
        {
            using (Process process = Process.GetCurrentProcess())
            {
                return process.WorkingSet64;
            }
        }

        /// <summary>
        /// Letters (without colon, e.g. "E") of the volumes that lie on \\.\PhysicalDrive{deviceNumber}.
        /// Drives that cannot be opened or queried are skipped.
        /// </summary>
        public static List<string> GetLetterByDeviceNumber(uint deviceNumber)
        {
            var letters = new List<string>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                string letter = drive.Name.Substring(0, 1);
                try
                {
                    using (var volume = new DiskDrive.DiskDevice($@"\\.\{letter}:", true))
                    {
                        DiskDrive.STORAGE_DEVICE_NUMBER number = volume.QueryDeviceNumber();
                        if (number.DeviceType == FILE_DEVICE_DISK && number.DeviceNumber == deviceNumber)
                        {
                            letters.Add(letter);
                        }
                    }
                }
                catch
                {
                }
            }
            return letters;
        }

        /// <summary>
        /// The Windows installation id (HKLM\SOFTWARE\Microsoft\Cryptography\MachineGuid); empty
        /// when it cannot be read.
        /// </summary>
        public static string GetMachineGUID()
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (RegistryKey key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
            {
                return key?.GetValue("MachineGuid")?.ToString() ?? string.Empty;
            }
        }

        /// <summary>
        /// MD5 of the file's content as 32 lower-case hex characters.
        /// </summary>
        public static string GenerateMD5ForFile(string filePath)
        {
            using (FileStream stream = File.OpenRead(filePath))
            {
                return Convert.ToHexString(MD5.HashData(stream)).ToLowerInvariant();
            }
        }
    }
}
