/*
 * Restores a system backup to a chosen disk, either directly or by preparing a local PE
 * environment and rebooting into it. StartRestoreSystemBackupCommand validates the target and
 * backup file, then picks the path: a plain target restores at once, while a system, page-file or
 * application disk starts a chain of downloads on the shared SingleDownloadClient. The chain is
 * DownLoadConfig, then OnDownloadFileCompleted, then ReadDownloadConfig, which downloads the zip
 * with its MD5 in UserState, then OnDownloadFileCompleted again, then ReadDownloadISO, then
 * OnBurningPE. Handlers are detached before every reattach so each stage has one subscription. Any
 * failure goes through DisplayDownloadError, which switches the view to the failed state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using TS.Common;
using TS.Downloader;
using TS.MvvmLight.Threading;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Managers;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Dialogs
{
    public partial class BackupRestoreImpartVM : BackupPageVMBase
    {
        /// <summary>
        /// 系统引导还原命令
        /// </summary>
        private void StartRestoreSystemBackupCommand()
        {
            GAHelper.SendGAReport(GACategory.BackupRestore, GAction.ClickStore, "OS");
            // Stops silently when CheckRegister rejects the "OSBackup" feature; any dialog is left
            // to that call.
            if (!CheckRegister("OSBackup"))
            {
                return;
            }
            _logger.Info("Start System Restore");
            if (SelectSystemRestoreTargetDiskItem == null)
            {
                _logger.Info("Select System Restore Target Disk is null");
                DialogHelper.ShowDialogAsync(LanguageHelper.GetString("RestoreDiskPart_NotSelectTargetItem_DialogText"),
                    LanguageHelper.GetString("Btn_Sure"), null, MessageIcon.Warn);
                return;
            }
            // The backup is looked up again from SelectBackupValue; OnBurningPE repeats this
            // lookup later rather than keeping this document.
            var backDocument = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
            if (backDocument == null || !File.Exists(backDocument.BackupFile_Path) || string.IsNullOrEmpty(backDocument.BackupFile_Path))
            {
                _logger.Info("Document is null, path is nulll, path not exists");
                DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_BackupSourceMiss_ReselectBackup_DialogText"),
                    LanguageHelper.GetString("Btn_Sure"), null, MessageIcon.Warn);
                return;
            }
            // Only the drive letter of the backup file is kept, e.g. "D:\Backups\os.bak" gives
            // root "D:\" and then "D", for comparison with partition mount points.
            var backup_file_letter = Path.GetPathRoot(backDocument.BackupFile_Path).Substring(0, 1);

            // 向导的候选磁盘是来自于PE提供的数据，这里检查选中的磁盘是否有效（备份文件不在目标盘）
            if (SelectSystemRestoreTargetDiskItem.Partitions
                    .Any(e => e.Partition_type == PartitionType.Normal && !string.IsNullOrEmpty(e.Mount_point) && e.Mount_point.Substring(0, 1).Equals(backup_file_letter, System.StringComparison.OrdinalIgnoreCase)))
            {
                _logger.Info("Backup File on Target Disk");
                DialogHelper.ShowDialogAsync(
                    LanguageHelper.GetString("RestoreSystem_BackupFileOnTargetDisk_DialogText"),
                    LanguageHelper.GetString("Btn_Sure"), null, MessageIcon.Warn);
                return;
            }

            var hasVmemory = SelectSystemRestoreTargetDiskItem.Partitions.Any(e => e.Is_set_Vmemory);
            var hasAppInstallPart = SelectSystemRestoreTargetDiskItem.Partitions.Any(e => e.IsExistCurrentProcess());
            var isSystemDisk = SelectSystemRestoreTargetDiskItem.Is_system_disk;
            _logger.Info($"System Restore Chec，isSystemDisk：{isSystemDisk}，hasVmemory：{hasVmemory}，hasAppInstallPart：{hasAppInstallPart}");
            // A target that is the system disk, holds a page file, or has a partition for which
            // IsExistCurrentProcess is true cannot be restored from the running system, so the PE
            // download path is taken; otherwise the restore starts directly.
            if (isSystemDisk || hasVmemory || hasAppInstallPart)
            {
                //需要重启安装程序
                if (GetBiosSystemFamilyIsSurface())
                {
                    DialogHelper.ShowDialogAsync(
                        LanguageHelper.GetString("BackupRestore_WinIsSurfaceType_TipDialogText"),
                        LanguageHelper.GetString("Btn_Sure"), null, MessageIcon.Warn);
                    return;
                }
                if (!DialogHelper.ShowDialogNotBackGray(LanguageHelper.GetString("RestoreSystem_NeedCreateLocalPETip_DialogText"), LanguageHelper.GetString("Backup_Confirm_Btn"),
                        LanguageHelper.GetString("Backup_Cacnel_Btn"), MessageIcon.Warn, true))
                {
                    return;
                }
                // Resets the progress view before the downloads start; _startTime is the base for
                // ConsumedTime in progress updates and for the duration sent on failure.
                _systemRestoreIsPEProccess = true;
                IsNotSystemRestorePEPro = false;
                RestoreErrorCode = ErrorCode.None;
                ProcessViewType = BackupRestoreProcessViewType.BackupRestoring;
                FileRestoreSavePath = SelectSystemRestoreTargetDiskItem.Name;
                _startTime = DateTime.UtcNow;
                ConsumedTime = TimeSpan.Zero;
                // Only starts the asynchronous config download; the remaining steps run from the
                // download completion handler.
                DownLoadConfig();
            }
            else
            {
                GAHelper.SendGAReport(GACategory.BackupRestore, GAction.ClickTipsOfRestore, "OS");
                if (!DialogHelper.ShowDialogNotBackGray(LanguageHelper.GetString("RestoreSystem_FormatDisk_BackupDiskDataTip_DialogText"),
                        LanguageHelper.GetString("Backup_Confirm_Btn"), LanguageHelper.GetString("Backup_Cacnel_Btn"), MessageIcon.Warn, true))
                {
                    return;
                }
                _systemRestoreIsPEProccess = false;
                // The direct path passes the first entry of DiskPartManagerItemCollection, which
                // is null when the collection is empty.
                StartRestoreSystemBackup(DiskPartManagerItemCollection.FirstOrDefault(), SelectSystemRestoreTargetDiskItem, backDocument);
            }
        }

        /// <summary>
        /// Ends the PE preparation on any error: it detaches both handlers from the shared client,
        /// disposes it, records the error code and shows the failed view, all on the UI thread.
        /// </summary>
        private void DisplayDownloadError(ErrorCode errorCode)
        {
            DispatcherHelper.SyncRunOnUI(() =>
            {
                try
                {
                    _logger.Info($"PE Create Error：{errorCode}");
                    // The cast throws if the singleton is not a MultiDownloadClient; the catch
                    // below still sets the same failure state, so the view always leaves the
                    // restoring screen.
                    var client = (MultiDownloadClient)SingleDownloadClient.Instance;
                    client.DownloadProgressChanged -= OnDownloadProgressChanged;
                    client.DownloadFileCompleted -= OnDownloadFileCompleted;
                    client.Dispose();
                    RestoreErrorCode = errorCode;
                    IsNotSystemRestorePEPro = true;
                    ProcessViewType = BackupRestoreProcessViewType.BackupRestoreFailed;
                    // Reports the failure with an empty pipe-info list, zero counts and the
                    // elapsed minutes since _startTime.
                    GAUserBackUpOperation.SendRestoreFinish("Fail", new List<FileBackUpPipeFormatInfo>(), errorCode, 0, 0, "OS", $"{(DateTime.UtcNow - _startTime).TotalMinutes}", "");
                }
                catch (Exception e)
                {
                    RestoreErrorCode = errorCode;
                    IsNotSystemRestorePEPro = true;
                    ProcessViewType = BackupRestoreProcessViewType.BackupRestoreFailed;
                    _logger.Error(e, e.Message);
                }
            });
        }

        /// <summary>
        /// 下载远程配置
        /// </summary>
        private void DownLoadConfig()
        {
            try
            {
                GAHelper.SendGAReport(GACategory.BackupRestore, GAction.BurnOSLocalPE, "Null");
                // Free space is checked on two drives: the one holding the running executable,
                // where the download lands, and the system drive, where the PE folder and its
                // config are later written.
                var assemblyFile = Assembly.GetEntryAssembly().Location;
                // 必须是应用程序所在盘
                var AppletterChar = Path.GetPathRoot(assemblyFile).Substring(0, 1);
                // 必须是系统磁盘
                var SystemChar = Path.GetPathRoot(Environment.GetEnvironmentVariable("systemdrive")).Substring(0, 1);
                DriveInfo AppInfo = new DriveInfo(AppletterChar);
                DriveInfo SystemInfo = new DriveInfo(SystemChar);
                // Both drives must have strictly more than 943718400 bytes free; a drive with
                // exactly that amount fails and shows the out-of-space error.
                if (AppInfo.AvailableFreeSpace > 943718400 && SystemInfo.AvailableFreeSpace > 943718400)
                {
                    _logger.Info($"download PE driveletter is {AppletterChar},drive AvailableFreeSpace is{AppInfo.AvailableFreeSpace},systemdrive letter is {SystemChar},systemDrive AvailableFreeSpace is{SystemInfo.AvailableFreeSpace}");
                    var configUrl = AppConfigHelper.Instance.RestorePEDownloadConfigUrl;
                    var rootPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\" + _peDownloadSavePaht;
                    var fileName = Path.GetFileName(configUrl);
                    //先删除原有的配置
                    BcdCreateHelper.DeleteFileOrDirectory(Path.Combine(rootPath, fileName));
                    var client = SingleDownloadClient.Instance;
                    // Detaching before attaching keeps one subscription per handler; removing a
                    // handler that was never added has no effect in C#.
                    client.DownloadProgressChanged -= OnDownloadProgressChanged;
                    client.DownloadFileCompleted -= OnDownloadFileCompleted;
                    client.Dispose();
                    client.AutoReconnectTimes = 30;
                    // Only the completion handler is attached here, so the small config download
                    // does not move the progress bar; ReadDownloadConfig attaches progress for the
                    // archive.
                    client.DownloadFileCompleted += OnDownloadFileCompleted;
                    _logger.Info($"configUrl={configUrl}  rootPath{rootPath}  fileName={fileName}");
                    client.DownloadFileAsync(configUrl, rootPath, fileName);
                }
                else
                {
                    _logger.Info("No Space download PE");
                    //弹框提示没空间，重新选择
                    DisplayDownloadError(ErrorCode.Failed_OutofSpace);
                }
            }
            catch (Exception ex)
            {
                // Covers exceptions from the path and drive lookups above, for example DriveInfo
                // rejecting the derived letter.
                DisplayDownloadError(ErrorCode.Failed_Unkonow);
                _logger.Info(ex, ex.Message);
            }
        }

        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                // ProgressPercentage is a whole percent and the view uses a fraction, e.g. 57
                // becomes 0.57 after dividing by 100 and rounding to two places.
                var prgress = Math.Round(e.ProgressPercentage / 100d, 2);
                // The check reads the stored value rather than the new one, so once the stored
                // value is above 0.98 the next event sets it back to 0.98 instead of applying the
                // new percentage.
                if (RestoreProgressValue > 0.98)
                {
                    RestoreProgressValue = 0.98;
                }
                else
                {
                    RestoreProgressValue = prgress;
                }
                ConsumedTime = DateTime.UtcNow - _startTime;
            }
            catch { }
        }
        /// <summary>
        /// 下载完成后的操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A cancelled download returns without any error handling and leaves the view as it
            // was.
            if (e.Cancelled)
            {
                return;
            }

            if (e.Error != null)
            {
                _logger.Error(e.Error);
                DisplayDownloadError(ErrorCode.Failed_NetWorkError);
            }
            else
            {
                // The two download stages share this handler and are told apart by the client's
                // current file name: a name ending in ".json" is the config, anything else is
                // treated as the PE archive.
                if (SingleDownloadClient.Instance.FileName.EndsWith(".json"))
                {
                    _logger.Info("Download File Completed json");
                    ReadDownloadConfig();
                }
                else
                {
                    _logger.Info("Download File Completed not json");
                    ReadDownloadISO();
                }
            }
        }
        /// <summary>
        /// 1、下载远程配置后读取保存json中Url 
        /// 2、获取json中Url 下载压缩
        /// </summary>
        private void ReadDownloadConfig()
        {
            try
            {
                var client = SingleDownloadClient.Instance;
                // Handlers are removed and the client disposed before reading, so the reattach
                // further down leaves each handler subscribed once for the archive download.
                client.DownloadFileCompleted -= OnDownloadFileCompleted;
                client.DownloadProgressChanged -= OnDownloadProgressChanged;
                client.Dispose();
                if (!File.Exists(client.FilePath))
                {
                    _logger.Info(client.FilePath + " is not exist");
                    DisplayDownloadError(ErrorCode.Failed_DownloadFail);
                    return;
                }
                SitePEConfig downloadConfig = null;
                using (var fs = new FileStream(client.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    using (var reader = new StreamReader(fs, System.Text.Encoding.UTF8))
                    {
                        downloadConfig = SerializableHelper.DerializeJson<SitePEConfig>(reader.ReadToEnd());
                    }
                }
                // GetSiteConfig tolerates a null config through the null-conditional access, so it
                // can run before the combined null check below.
                PEDownLoadConfig siteConfig = GetSiteConfig(downloadConfig);
                if (siteConfig == null || downloadConfig == null)
                {
                    _logger.Info("download json config is null");
                    DisplayDownloadError(ErrorCode.Failed_DownloadFail);
                    return;
                }
                // The archive name carries the version, e.g. FileName "RestorePE.iso" with Version
                // "2.1" gives "RestorePE_2.1.zip"; OnBurningPE later reads this field to find the
                // archive.
                _peZipName = System.IO.Path.GetFileNameWithoutExtension(siteConfig.FileName) + "_" + siteConfig.Version + ".zip";
                //删除老版本的
                var oldFileName = Directory.GetFiles(client.Folder, System.IO.Path.GetFileNameWithoutExtension(siteConfig.FileName) + "*").Where(p => p != null && !p.EndsWith(_peZipName)).ToList();
                foreach (var item in oldFileName)
                {
                    _logger.Info("old zip delete");
                    CmdHelper.DelFile(item);
                }
                client.AutoReconnectTimes = 30;
                client.DownloadFileCompleted += OnDownloadFileCompleted;
                client.DownloadProgressChanged += OnDownloadProgressChanged;
                // UserState carries the expected MD5 to ReadDownloadISO, which compares it with
                // the hash of the finished file.
                client.UserState = siteConfig.FileMD5;
                client.DownloadFileAsync(siteConfig.DownloadUrl, client.Folder, _peZipName);
            }
            catch (Exception ex)
            {
                DisplayDownloadError(ErrorCode.Failed_DownloadFail);
                _logger.Info(ex, ex.Message);
            }
        }

        /// <summary>
        /// 获取下载配置列表
        /// </summary>
        /// <param name="sitePEConfig"></param>
        /// <returns></returns>
        private PEDownLoadConfig GetSiteConfig(SitePEConfig sitePEConfig)
        {

            // Selects the PE download entry matching MainAssemblyHelper.Trademark; most cases read
            // the field of the same name, "NXZ" reads VALNOTRO, and any unknown value falls back
            // to _telriRel. Each branch returns null when the config is null.
            switch (MainAssemblyHelper.Trademark)
            {
                case "telriRelNet":
                    return sitePEConfig?._telriRelNet;
                case "GaltaViaNet":
                    return sitePEConfig?.GaltaViaNet;
                case "PPCBing":
                    return sitePEConfig?.PPCBing;
                case "telriRel":
                    return sitePEConfig?._telriRel;
                case "GaltaVia":
                    return sitePEConfig?.GaltaVia;
                case "NXZ":
                    return sitePEConfig?.VALNOTRO;
                default:
                    return sitePEConfig?._telriRel;
            }
        }
        /// <summary>
        /// 校验MD5 下载解压ISO
        /// </summary>
        private void ReadDownloadISO()
        {
            try
            {
                _logger.Info("Download ISO Success...");
                SingleDownloadClient client = SingleDownloadClient.Instance;
                // A missing UserState yields an empty expected hash, which fails the comparison
                // below and deletes the file.
                var fileMD5 = client.UserState != null ? client.UserState.ToString() : string.Empty;
                var nowMD5 = ComputerHelper.GenerateMD5ForFile(client.FilePath);
                // Both hashes must be non-blank and equal ignoring case; otherwise the archive is
                // deleted so a corrupt file is not reused, and the download is reported as failed.
                if (!string.IsNullOrWhiteSpace(fileMD5) && !string.IsNullOrWhiteSpace(nowMD5) &&
                    nowMD5.Equals(fileMD5, StringComparison.OrdinalIgnoreCase))
                {
                    OnBurningPE();
                }
                else
                {
                    CmdHelper.DelFile(client.FilePath);
                    DisplayDownloadError(ErrorCode.Failed_DownloadFail);
                }
            }
            catch (Exception ex)
            {
                DisplayDownloadError(ErrorCode.Failed_DownloadFail);
                _logger.Info(ex, ex.Message);
            }
        }


        private void OnBurningPE()
        {
            try
            {
                // Extracts the versioned archive named in ReadDownloadConfig into the PE save
                // folder next to the executable.
                CompressHepler.DeCompress(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\tempRestore\\" + _peZipName, Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), _peDownloadSavePaht));
                var backDocument = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
                var diskInfo = DiskPartInfoItemCollection
                    .FirstOrDefault(d => d.Is_system_disk);
                // Uses the mount point of the system partition on the system disk, falling back to
                // "C:" when either is not found.
                var sys_letter = diskInfo?.Partitions?.FirstOrDefault(p => p.Is_system_partition)?.Mount_point;
                if (sys_letter == null)
                    sys_letter = "C:";
                //配置要写入系统磁盘，不然系统安装盘无法适配
                var assemblyHash = PEConfigHelper.GeneralConfigBackupRestoreInfo(sys_letter, backDocument?.BackupFile_Path ?? "");
                if (assemblyHash == null)
                {
                    DisplayDownloadError(ErrorCode.Failed_UnzipError);
                    return;
                }
                //安装ESP引导
                var partType = PartitionTableType.MBR;
                _logger.Info("sys disk in part is :" + sys_letter);
                var SysDisk = NamedPipeClient.Instance.DiskInfos.FirstOrDefault(d => d.Partitions.Any(p => p.Mount_point.Equals(sys_letter, StringComparison.OrdinalIgnoreCase)));
                if (SysDisk != null)
                {
                    _logger.Info($"Upadate sys partType:{SysDisk.Dpt_type}");
                    partType = SysDisk.Dpt_type;
                }
                SerializableHelper.ObjToJsonAndWriteJsonFile(assemblyHash, "RestorePEGuidInfo", sys_letter + "\\");
                // The extracted PE folder is copied to the root of the system drive, and a failed
                // copy ends with the unzip error before any boot entry is created.
                if (!CompressHepler.CopyDir(System.IO.Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
                        _peDownloadSavePaht + "\\PartitionManagerRestorePE"),
                        Environment.GetEnvironmentVariable("systemdrive") + "\\PartitionManagerRestorePE"))
                {
                    DisplayDownloadError(ErrorCode.Failed_UnzipError);
                    return;
                }
                // Hides the copied folder on the system drive; the extracted copy next to the
                // executable is then deleted recursively.
                File.SetAttributes(Environment.GetEnvironmentVariable("systemdrive") + "\\PartitionManagerRestorePE", FileAttributes.Hidden);
                DirectoryInfo di = new DirectoryInfo(System.IO.Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),_peDownloadSavePaht + "\\PartitionManagerRestorePE"));
                if (di.Exists)
                    di.Delete(true);
                RestoreProgressValue = 0.99;
                GAHelper.SendGAReport(GACategory.BackupRestore, GAction.PullOSRestoreWindow, "Null");
                // Only a confirmed reboot creates the boot entry and restarts; cancelling at this
                // point is reported as Failed_USER_EXIT.
                if (DialogHelper.ShowDialogNotBackGray(
                    $"{LanguageHelper.GetString("BackupRestore_SystemRestorePEStart_TipDialogText")}",
                    LanguageHelper.GetString("BackupRestore_Reboot_Text"),
                    LanguageHelper.GetString("BackupRestore_CancelRestore_Text"), MessageIcon.Warn, true))
                {
                    GAHelper.SendGAReport(GACategory.BackupRestore, GAction.ClickRebootRestoreOS, "Null");
                    BcdCreateHelper.CreateRestorePEBcd(partType == PartitionTableType.GPT,System.Environment.GetEnvironmentVariable("systemdrive"));
                    GAHelper.SendGAReportSync(GACategory.CrashRate, GAction.Close, "null");
                    // shutdown.exe with "-r -t 3" schedules a restart after three seconds, and the
                    // application then shuts itself down with exit code 0 on the UI thread.
                    Process.Start("shutdown.exe", "-r -t 3 -c 3s后关闭重启计算机 ");
                    DispatcherHelper.AsyncRunOnUI(() => { Application.Current.Shutdown(0); });
                }
                else
                {
                    DisplayDownloadError(ErrorCode.Failed_USER_EXIT);
                }
               
            }
            catch (Exception ex)
            {
                // Any exception during extraction, copying or boot setup ends with the
                // unknown-error failure view.
                DisplayDownloadError(ErrorCode.Failed_Unkonow);
                _logger.Error(ex);
            }
        }
    }
}
