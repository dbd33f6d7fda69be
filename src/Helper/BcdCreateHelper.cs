/*
 * Creates and removes Windows boot-store entries that start a WIM image from a RAM disk, and wraps
 * other command-line tools for archive updates, volume automount, BitLocker decryption and its
 * progress, file deletion and restart. Most methods start a hidden cmd.exe or tool with redirected
 * streams and write one command per line to its standard input, ending with exit. They then read
 * standard output to the end, which is what blocks until the process quits, and log that output.
 * CreateBcd and CreateRestorePEBcd each write one entry under its own fixed identifier, and
 * DeleteBcd removes both. Drive letters and device ids are screened by HasShellSpecialChars before
 * they go into command lines. Methods with a try block turn failures into false, while the WMI and
 * status methods let exceptions reach the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using TSCommon;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    public static class BcdCreateHelper
    {
        /// <summary>
        /// Characters that cmd.exe reads as command separators, pipes, redirection, escape, quote
        /// or variable markers, plus CR and LF, which would end a line written to standard input
        /// and start a new command.
        /// </summary>
        private static readonly char[] ShellSpecialChars = { '&', '|', '<', '>', '^', '"', '%', '\r', '\n' };

        /// <summary>
        /// True only for a non-null value holding at least one of these characters. For example
        /// "C:" gives false and "C:&amp;x" gives true, while null gives false and is therefore not
        /// rejected by the callers.
        /// </summary>
        private static bool HasShellSpecialChars(string value)
        {
            return value != null && value.IndexOfAny(ShellSpecialChars) >= 0;
        }

        /// <summary>
        /// 创建启动项
        /// </summary>
        /// <returns></returns>
        public static bool CreateBcd(bool isGptDisk, string systemDriveLetter)
        {
            try
            {
                // Rejected input returns false before any process starts, so nothing is written to
                // the boot store.
                if (HasShellSpecialChars(systemDriveLetter))
                {
                    return false;
                }

                // UseShellExecute must be false for the three redirections to work. The commands
                // are then typed into cmd through StandardInput rather than passed as arguments.
                Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = "cmd.exe";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.CreateNoWindow = true;
                process.Start();

                // ramdiskoptions
                process.StandardInput.WriteLine(@"bcdedit  /create {ramdiskoptions}");
                // The letter is appended as it stands, so it is expected to carry its colon: "C:"
                // gives partition=C: here, and [C:]\PartitionManagerPE\PartitionPE.wim in the
                // device and osdevice lines below.
                process.StandardInput.WriteLine(@"bcdedit  /set {ramdiskoptions} ramdisksdidevice partition=" + systemDriveLetter);
                // 指明sdi位置
                process.StandardInput.WriteLine(@"bcdedit  /set {ramdiskoptions} ramdisksdipath \PartitionManagerPE\WEPE.sdi");

                // Every later set command targets this same fixed identifier. If an entry with it
                // already exists, bcdedit prints an error and cmd still runs the remaining lines,
                // which then update the existing entry.
                process.StandardInput.WriteLine(@"bcdedit /create {66666666-ad8c-11ec-b338-b3781ffaf120} /d ""Partition Manager PE"" /application OSLOADER ");

                // 写入启动项设备
                process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf120} device ramdisk=""[" + systemDriveLetter + "]\\PartitionManagerPE\\PartitionPE.wim,{ramdiskoptions}\"");
                // 写入启动项系统目录
                process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf120} osdevice ramdisk=""[" + systemDriveLetter + "]\\PartitionManagerPE\\PartitionPE.wim,{ramdiskoptions}\"");

                // GPT disks are booted through UEFI and take the EFI loader, while other disks
                // take the BIOS loader; both paths lie inside the RAM-disk image.
                if (isGptDisk)
                {
                    // 写入UEFI启动文件
                    process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf120} path \windows\system32\boot\winload.efi");
                }
                else
                {
                    // 写入legacy启动文件
                    process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf120} path \windows\system32\boot\winload.exe");
                }

                // These settings mark the entry as a Windows PE boot whose system root is \windows
                // inside the image.
                process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf120} locale zh-CN");
                process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf120} systemroot \windows");
                process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf120} detecthal yes");
                process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf120} winpe yes");
                process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf120} pae forceenable");
                // 启动项 置于启动菜单最前面
                process.StandardInput.WriteLine(@"bcdedit /displayorder {66666666-ad8c-11ec-b338-b3781ffaf120} /addfirst");

                // Besides being first in the menu, the entry becomes the default, so an unattended
                // next boot starts the PE image.
                process.StandardInput.WriteLine(@"bcdedit /default {66666666-ad8c-11ec-b338-b3781ffaf120}");

                // exit ends cmd and closes its output; without it the ReadToEnd below would never
                // return.
                process.StandardInput.WriteLine(@"exit");

                // This read is the only wait for the shell to finish, since there is no
                // WaitForExit.
                string result = process.StandardOutput.ReadToEnd();

                LoggerHelper.Log.Info("Create bcd----------------------------------");
                LoggerHelper.Log.Info(result);
                // True means only that the shell ran to the end. A failing bcdedit line shows up
                // in the logged output, not in the result.
                return true;
            }
            catch (Exception ex)
            {
                // Failures to start cmd or to use its streams are logged and reported as false.
                LoggerHelper.Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Runs the same sequence as CreateBcd, but with the RestorePE folder, the
        /// PartitionRestorePE.wim image and a second fixed identifier, so both entries can sit in
        /// the store together. Both methods write the one shared {ramdiskoptions} object, so
        /// whichever runs last sets its SDI device and path and also becomes the default entry.
        /// </summary>
        public static bool CreateRestorePEBcd(bool isGptDisk, string systemDriveLetter)
        {
            try
            {
                if (HasShellSpecialChars(systemDriveLetter))
                {
                    return false;
                }

                Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = "cmd.exe";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.CreateNoWindow = true;
                process.Start();

                // ramdiskoptions
                process.StandardInput.WriteLine(@"bcdedit  /create {ramdiskoptions}");
                process.StandardInput.WriteLine(@"bcdedit  /set {ramdiskoptions} ramdisksdidevice partition=" + systemDriveLetter);
                // 指明sdi位置
                process.StandardInput.WriteLine(@"bcdedit  /set {ramdiskoptions} ramdisksdipath \PartitionManagerRestorePE\WEPE.sdi");

                // This identifier differs from CreateBcd's only in its last digit, and DeleteBcd
                // removes both by these exact values.
                process.StandardInput.WriteLine(@"bcdedit /create {66666666-ad8c-11ec-b338-b3781ffaf121} /d ""Partition Manager Restore PE"" /application OSLOADER ");

                // 写入启动项设备
                process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf121} device ramdisk=""[" + systemDriveLetter + "]\\PartitionManagerRestorePE\\PartitionRestorePE.wim,{ramdiskoptions}\"");
                // 写入启动项系统目录
                process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf121} osdevice ramdisk=""[" + systemDriveLetter + "]\\PartitionManagerRestorePE\\PartitionRestorePE.wim,{ramdiskoptions}\"");

                if (isGptDisk)
                {
                    // 写入UEFI启动文件
                    process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf121} path \windows\system32\boot\winload.efi");
                }
                else
                {
                    // 写入legacy启动文件
                    process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf121} path \windows\system32\boot\winload.exe");
                }

                process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf121} locale zh-CN");
                process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf121} systemroot \windows");
                process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf121} detecthal yes");
                process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf121} winpe yes");
                process.StandardInput.WriteLine(@"bcdedit  /set {66666666-ad8c-11ec-b338-b3781ffaf121} pae forceenable");
                // 启动项 置于启动菜单最前面
                process.StandardInput.WriteLine(@"bcdedit /displayorder {66666666-ad8c-11ec-b338-b3781ffaf121} /addfirst");

                process.StandardInput.WriteLine(@"bcdedit /default {66666666-ad8c-11ec-b338-b3781ffaf121}");

                process.StandardInput.WriteLine(@"exit");

                string result = process.StandardOutput.ReadToEnd();

                LoggerHelper.Log.Info("Create bcd----------------------------------");
                LoggerHelper.Log.Info(result);
                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 删除启动项
        /// </summary>
        /// <returns></returns>
        public static bool DeleteBcd()
        {
            try
            {
                Process process = new System.Diagnostics.Process {
                    StartInfo = 
                    {
                        FileName = "cmd.exe",
                        UseShellExecute = false,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true
                    }};
                process.Start();

                // Removes both entries written by the two create methods. A missing entry only
                // prints an error inside cmd, and true is still returned. The shared
                // {ramdiskoptions} object is left in the store.
                process.StandardInput.WriteLine(@"bcdedit /delete {66666666-ad8c-11ec-b338-b3781ffaf120}");
                process.StandardInput.WriteLine(@"bcdedit /delete {66666666-ad8c-11ec-b338-b3781ffaf121}");
                process.StandardInput.WriteLine(@"exit");

                process.StandardOutput.ReadToEnd();
                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
                return false;
            }
        }


        /// <summary>
        /// 通过调用内置的 7z.exe 压缩程序来更新压缩文件中的一个文件
        /// </summary>
        /// <param name="sourceFileFullName">需要添加或覆盖到压缩文件中的文件名称。如果更新已存在的文件，则新的文件将覆盖已有文件</param>
        /// <param name="targetZWimPath">要更新的压缩文件的文件名称（的绝对或相对路径）</param>
        /// <param name="excu7ZPath">7z.exe 的路径</param>
        /// <returns></returns>
        public static bool updateZipFileByCall7z(string sourceFilePath, string sourceFileFullName, string targetZWimPath, string excu7ZPath)
        {
            // The 7z path and each file name are wrapped in double quotes so that spaces survive.
            // u is the 7-Zip update command, which adds the file or replaces the archived copy of
            // the same name. For example, C:\Tools\7z.exe with archive a.wim and file b.json gives
            // "C:\Tools\7z.exe" u "a.wim" "b.json".
            string shellPath = "\"" + excu7ZPath + "\"";
            string cmd = (shellPath + " u " + "\"" + targetZWimPath + "\" " + "\"" + sourceFileFullName + "\"");//如果要更新的压缩文件不存在于本函数所在目录，则要添加压缩文件的相对或绝对路径
            try
            {
                // Output and error are decoded as UTF-8 here, unlike the other shells in this
                // class.
                Process process = new System.Diagnostics.Process {
                    StartInfo = 
                    {
                        FileName = "cmd.exe",
                        UseShellExecute = false,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true,
                        StandardOutputEncoding = System.Text.Encoding.UTF8,
                        StandardErrorEncoding = System.Text.Encoding.UTF8
                    }};
                process.Start();
                // Relative archive and file names resolve against the temp folder under the
                // process's current directory, which need not be the executable's folder.
                process.StandardInput.WriteLine("cd \"" + System.Environment.CurrentDirectory + "\\temp\""); //切换到temp目录下去执行7z更新
                process.StandardInput.WriteLine(cmd);
                process.StandardInput.WriteLine("exit");
                string result = process.StandardOutput.ReadToEnd();

                LogHelper.Instance.Info("replace json file----------------------------");
                LogHelper.Instance.Info(result);

                // Success is read from the text of 7-Zip's report: the output is upper-cased and
                // searched for EVERYTHING IS OK, and any output lacking that phrase returns false.
                if (result.ToUpper().IndexOf("EVERYTHING IS OK") > -1)
                {
                    LogHelper.Instance.Info("updateZipFileByCall7z File " + cmd + " OK!");
                    return true;
                }
                else
                {
                    LogHelper.Instance.Info("updateZipFileByCall7z File " + cmd + " Error!");
                    return false;
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
                return false;
            }
        }


        /// <summary>
        /// 修复AutoMount
        /// </summary>
        /// <returns></returns>
        public static bool RepairAutoMount()
        {
            try
            {
                // diskpart is started directly here and reads its commands from standard input.
                // automount enable turns on automatic mounting of new volumes, and true comes back
                // whenever diskpart exits, whatever it printed.
                Process process = new System.Diagnostics.Process {
                    StartInfo = 
                    {
                        FileName = "diskpart.exe",
                        UseShellExecute = false,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true
                    }};
                process.Start();

                process.StandardInput.WriteLine(@"automount enable");
                process.StandardInput.WriteLine(@"exit");

                string result = process.StandardOutput.ReadToEnd();

                LogHelper.Instance.Info("repair AutoMount----------------------------");
                LogHelper.Instance.Info(result);
                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 清除预解密密钥
        /// </summary>
        /// <returns></returns>
        public static bool ClearAllKey(string deviceid)
        {
            try
            {
                if (HasShellSpecialChars(deviceid))
                {
                    return false;
                }

                ProcessStartInfo proStartInfo = new ProcessStartInfo();
                proStartInfo.FileName = "cmd.exe";
                // /c makes cmd run this single manage-bde command and then exit. -autounlock
                // -ClearAllKeys removes every stored automatic-unlock key for the given volume.
                proStartInfo.Arguments = $"/c manage-bde -autounlock -ClearAllKeys {deviceid}";
                proStartInfo.CreateNoWindow = true;
                proStartInfo.UseShellExecute = false;
                proStartInfo.RedirectStandardOutput = true;
                proStartInfo.RedirectStandardError = true;

                var process = new Process();
                process.StartInfo = proStartInfo;
                process.Start();
                // The exit is awaited before the output is read. The result comes from the exit
                // code: 0 returns true and any other value returns false, while the output is only
                // logged.
                process.WaitForExit();

                string output = process.StandardOutput.ReadToEnd();
                LogHelper.Instance.Info($"ClearAllKey----------------------------");
                LogHelper.Instance.Info(output);

                // 检查退出代码
                if (process.ExitCode == 0)
                {
                    LogHelper.Instance.Info($"ClearAllKey has been removed from drive {deviceid}");
                    return true;
                }
                else
                {
                    LogHelper.Instance.Info($"Failed to ClearAllKey from drive {deviceid}");
                    return false;
                }
            }
            catch(Exception ex)
            {
                LoggerHelper.Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 移除BitLocker
        /// </summary>
        /// <returns></returns>
        public static bool RemoveBitLocker(string deviceid)
        {
            try
            {
                if (HasShellSpecialChars(deviceid))
                {
                    return false;
                }

                ProcessStartInfo proStartInfo = new ProcessStartInfo();
                proStartInfo.FileName = "cmd.exe";
                // Asks manage-bde to decrypt the volume; the appended backslash turns "C:" into
                // C:\. Progress afterwards is read by RemoveLockStatus or RemoveLockStatusFromWmi,
                // and the exit code decides the result as in ClearAllKey.
                proStartInfo.Arguments = $"/c manage-bde -off {deviceid}\\";
                proStartInfo.CreateNoWindow = true;
                proStartInfo.UseShellExecute = false;
                proStartInfo.RedirectStandardOutput = true;
                proStartInfo.RedirectStandardError = true;

                var process = new Process();
                process.StartInfo = proStartInfo;
                process.Start();
                process.WaitForExit();

                string output = process.StandardOutput.ReadToEnd();
                LogHelper.Instance.Info($"RemoveBitLocker----------------------------");
                LogHelper.Instance.Info(output);

                // 检查退出代码
                if (process.ExitCode == 0)
                {
                    LogHelper.Instance.Info($"BitLocker has been removed from drive {deviceid}");
                    return true;
                }
                else
                {
                    LogHelper.Instance.Info($"Failed to remove BitLocker from drive {deviceid}");
                    return false;
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Looks up the BitLocker WMI volume by DeviceID and calls its Decrypt method. There is no
        /// try block, so WMI errors and a null deviceid throw to the caller.
        /// </summary>
        public static bool RemoveBitLockerFromWmi(string deviceid)
        {
            string scope = @"root\CIMV2\Security\MicrosoftVolumeEncryption";
            // For the WQL string literal, backslashes are doubled and single quotes escaped, so a
            // volume path \\?\Volume{x}\ appears as \\\\?\\Volume{x}\\ in the query.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, $"SELECT * FROM Win32_EncryptableVolume Where DeviceID='{deviceid.Replace("\\", "\\\\").Replace("'", "\\'")}'");
            var managementObjectCollection = searcher.Get();
            foreach (ManagementObject managementObject in managementObjectCollection)
            {
                LogHelper.Instance.Info($"尝试解密卷: {managementObject["DriveLetter"]}");
                object ret = managementObject.InvokeMethod("Decrypt", new object[] { 0 });

                // Only the first matching volume is handled, since both branches return. A return
                // value of 0 means Decrypt was accepted; anything else, including null, is logged
                // and gives false.
                if (ret != null && ret.ToString() == "0")
                {
                    return true;
                }
                else
                {
                    LogHelper.Instance.Info($"解密启动失败，错误代码: {ret}");
                    return false;
                }
            }
            // Reached only when no volume matched the device id.
            return false;
        }

        /// <summary>
        /// Reads manage-bde -status for the drive and turns the first percentage in the report into
        /// a decryption progress. Returns true once that percentage is 0, or when no percentage is
        /// found.
        /// </summary>
        public static bool RemoveLockStatus(string driveLetter, double currProgress, out double decryptProgress)
        {
            ProcessStartInfo proStartInfo = new ProcessStartInfo
            {
                FileName = "manage-bde.exe",
                Arguments = $"-status {driveLetter}\\",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };

            using (Process process = new Process())
            {
                process.StartInfo = proStartInfo;
                process.Start();

                while (!process.StandardOutput.EndOfStream)
                {
                    // ReadToEnd takes the whole report at once, so the loop body runs at most
                    // once. The first number followed by % is taken as the share still encrypted.
                    string line = process.StandardOutput.ReadToEnd();
                    var match = System.Text.RegularExpressions.Regex.Match(line, @"(\d+(\.\d+)?)%");
                    if (match.Success)
                    {
                        double result = -1;
                        // If the parse fails, result is left at 0, which counts as fully
                        // decrypted.
                        double.TryParse(match.Groups[1].Value, out result);

                        LogHelper.Instance.Info($"{result}");

                        // Progress is 100 minus that share and never drops below currProgress:
                        // 37.5% gives 62.5, but with currProgress 70 the value stays at 70.
                        decryptProgress = 100 - result;
                        if(decryptProgress < currProgress)
                        {
                            decryptProgress = currProgress;
                        }

                        return result == 0;
                    }
                }
            }

            // When the output is empty or holds no percentage, progress is -1 and true is
            // returned.
            decryptProgress = -1;
            return true;
        }

        /// <summary>
        /// Follows the same contract as RemoveLockStatus, but reads the WMI GetConversionStatus
        /// method of the volume whose DriveLetter matches, such as "C:". Only the first match is
        /// read, and errors are not caught.
        /// </summary>
        public static bool RemoveLockStatusFromWmi(string driveLetter, double currProgress, out double decryptProgress)
        {
            string scope = @"root\CIMV2\Security\MicrosoftVolumeEncryption";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, $"SELECT * FROM Win32_EncryptableVolume Where DriveLetter='{driveLetter.Replace("\\", "\\\\").Replace("'", "\\'")}'");
            var managementObjectCollection = searcher.Get();
            foreach (ManagementObject managementObject in managementObjectCollection)
            {
                ManagementBaseObject inParams = managementObject.GetMethodParameters("GetConversionStatus");
                ManagementBaseObject outParams = managementObject.InvokeMethod("GetConversionStatus", inParams, null);
                // PercentageComplete is converted to int: a value of 40 gives a progress of 60
                // unless currProgress is higher, and only 0 returns true.
                var per = Convert.ToInt32(outParams["PercentageComplete"]);
                decryptProgress = 100 - per;
                if(decryptProgress < currProgress)
                {
                    decryptProgress = currProgress;
                }

                return per == 0;
            }

            // With no matching volume, progress is -1 and true is returned, as in
            // RemoveLockStatus.
            decryptProgress = -1;
            return true;
        }

        //删除指定文件
        public static void DeleteFileOrDirectory(string fileFullPath)
        {
            try
            {
                if (File.Exists(fileFullPath) || Directory.Exists(fileFullPath))
                {
                    // The attributes tell a directory, which is removed together with all its
                    // contents, apart from a file. Errors are logged and swallowed, so the caller
                    // gets no sign of failure.
                    if ((File.GetAttributes(fileFullPath) & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        Directory.Delete(fileFullPath, true);
                    }
                    else
                    {
                        File.Delete(fileFullPath);
                    }
                    File.Delete(fileFullPath);
                }
            }
            catch(Exception ex)
            {
                LoggerHelper.Log.Error(ex);
                return;
            }
        }

        public static bool SystemRestart()
        {
            try
            {
                Process process = new System.Diagnostics.Process {
                    StartInfo = 
                    {
                        FileName = "cmd.exe",
                        UseShellExecute = false,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true
                    }};
                process.Start();

                // The restart command is typed into cmd. True comes back once the shell exits,
                // whether or not that command was found.
                process.StandardInput.WriteLine(@"pecmd shut r");
                process.StandardInput.WriteLine(@"exit");


                string result = process.StandardOutput.ReadToEnd();

                LogHelper.Instance.Info("SystemRestart----------------------------");
                LogHelper.Instance.Info(result);
                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
                return false;
            }
        }

    }
}
