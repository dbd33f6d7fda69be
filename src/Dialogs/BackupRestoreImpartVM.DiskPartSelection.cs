/*
 * Keeps the check and enabled states of source partitions and target partitions consistent as the
 * user ticks them, then starts a partition restore once the checks pass. Each selection handler
 * acts only in the BackupPreview view and sets its disk's tri-state check from how many of the
 * disk's partitions are checked. Outside in-place restore, each handler also disables the other
 * disks so that only one source disk and one target disk can be picked. Source changes first
 * recompute SourceItemSize, and TargetDiskPartIsEnabledSelectedChanged then uses it to enable only
 * targets large enough, unless a target partition is already checked. The start command reads
 * these same states, refuses unsuitable targets, asks for confirmation and hands off to the
 * restore methods.
 */
using System;
using System.Linq;
using NLog;
using System.Windows;
using System.IO;
using WindowsPartitionManager.ViewModels;
using WindowsPartitionManager.Managers;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.Helper;

namespace WindowsPartitionManager.Dialogs
{
    public partial class BackupRestoreImpartVM : BackupPageVMBase
    {
        /// <summary>
        /// Takes the source disk item whose partitions were toggled, not the partition itself, and
        /// rebuilds that disk's check and the other disks' enabled state from the current partition
        /// checks.
        /// </summary>
        private void SourceSelectPartItemCommand(object data)
        {
            // Selection changes outside the BackupPreview view are logged and dropped, so the
            // states below are only edited while the user is choosing.
            if (ProcessViewType != BackupRestoreProcessViewType.BackupPreview)
            {
                _logger.Info("Source Select Part item Process View Type Error");
                return;
            }

            // Data of any other type is ignored entirely, and neither the size nor the target
            // states are refreshed.
            if (data is DiskPartitionManagerItem diskItem)
            {
                // The states below are set on the collection's own entry; if the item is not
                // found, no check changes, but the size and target refresh further down still run.
                var diskItemSource = DiskPartManagerItemCollection.FirstOrDefault(e => e == diskItem);

                if (diskItemSource != null)
                {
                    if (IsRestoreToSitu)
                    {
                        // 选中磁盘全部的分区
                        int count = diskItemSource.PartitionManagerItems.Count();
                        // The disk check is tri-state: false when none of its partitions are
                        // checked, true when all are, and null when only some are. For example, 2
                        // of 3 checked gives null. This branch leaves every IsEnabled value
                        // untouched.
                        int countFlag = diskItemSource.PartitionManagerItems.Where(e => e.IsChecked).Count();

                        if (countFlag == 0)
                        {
                            diskItemSource.IsChecked = false;
                        }
                        else if (countFlag == count)
                        {
                            diskItemSource.IsChecked = true;
                        }
                        else
                        {
                            diskItemSource.IsChecked = null;
                        }
                    }
                    else
                    {
                        // 单选磁盘上的Part
                        int count = diskItemSource.PartitionManagerItems.Count();
                        // The same tri-state is set here, but the other source disks are also
                        // disabled whenever this disk has any checked partition, so only one
                        // source disk can contribute partitions at a time.
                        int countFlag = diskItemSource.PartitionManagerItems.Where(e => e.IsChecked).Count();

                        if (countFlag == 0)
                        {
                            // 不选择磁盘上的任何Part
                            diskItemSource.IsChecked = false;

                            // 控制其他磁盘上的Part项启用
                            foreach (var diskItemSourceTemp in DiskPartManagerItemCollection)
                            {
                                // The disk being edited is skipped and keeps whatever enabled
                                // state it had, so its own partitions can still be toggled.
                                if (diskItemSourceTemp != diskItemSource)
                                {
                                    // Unchecking the last partition on this disk re-enables every
                                    // other source disk and all of their partitions.
                                    diskItemSourceTemp.IsEnabled = true;

                                    // 控制磁盘上Part项的启用
                                    foreach (var partItemTemp in diskItemSourceTemp.PartitionManagerItems)
                                    {
                                        partItemTemp.IsEnabled = true;
                                    }
                                }
                            }
                        }
                        else if (countFlag == count)
                        {
                            // 全选磁盘上的Part项
                            diskItemSource.IsChecked = true;

                            // 控制其他磁盘上的Part项屏蔽
                            foreach (var diskItemSourceTemp in DiskPartManagerItemCollection)
                            {
                                if (diskItemSourceTemp != diskItemSource)
                                {
                                    // All checked: the other disks and each of their partitions
                                    // are disabled. The partial branch below locks them in the
                                    // same way and differs only in the null check value.
                                    diskItemSourceTemp.IsEnabled = false;

                                    // 控制磁盘上Part项的屏蔽
                                    foreach (var partItemTemp in diskItemSourceTemp.PartitionManagerItems)
                                    {
                                        partItemTemp.IsEnabled = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // 不全选，且不一个都不选
                            diskItemSource.IsChecked = null;

                            // 控制其他磁盘上的Part项屏蔽
                            foreach (var diskItemSourceTemp in DiskPartManagerItemCollection)
                            {
                                if (diskItemSourceTemp != diskItemSource)
                                {
                                    // Some but not all checked: the other disks stay locked here
                                    // as well, so the user cannot spread the selection across
                                    // disks.
                                    diskItemSourceTemp.IsEnabled = false;

                                    // 控制磁盘上Part项的屏蔽
                                    foreach (var partItemTemp in diskItemSourceTemp.PartitionManagerItems)
                                    {
                                        partItemTemp.IsEnabled = false;
                                    }
                                }
                            }
                        }
                    }
                }

                // Runs on every call, even when the item was not found, and must come before the
                // target refresh because that refresh reads SourceItemSize.
                DiskPartRestoreNseedSize();

                // Targets are re-filtered by size only outside in-place restore. In-place restore
                // never reaches this refresh from here.
                if (!IsRestoreToSitu)
                {
                    TargetDiskPartIsEnabledSelectedChanged();
                }
            }
        }

        /// <summary>
        /// Takes the toggled target PartitionInfo itself and finds its disk by searching every
        /// target disk's Partitions. A partition that belongs to no disk changes nothing.
        /// </summary>
        private void TargetSelectPartItemCommand(object data)
        {
            if (ProcessViewType != BackupRestoreProcessViewType.BackupPreview)
            {
                _logger.Info("Target Select Part item Process View Type Error");
                return;
            }

            if (data is PartitionInfo partItem)
            {
                var diskItemTarget = DiskPartInfoItemCollection.FirstOrDefault(e => e.Partitions.Contains(partItem));
                if (diskItemTarget != null)
                {
                    if (IsRestoreToSitu)
                    {
                        // 选中磁盘全部的分区
                        int count = diskItemTarget.Partitions.Count();
                        // The target disk's IsSelectedCheck follows the same tri-state rule: false
                        // for none checked, true for all, null for some. This branch does not
                        // change any enabled state.
                        int countFlag = diskItemTarget.Partitions.Where(e => e.IsChecked).Count();

                        if (countFlag == 0)
                        {
                            diskItemTarget.IsSelectedCheck = false;
                        }
                        else if (countFlag == count)
                        {
                            diskItemTarget.IsSelectedCheck = true;
                        }
                        else
                        {
                            diskItemTarget.IsSelectedCheck = null;
                        }
                    }
                    else
                    {
                        // 单选磁盘上的Part
                        int count = diskItemTarget.Partitions.Count();
                        int countFlag = diskItemTarget.Partitions.Where(e => e.IsChecked).Count();

                        if (countFlag == 0)
                        {
                            // 不选择磁盘上的任何Part
                            diskItemTarget.IsSelectedCheck = false;

                            // Part选择状态修改后 判断是否要修改磁盘的启用状态
                            // 控制磁盘启用
                            foreach (var diskTemp in DiskPartInfoItemCollection)
                            {
                                // With nothing checked on this disk, every target disk and
                                // partition is enabled first, and then
                                // TargetDiskPartIsEnabledSelectedChanged disables the ones that
                                // are too small. That method returns early while any target
                                // partition anywhere is still checked.
                                diskTemp.IsEnabled = true;

                                // 控制磁盘上Part项的启用
                                foreach (var partItemTemp in diskTemp.Partitions)
                                {
                                    partItemTemp.IsEnabled = true;
                                }
                            }

                            // Part选择状态修改后 判断是否要修改磁盘上其Part的启用状态
                            TargetDiskPartIsEnabledSelectedChanged();
                        }
                        else if (countFlag == count)
                        {
                            // 全选磁盘上的Part项
                            diskItemTarget.IsSelectedCheck = true;

                            // 控制磁盘启用
                            foreach (var diskTemp in DiskPartInfoItemCollection)
                            {
                                // All checked: this disk stays enabled, but each of its
                                // partitions, the checked ones included, is disabled, as is every
                                // other disk with all of its partitions. Checking the only
                                // partition on a single-partition disk lands here.
                                if (diskTemp == diskItemTarget)
                                {
                                    diskTemp.IsEnabled = true;

                                    // 控制磁盘上Part项的屏蔽
                                    foreach (var partItemTemp in diskTemp.Partitions)
                                    {
                                        partItemTemp.IsEnabled = false;
                                    }
                                }
                                else
                                {
                                    diskTemp.IsEnabled = false;

                                    // 控制磁盘上Part项全部屏蔽
                                    foreach (var partItemTemp in diskTemp.Partitions)
                                    {
                                        partItemTemp.IsEnabled = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // 不全选，且不一个都不选
                            diskItemTarget.IsSelectedCheck = null;

                            // 控制磁盘启用
                            foreach (var diskTemp in DiskPartInfoItemCollection)
                            {
                                // Some but not all checked: other disks and their partitions are
                                // disabled, and on this disk every partition except the one just
                                // toggled is disabled. For example, toggling P2 of P1 to P3 leaves
                                // P2 as the only partition not disabled here.
                                if (diskTemp == diskItemTarget)
                                {
                                    diskTemp.IsEnabled = true;

                                    // 控制磁盘上其他Part项的屏蔽
                                    foreach (var partItemTemp in diskTemp.Partitions)
                                    {
                                        if (partItemTemp != partItem)
                                        {
                                            partItemTemp.IsEnabled = false;
                                        }
                                    }
                                }
                                else
                                {
                                    diskTemp.IsEnabled = false;

                                    // 控制磁盘上Part项的屏蔽
                                    foreach (var partItemTemp in diskTemp.Partitions)
                                    {
                                        partItemTemp.IsEnabled = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts a partition restore only when CheckRegister passes for partition backup. Every
        /// failed check below shows a warning and returns before any restore method is called.
        /// </summary>
        private void StartRestoreDiskPartBackupCommand()
        {
            GAHelper.SendGAReport(GACategory.BackupAndRestore, GAction.ClickStore, "Partition");

            // 检查是否可用Part备份-Restore
            if (CheckRegister("PartitionBackup"))
            {
                if (IsRestoreToSitu)
                {
                    // The ?? true filters count a null, partly checked disk as selected, so every
                    // disk with some checked partition is taken and only disks marked false are
                    // left out.
                    _logger.Info("Disk Part Restore To Situ");

                    // 获取选中的磁盘Part项
                    var diskPartManagerItems = DiskPartManagerItemCollection.Where(e => e.IsChecked ?? true).ToList();
                    // 获取选中的Part项
                    var diskPartInfos = DiskPartInfoItemCollection.Where(e => e.IsSelectedCheck ?? true).ToList();
                    // 获取备份源文件
                    var backupDocInfo = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);

                    // File.Exists is false for a path that does not exist, so a backup document
                    // whose file is gone stops here with a prompt to pick another backup.
                    if (backupDocInfo == null || !File.Exists(backupDocInfo.BackupFile_Path) || string.IsNullOrEmpty(backupDocInfo.BackupFile_Path))
                    {
                        _logger.Info("Document is null, path is nulll, path not exists");
                        DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_BackupSourceMiss_ReselectBackup_DialogText"), LanguageHelper.GetString("Btn_Sure"), null, MessageIcon.Warn);
                        return;
                    }

                    // Takes the first character of the backup file's path root, for example "D"
                    // for D:\Backups\x.img. It is compared with the first character of each target
                    // mount point to tell whether the backup file sits on a partition that is
                    // about to be restored over.
                    string backup_file_letter = Path.GetPathRoot(backupDocInfo.BackupFile_Path).Substring(0, 1);
                    // Only checked partitions on the selected target disks are tested. The query
                    // is lazy, so each Any below evaluates it again.
                    var infos = diskPartInfos.SelectMany(a => a.Partitions).Where(p => p.IsChecked);

                    // Only Normal partitions with a non-empty mount point are compared, and the
                    // comparison ignores case, so "d:" matches "D".
                    if (infos.Any(e => e.Partition_type == PartitionType.Normal && !string.IsNullOrEmpty(e.Mount_point) && e.Mount_point.Substring(0, 1).Equals(backup_file_letter, StringComparison.OrdinalIgnoreCase)))
                    {
                        _logger.Info("Backup File on Target Disk");
                        DialogHelper.ShowDialogAsync(LanguageHelper.GetString("RestoreSystem_BackupFileOnTargetDisk_DialogText"), LanguageHelper.GetString("Btn_Sure"), null, MessageIcon.Warn);
                        return;
                    }

                    // The next two refusals are a target where IsExistCurrentProcess is true and
                    // then one with Is_set_Vmemory. The first matching test decides which warning
                    // is shown.
                    if (infos.Any(p => p.IsExistCurrentProcess()))
                    {
                        _logger.Info("App Install on Target Disk");
                        DialogHelper.ShowDialogAsync(LanguageHelper.GetString("RestoreDisk_TargetPartIsInstallApp_DialogText"), LanguageHelper.GetString("Btn_Sure"), null, MessageIcon.Warn);
                        return;
                    }

                    if (infos.Any(p => p.Is_set_Vmemory))
                    {
                        _logger.Info("target disk has vmemory");
                        DialogHelper.ShowDialogAsync(LanguageHelper.GetString("RestoreDisk_TargetPartIsSetVmemory_DialogText"), LanguageHelper.GetString("Btn_Sure"), null, MessageIcon.Warn);
                        return;
                    }

                    GAHelper.SendGAReport(GACategory.BackupAndRestore, GAction.ClickTipsOfRestore, "Partition");

                    // A false result from this confirmation stops the restore, so the
                    // RestoreToSource report and the restore call happen only after the user
                    // confirms.
                    if (!DialogHelper.ShowDialogNotBackGray(LanguageHelper.GetString("RestoreDiskPart_ClearDiakPartData_DialogText"), LanguageHelper.GetString("Backup_Confirm_Btn"),
                        LanguageHelper.GetString("Backup_Cacnel_Btn"), MessageIcon.Warn, true))
                    {
                        return;
                    }

                    GAHelper.SendGAReport(GACategory.BackupAndRestore, GAction.RestoreToSource, "Null");

                    // 还原磁盘
                    StartRestoreDiskPartBackupRestoreToSitu(backupDocInfo, diskPartManagerItems, diskPartInfos);
                }
                else
                {
                    _logger.Info("Disk Part Restore is Specified Disk or Part");

                    // Only the first source disk and the first target disk whose check is true or
                    // null are used. The selection handlers disable the other disks once one has a
                    // check.
                    var diskPartManagerItem = DiskPartManagerItemCollection.Where(e => e.IsChecked ?? true).FirstOrDefault(); // 获取选择的磁盘
                    var diskPartInfo = DiskPartInfoItemCollection.Where(e => e.IsSelectedCheck ?? true).FirstOrDefault(); // 获取选择的磁盘部分Part

                    // If either side is left unselected, a warning is shown and nothing else runs.
                    if (diskPartManagerItem == null || diskPartInfo == null)
                    {
                        _logger.Info("source or target Disk is null");
                        DialogHelper.ShowDialogAsync(LanguageHelper.GetString("RestoreDiskPart_NotSelect_SourceOrTarget_DialogText"), LanguageHelper.GetString("Backup_Confirm_Btn"), "", MessageIcon.Warn);
                        return;
                    }

                    var backupDocInfo = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);

                    if (backupDocInfo == null || !File.Exists(backupDocInfo.BackupFile_Path) || string.IsNullOrEmpty(backupDocInfo.BackupFile_Path))
                    {
                        _logger.Info("Document is null, path is nulll, path not exists");
                        DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_BackupSourceMiss_ReselectBackup_DialogText"), LanguageHelper.GetString("Btn_Sure"), null, MessageIcon.Warn);
                        return;
                    }

                    // Only this target disk's checked partitions are tested. If the disk is
                    // selected with none of its partitions checked, the list is empty and all
                    // three checks below pass.
                    var infos = diskPartInfo.Partitions.Where(p => p.IsChecked);
                    // The drive letter comparison works the same way as in the in-place branch:
                    // the first character of the path root is matched against the first character
                    // of each mount point.
                    string backup_file_letter = Path.GetPathRoot(backupDocInfo.BackupFile_Path).Substring(0, 1);

                    if (infos.Any(e => e.Partition_type == PartitionType.Normal && !string.IsNullOrEmpty(e.Mount_point) && e.Mount_point.Substring(0, 1).Equals(backup_file_letter, StringComparison.OrdinalIgnoreCase)))
                    {
                        _logger.Info("PE, Backup File on Target Disk");
                        DialogHelper.ShowDialogAsync(LanguageHelper.GetString("RestoreSystem_BackupFileOnTargetDisk_DialogText"), LanguageHelper.GetString("Btn_Sure"), null, MessageIcon.Warn);
                        return;
                    }

                    if (infos.Any(p => p.IsExistCurrentProcess()))
                    {
                        _logger.Info("App Install on Target Disk");
                        DialogHelper.ShowDialogAsync(LanguageHelper.GetString("RestoreDisk_TargetPartIsInstallApp_DialogText"), LanguageHelper.GetString("Btn_Sure"), null, MessageIcon.Warn);
                        return;
                    }

                    if (infos.Any(p => p.Is_set_Vmemory))
                    {
                        _logger.Info("target disk has vmemory");
                        DialogHelper.ShowDialogAsync(LanguageHelper.GetString("RestoreDisk_TargetPartIsSetVmemory_DialogText"), LanguageHelper.GetString("Btn_Sure"), null, MessageIcon.Warn);
                        return;
                    }

                    GAHelper.SendGAReport(GACategory.BackupAndRestore, GAction.ClickTipsOfRestore, "Partition");

                    // 恢复时分区类型和磁盘类型不匹配
                    if (diskPartManagerItem.DptType != diskPartInfo.Dpt_type)
                    {
                        // When the source's DptType differs from the target's Dpt_type, a dialog
                        // with a subtitle replaces the plain clear-data warning. In either case a
                        // false result cancels the restore.
                        if (!DialogHelper.ShowHasSubtitleNotBackGrayDialog(LanguageHelper.GetString("RestoreDiskPart_SelectSourceTarget_DptTypeNotSame_DialogText"), LanguageHelper.GetString("RestoreDiskPart_SelectSourceTarget_DptTypeNotSame_DialogContentText"),
                            LanguageHelper.GetString("Backup_Confirm_Btn"), LanguageHelper.GetString("Backup_Cacnel_Btn"), MessageIcon.Warn))
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (!DialogHelper.ShowDialogNotBackGray(LanguageHelper.GetString("RestoreDiskPart_ClearDiakPartData_DialogText"), LanguageHelper.GetString("Backup_Confirm_Btn"),
                            LanguageHelper.GetString("Backup_Cacnel_Btn"), MessageIcon.Warn, true))
                        {
                            return;
                        }
                    }

                    // 是否同一个磁盘
                    string cmd = diskPartInfo?.Partitions?.Where(e => e.IsChecked)?.Any() ?? false ? "Same" : "One";

                    // cmd is "Same" when the target disk has a checked partition and "One"
                    // otherwise, and it is used only as the label of this report.
                    GAHelper.SendGAReport(GACategory.BackupAndRestore, GAction.RestoreToTarget, cmd);

                    // 还原磁盘Part
                    StartRestoreDiskPartBackup(diskPartManagerItem, diskPartInfo, backupDocInfo);
                }
            }
        }

        /// <summary>
        /// 计算选中的备份源分区需要的空间
        /// </summary>
        private void DiskPartRestoreNseedSize()
        {
            // Sums PartSize over the checked partitions on every source disk; for example, 20 and
            // 30 give 50, and no checks give 0. TargetDiskPartIsEnabledSelectedChanged compares
            // target sizes against this value.
            SourceItemSize = DiskPartManagerItemCollection.SelectMany(e => e.PartitionManagerItems).Where(e => e.IsChecked).Sum(e => e.PartSize);
        }

        /// <summary>
        /// 目标没有选中分区时，只启用能容纳选中的备份源分区的目标磁盘和分区
        /// </summary>
        private void TargetDiskPartIsEnabledSelectedChanged()
        {
            // A target selection has already locked the other disks and partitions; it is kept.
            if (DiskPartInfoItemCollection.Any(d => d.Partitions.Any(p => p.IsChecked)))
            {
                return;
            }
            // The number of checked source partitions is passed to the MBR check together with the
            // total size.
            var sourcePartCount = DiskPartManagerItemCollection.SelectMany(e => e.PartitionManagerItems).Count(e => e.IsChecked);
            // Worked case: sources of 20 and 30 give 50, so a disk of 40 is disabled and a disk of
            // 120 is enabled, and a 60 partition on it is enabled only if the MBR check's first
            // item is true. With no source checked the size is 0, so any size of 0 or more passes.
            foreach (var disk in DiskPartInfoItemCollection)
            {
                // A whole disk as target is re-initialised, so only its size counts.
                disk.IsEnabled = disk.Total_size >= SourceItemSize;
                // Each partition is judged on its own size and the MBR check, not on whether its
                // disk was just enabled.
                foreach (var part in disk.Partitions)
                {
                    // One target partition takes all the selected source partitions; on MBR the
                    // entries they need must fit as well.
                    part.IsEnabled = part.Total_size >= SourceItemSize
                        && SystemBackupRestorePEVM.CheckMBRPartIsEnable(disk, part, sourcePartCount, SourceItemSize).Item1;
                }
            }
        }
    }
}
