/*
 * Ties a boot configuration to one disk and to the Windows install it was made on.
 * GeneralConfigInfo and GeneralConfigBackupRestoreInfo each build a PEConfigInfo that holds the
 * disk's fix GUID as its ID and a new GUID as a marker file name. They then write that marker file
 * into the running system's System32\config folder. The static constructor reads PEGuidInfo.json
 * from the current directory and sets IsPeCopy by searching every local drive for a Windows
 * install that has that marker. CheckIsHaveConfigFile looks for the JSON on drive roots and sets
 * IsRegisterPE when the JSON's ID matches the disk it is on. Both readers overwrite the shared
 * PEConfig.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using NLog;
using TS.Common.Helper.DiskDrive;
using TS.Language;

namespace WindowsPartitionManager.Helper
{
    public static class PEConfigHelper
    {
        /// <summary>
        /// Holds the config most recently parsed, either by the static constructor or by
        /// CheckIsHaveConfigFile. It is null until a file has been read and parsed to an object.
        /// </summary>
        public static PEConfigInfo PEConfig { get; private set; }
        /// <summary>
        /// Set while the type initialises, to the file in the process's current directory at that
        /// moment, whether or not the file exists.
        /// </summary>
        public static string ConfigPath { get; private set; }
        /// <summary>
        /// Set once in the static constructor. It is false only when the JSON loaded and some local
        /// drive holds a Windows install with its marker file; it is true in every other case,
        /// exceptions included.
        /// </summary>
        public static bool IsPeCopy { get; private set; }

        /// <summary>
        /// Only CheckIsHaveConfigFile sets this to true, and only when an ID matches; nothing here
        /// sets it back to false.
        /// </summary>
        public static bool IsRegisterPE { get; private set; }

        /// <summary>
        /// Runs once, on first use of any member, so IsPeCopy reflects the current directory and
        /// the drives present at that moment.
        /// </summary>
        static PEConfigHelper()
        {
            IsPeCopy = GetPEConfig();
        }

        private static bool GetPEConfig()
        {
            try
            {
                ConfigPath = Path.Combine(Environment.CurrentDirectory, "PEGuidInfo.json");
                if (File.Exists(ConfigPath))
                {
                    using (FileStream fs = new FileStream(ConfigPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (StreamReader sr = new StreamReader(fs, Encoding.UTF8)) PEConfig = sr.ReadToEnd().DerializeJson<PEConfigInfo>();
                }
                // A missing file and JSON that parses to null are handled the same way: both count
                // as a copy.
                if (PEConfig is null)
                {
                    LogManager.GetCurrentClassLogger().Info("PEGuidInfo.json file is not find");
                    return true;
                }

                // Skips drives with no root directory, unknown drives, network drives and drives
                // that are not ready. The result is true unless a remaining drive passes
                // IsContainWindowsSystem. For example, if C:\ holds Windows and the marker named
                // in GuidFileName, the result is false.
                return !DriveInfo.GetDrives().Where(p => p.DriveType != DriveType.NoRootDirectory && p.DriveType != DriveType.Unknown
                 && p.DriveType != DriveType.Network && p.IsReady).Any(s => IsContainWindowsSystem(s.Name, PEConfig));
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e);
                // Any failure, such as an unreadable file or a drive that throws while probed, is
                // logged and treated as a copy.
                return true;
            }
        }
        /// <summary>
        /// 检查是否存在配置文件
        /// </summary>
        /// <returns></returns>
        public static bool CheckIsHaveConfigFile()
        {
            try
            {
                bool isExist = false;
                // A null list from GetAllDriveLetters becomes an empty one, so the loop is skipped
                // and false is returned.
                List<string> list = DiskDevice.GetAllDriveLetters() ?? new List<string>();
                if (list != null && list.Any())
                {
                    foreach (var item in list)
                    {
                        var path = Path.Combine(item, "PEGuidInfo.json");
                        if (File.Exists(path))
                        {
                            LoggerHelper.Log.Info("config path is " + path);
                            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                            using (StreamReader sr = new StreamReader(fs, Encoding.UTF8))
                            {
                                // PEConfig is overwritten by every file parsed. After a scan with
                                // no match it holds the last file read, not a matching one.
                                PEConfig = sr.ReadToEnd().DerializeJson<PEConfigInfo>();
                                LoggerHelper.Log.Info("PEConfig ID is " + PEConfig?.ID);
                                if (PEConfig is not null)
                                {
                                    // Backslashes are stripped from the drive root to form the
                                    // volume path, so a root of "E:\" opens \\.\E:.
                                    using (var disk = new TS.Common.Helper.DiskDrive.DiskDevice($@"\\.\{item.Replace("\\", "")}", true))
                                    {
                                        // The serial number and layout GUID are only logged; only
                                        // the fix GUID takes part in the match.
                                        string serialNumber = disk.QueryDiskSerialNumber();
                                        LoggerHelper.Log.Info("serialNumber is " + serialNumber);
                                        string diskLayout = disk.QueryDiskLayoutGuid();
                                        LoggerHelper.Log.Info("diskLayout is " + diskLayout);
                                        string fixGuid = disk.QueryDiskFixGuid();
                                        LoggerHelper.Log.Info("fixGuid is " + fixGuid);
                                        // This is an exact, case-sensitive string comparison. The
                                        // first match ends the scan and sets IsRegisterPE.
                                        if (PEConfig.ID == fixGuid)
                                        {
                                            isExist = true;
                                            IsRegisterPE = true;
                                            return isExist;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return isExist;
            }
            catch (Exception e)
            {
                // An exception on any drive, even after earlier drives failed to match, ends the
                // whole scan with false.
                LogManager.GetCurrentClassLogger().Error(e);
                return false;
            }
        }

        /// <summary>
        /// Reports whether a drive root holds a Windows install that also carries this config's
        /// marker file; all five files must exist. When GuidFileName is null, the last path is the
        /// config folder itself, File.Exists reports false for it, and so does this method.
        /// driveLetter must be a root such as "C:\", because Path.Combine with "C:" would build the
        /// relative path "C:Windows".
        /// </summary>
        public static bool IsContainWindowsSystem(string driveLetter, PEConfigInfo config)
        {
            string explorerExePath = Path.Combine(driveLetter, "Windows", "explorer.exe");
            string samPath = Path.Combine(driveLetter, "Windows", "System32", "config", "SAM");
            string softwarePath = Path.Combine(driveLetter, "Windows", "System32", "config", "SOFTWARE");
            string systemPath = Path.Combine(driveLetter, "Windows", "System32", "config", "SYSTEM");
            string guidfilePath = Path.Combine(driveLetter, "Windows", "System32", "config", config.GuidFileName ?? "");
            if (File.Exists(explorerExePath) && File.Exists(samPath)
                && File.Exists(softwarePath) && File.Exists(systemPath)
                && File.Exists(guidfilePath))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a config tied to the disk behind the given letter, and writes its marker file
        /// into the running system's System32\config folder, which is where IsContainWindowsSystem
        /// later looks on each drive. Returns null when the disk ID is empty or when any step
        /// throws, for example when writing to that folder is refused.
        /// </summary>
        public static PEConfigInfo GeneralConfigInfo(string letter)
        {
            try
            {
                // GuidFileName is a new GUID string, so each call names a different marker file.
                // The language key is the current language service setting.
                var config = new PEConfigInfo()
                {
                    PELanguageKey = LanguageService.Instance.RegLanName,
                    GuidFileName = Guid.NewGuid().ToString()
                };
                // The letter is inserted as given, so it has no trailing backslash: "E:" opens
                // \\.\E:.
                using (var disk = new TS.Common.Helper.DiskDrive.DiskDevice($@"\\.\{letter}", true))
                {
                    config.ID = disk.QueryDiskFixGuid();
                }

                if (string.IsNullOrEmpty(config.ID))
                    return null;

                // The path is built from the running Windows folder, not from the target letter.
                string txtfile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), @"System32\config", config.GuidFileName ?? "");
                // With a fresh GUID name the file is very unlikely to exist. If it does exist, it
                // is left untouched and the config is still returned.
                if (!File.Exists(txtfile))
                {
                    using (var fs = new FileStream(txtfile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        fs.Seek(0, SeekOrigin.Begin);//设置fs的当前读取位置为开头。 
                        fs.SetLength(0);//设置fs的长度，这里设为0，也就是末尾  
                        // No byte order mark is written, so the file holds exactly the GUID text
                        // and a line break.
                        UTF8Encoding utf8encoder = new UTF8Encoding(false);
                        using (var sw = new StreamWriter(fs, utf8encoder))
                        {
                            sw.WriteLine(config.GuidFileName ?? "");
                        }
                    }
                }
                return config;
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e);
                return null;
            }
        }

        /// <summary>
        /// Does the same as GeneralConfigInfo but also stores the given backup file path in the
        /// config. It writes the marker the same way and returns null in the same cases.
        /// </summary>
        public static PEConfigInfo GeneralConfigBackupRestoreInfo(string letter, string backup_file_path)
        {
            try
            {
                var config = new PEConfigInfo()
                {
                    PELanguageKey = LanguageService.Instance.RegLanName,
                    GuidFileName = Guid.NewGuid().ToString(),
                    BackupFilePath = backup_file_path
                };
                using (var disk = new TS.Common.Helper.DiskDrive.DiskDevice($@"\\.\{letter}", true))
                {
                    config.ID = disk.QueryDiskFixGuid();
                }

                if (string.IsNullOrEmpty(config.ID))
                    return null;

                string txtfile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), @"System32\config", config.GuidFileName ?? "");
                if (!File.Exists(txtfile))
                {
                    using (var fs = new FileStream(txtfile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        fs.Seek(0, SeekOrigin.Begin);//设置fs的当前读取位置为开头。 
                        fs.SetLength(0);//设置fs的长度，这里设为0，也就是末尾  
                        UTF8Encoding utf8encoder = new UTF8Encoding(false);
                        using (var sw = new StreamWriter(fs, utf8encoder))
                        {
                            sw.WriteLine(config.GuidFileName ?? "");
                        }
                    }
                }
                return config;
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e);
                return null;
            }
        }
    }
}
