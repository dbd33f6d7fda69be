/*
 * Restores a disk/partition backup by sending JSON requests over a named pipe and then listening
 * for the reply. A preview request sends the backup file path. The parsed preview then rebuilds
 * the source items (DiskPartManagerItemCollection) and the local target disks
 * (DiskPartInfoItemCollection). A restore reads the checks on both collections and builds one
 * RestoreDiskInfo per target disk. Each holds target offsets, partition types, drive letters and
 * the partitions to delete, sent with request 3. The sent model is kept in _diskPartSenddata so a
 * retry can resend it, and _checkProcessIsRestore tells the listener whether the reply belongs to
 * a preview or a restore.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Dialogs
{
    public partial class BackupRestoreImpartVM : BackupPageVMBase
    {
        /// <summary>
        /// 管理员请求磁盘分区备份的备份磁盘预览信悉
        /// </summary>
        /// <param name="backup_file_path"></param>
        private void RequestDiskPartBackupPreviewData(string backup_file_path)
        {
            _logger.Info("Get Disk Part Backup Preview Data");
            // Loading数据
            PreviewViewType = BackupRestorePreviewViewType.BackupFileParsing;
            var model = new DiskPreviewPipeMsgSendInfo() { Backup_File_Path = backup_file_path };
            // Data_size is the byte count of the JSON text in Encoding.Default, so it follows the
            // process's default encoding, while Data carries the model object itself.
            var jsonStr = SerializableHelper.SerializeJsonCaseName(model);
            var senddata = new BaseLibCommunicationSendInfo<DiskPreviewPipeMsgSendInfo>()
            {
                Request_cmd = 2, //磁盘分区备份时获取磁盘部分预览数据
                Control_cmd = ControlCmdType.Start,
                Module_id = ModuleIdType.BackUpAndRestore,
                Has_data = true,
                Data_size = Encoding.Default.GetByteCount(jsonStr),
                Data = model
            };
            // Cleared before the request starts so the listener treats the reply as preview data,
            // not restore progress.
            _checkProcessIsRestore = false;
            NamePipeBaseLibrary.Instance.Start(senddata);
            StartListenProcess(20000);
        }

        /// <summary>
        /// 磁盘分区备份预览数据解析：刷新磁盘后构造备份源磁盘和目标磁盘，再切换到磁盘分区还原预览
        /// </summary>
        /// <param name="previewDiskInfos"></param>
        private void DiskPartBackupParsedDataInit(List<PreviewDiskInfo> previewDiskInfos)
        {
            // Same steps as SyatemBackupParsedDataInit; the disk list is refreshed first.
            NameClientDiskEnum.Instance.RefreshDiskInfo().GetAwaiter().OnCompleted(() =>
            {
                // The UpdateDisk message goes through DispatcherHelper so its receivers run on the
                // UI thread after the disk refresh.
                DispatcherHelper.AsyncRunOnUI(() => { Messenger.Default.Send(MsgType.UpdateDisk, MsgType.UpdateDisk); });

                // Sources are rebuilt before UpdateDiskInfoResetInit, because that method matches
                // each local disk against this collection by check MD5.
                DiskPartManagerItemCollection = GetDiskPartManagerItems(previewDiskInfos);

                UpdateDiskInfoResetInit();
                // The view switches only after both source and target collections are ready.
                PreviewViewType = BackupRestorePreviewViewType.DiskOrPartitionBackupRestorePreview;
            });
        }

        /// <summary>
        /// 清除备份源和目标磁盘分区的选中状态，全部可用
        /// </summary>
        private void SourceTargetDataStatesReset()
        {
            // Clears every check on both sides and enables all items, disks and partitions alike.
            foreach (var item in DiskPartManagerItemCollection)
            {
                item.IsChecked = false;
                item.IsEnabled = true;
                foreach (var part in item.PartitionManagerItems)
                {
                    part.IsChecked = false;
                    part.IsEnabled = true;
                }
            }
            foreach (var item in DiskPartInfoItemCollection)
            {
                item.IsSelectedCheck = false;
                item.IsEnabled = true;
                foreach (var part in item.Partitions)
                {
                    part.IsChecked = false;
                    part.IsEnabled = true;
                }
            }
            // Runs after the loops so it works from the cleared selection.
            DiskPartRestoreNseedSize();
        }

        /// <summary>
        /// Selects everything for an in-place restore: every source partition, plus only those
        /// target partitions flagged IsOriginalRestore, and all disks expanded.
        /// </summary>
        private void CheckedOriginalRestoreData()
        {
            foreach (var item in DiskPartManagerItemCollection)
            {
                item.IsExpanded = true;
                foreach (var ddd in item.PartitionManagerItems)
                {
                    ddd.IsChecked = true;
                }
                // The disk checkbox mirrors its partitions as after a click on one; the in-place
                // start takes only the disks it marks.
                SourceSelectPartItemCommand(item);
            }
            foreach (var item in DiskPartInfoItemCollection)
            {
                item.IsExpanded = true;
                foreach (var ss in item.Partitions)
                {
                    // IsOriginalRestore is set in UpdateDiskInfoResetInit for partitions that
                    // overlap a backed-up partition of the matching disk.
                    if (ss.IsOriginalRestore)
                    {
                        ss.IsChecked = true;
                    }
                    
                }
                // Called once per target disk with its first partition, or null when the disk has
                // none, after the partition checks above are set.
                TargetSelectPartItemCommand(item.Partitions.FirstOrDefault());
            }
        }

        /// <summary>
        /// Builds a restore of the checked source partitions onto one chosen target disk.
        /// Partitions are laid out back to back from the first checked target partition.
        /// </summary>
        private void StartRestoreDiskPartBackup(DiskPartitionManagerItem sourceDiskPartData, DiskInfo targetDiskPartData,BackupSuccessDocument backupSuccessDocument)
        {
            _logger.Info("Start Restore Disk Part");
            RestoreErrorCode = ErrorCode.None;
            var sendRestorediskinfos = new List<RestoreDiskInfo>();
            // Init_disk_type is GPT or MBR (copied from the source table) only when every target
            // partition is checked. Example: a GPT source with 3 of 3 target partitions checked
            // gives GPT, while 2 of 3 gives NONE.
            var restoreDiskInfo = new RestoreDiskInfo()
            {
                Disk_md5 = sourceDiskPartData.DiskMD5,
                Target_disk_path = targetDiskPartData.Device_id,
                Target_sector_size = targetDiskPartData.Sector_size,
                Init_disk_type = (targetDiskPartData.Partitions.Count() == targetDiskPartData.Partitions.Where(e => e.IsChecked).Count()

                        ? (sourceDiskPartData.DptType == PartitionTableType.GPT ? InitDiskTableState.GPT :

                        (sourceDiskPartData.DptType == PartitionTableType.MBR ? InitDiskTableState.MBR : InitDiskTableState.NONE))

                        : InitDiskTableState.NONE
                    ),
                Is_repair_boot = false
            };
            // Only a restore that does not re-initialize the disk needs a delete list: the offsets
            // of checked target partitions that are not unallocated space.
            restoreDiskInfo.Target_del_part_offsets = restoreDiskInfo.Init_disk_type == InitDiskTableState.NONE ? targetDiskPartData.Partitions.Where(e => e.IsChecked && e.Partition_type != PartitionType.Unallocated).Select(a => a.Disk_offset).ToList() : new List<long>();
            restoreDiskInfo.Part_infos = new List<RestorePartitionInfo>();
            _logger.Info($"Init disk type:{restoreDiskInfo.Init_disk_type}");

            // Placement cursor: the offset of the first checked target partition, or 0 when none
            // is checked.
            var Enablestartpart = targetDiskPartData.Partitions.FirstOrDefault(s => s.IsChecked)?.Disk_offset ?? 0;
            // IndexOf is -1 when nothing is checked and 0 for the first partition; in both cases
            // the "previous partition" values stay 0.
            var Enableindex = targetDiskPartData.Partitions.IndexOf(targetDiskPartData.Partitions.FirstOrDefault(s => s.IsChecked));
            var EnabledBeforestartpart = 0L;
            double? EnabledBeforesize = 0;
            if (Enableindex > 0)
            {
                EnabledBeforestartpart = targetDiskPartData.Partitions[Enableindex-1]?.Disk_offset ?? 0;
                EnabledBeforesize = targetDiskPartData.Partitions[Enableindex - 1]?.Total_size ?? 0;
            }

            // Checked source partitions in collection order; a whole-disk MBR restore sorts them
            // by source offset so primary and logical partitions keep their source order.
            var sourcelpartMBR = sourceDiskPartData.PartitionManagerItems.Where(e => e.IsChecked);
            if (sourceDiskPartData.DptType == PartitionTableType.MBR)
            {
                if (targetDiskPartData.Partitions.Count() == targetDiskPartData.Partitions.Where(e => e.IsChecked).Count())
                {
                    sourcelpartMBR = sourcelpartMBR.OrderBy(s => s.PartOffset);
                }
            }




            foreach (var partMgrDataItem in sourcelpartMBR)
            {
                // The drive letter is chosen with the letters already given to earlier partitions
                // of this disk excluded, so letters within one request do not repeat.
                var restorepartitioninfo = new RestorePartitionInfo()
                {
                    Source_part_offset = partMgrDataItem.PartOffset,
                   
                    Target_letter = DriveHelper.GetUnallocatedLetterOrderBy(restoreDiskInfo.Part_infos.Select(e => e.Target_letter).ToList())
                };
                // Partial restore onto an MBR disk: CheckMBRPartIsEnable gets the first checked
                // target partition and the count and total size of the checked source partitions.
                // It also gets how many MainPart entries are already assigned. When it rejects,
                // the type stays at its default and only a log line is written.
                if (restoreDiskInfo.Init_disk_type == InitDiskTableState.NONE)
                    //非全磁盘恢复，MBR分区类型为主磁盘分区
                    if (targetDiskPartData.Dpt_type == PartitionTableType.MBR)
                    {
                        var partenabled = targetDiskPartData.Partitions.FirstOrDefault(s => s.IsChecked);
                        var enabledCount = sourceDiskPartData.PartitionManagerItems.Where(e => e.IsChecked).Count();
                        var enabledsize = sourceDiskPartData.PartitionManagerItems.Where(e => e.IsChecked).Sum(s => s.PartSize);
                        var enabledTargetCounts = restoreDiskInfo.Part_infos.Where(e => e.Target_part_type == TargetPartType.MainPart).Count();
                        var maincheck = SystemBackupRestorePEVM.CheckMBRPartIsEnable(targetDiskPartData, partenabled, enabledCount, enabledsize, enabledTargetCounts);
                        if (maincheck.Item1)
                            restorepartitioninfo.Target_part_type = maincheck.Item2;
                        else  _logger.Info("Restore Disk Part check MD5 Error");
                    }
                    else
                        restorepartitioninfo.Target_part_type = TargetPartType.None;
                else if (restoreDiskInfo.Init_disk_type == InitDiskTableState.MBR)
                {
                    // Whole-disk MBR init keeps each partition's source kind: PRIMARY becomes
                    // MainPart, LOGICAL becomes LogicalPart, and anything else stays None.
                    restorepartitioninfo.Target_part_type = TargetPartType.None;
                    switch (partMgrDataItem.OriginType)
                    {
                        case OriginPartitionType.PRIMARY:
                            restorepartitioninfo.Target_part_type = TargetPartType.MainPart;
                            break;
                        case OriginPartitionType.LOGICAL:
                            restorepartitioninfo.Target_part_type = TargetPartType.LogicalPart;
                          
                            break;
                    }
                }
                else restorepartitioninfo.Target_part_type = TargetPartType.None;
                // Logical partitions get at least 1 MB (Constants.MB) after the previous
                // partition's end. Example: previous start 1048576 with size 104857600 ends at
                // 105906176. The cursor at 105906176 is below end + MB, so it moves to 106954752.
                if (restorepartitioninfo.Target_part_type == TargetPartType.LogicalPart)
                {
                    ///如果是逻辑分区强制对齐到1048576，如果是顺序对齐
                    if (EnabledBeforesize == 0)
                    {
                        // With no previous size, a previous start below 1 MB puts the cursor at 1
                        // MB; otherwise the cursor stays.
                        Enablestartpart = EnabledBeforestartpart - Constants.MB < 0 ? Constants.MB : Enablestartpart;
                    }else if(EnabledBeforestartpart + EnabledBeforesize + Constants.MB > Enablestartpart)
                    {
                        Enablestartpart =(long)(EnabledBeforestartpart + EnabledBeforesize + Constants.MB);
                    }
                }

                // This partition becomes the "previous" one for the next logical alignment. The
                // cursor then advances by its size, so the next partition starts right after it
                // unless aligned.
                EnabledBeforesize = partMgrDataItem.PartSize;
                EnabledBeforestartpart = Enablestartpart;
                restorepartitioninfo.Target_part_offset = Enablestartpart;
                Enablestartpart += partMgrDataItem.PartSize;
                restoreDiskInfo.Part_infos.Add(restorepartitioninfo);

            }
            sendRestorediskinfos.Add(restoreDiskInfo);
            var model = new DiskRestorePipeMsgSendInfo()
            {
                Backup_file_path = backupSuccessDocument.BackupFile_Path,
                Disk_infos = sendRestorediskinfos
            };
            // Kept for StartRetryRestoreDiskPartBackup, which resends this model.
            _diskPartSenddata = model;
            var jsonStr = SerializableHelper.SerializeJsonCaseName(model);
            var senddata = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>()
            {
                Request_cmd = 3, //恢复磁盘分区备份数据
                Control_cmd = ControlCmdType.Start,
                Module_id = ModuleIdType.BackUpAndRestore,
                Has_data = true,
                Data_size = Encoding.Default.GetByteCount(jsonStr),
                Data = model
            };
            ProcessViewType = BackupRestoreProcessViewType.BackupRestoring;
            // Shown as the restore destination; the in-place path has no single target and sets it
            // empty.
            FileRestoreSavePath = targetDiskPartData.Name;
            // The restore flag, start time and elapsed time are reset before the request starts so
            // progress is timed from this send.
            _checkProcessIsRestore = true;
            _startTime = DateTime.UtcNow;
            ConsumedTime = TimeSpan.Zero;
            _logger.Info("Start Restore Disk Part Execute");
            //管理员请求恢复磁盘数据
            NamePipeBaseLibrary.Instance.Start(senddata);
            StartListenProcess(20000);
        }


        /// <summary>
        /// In-place restore: each checked source partition goes back to its own offset on the disk
        /// it was backed up from.
        /// </summary>
        private void StartRestoreDiskPartBackupRestoreToSitu(BackupSuccessDocument backupSuccessDocument,List<DiskPartitionManagerItem> sourceDiskPartDatas,List<DiskInfo> targetDiskPartDatas)
        {

            _logger.Info("Start Restore Disk Part To Situ");

            RestoreErrorCode = ErrorCode.None;
            var sendRestorediskinfos = new List<RestoreDiskInfo>();
            foreach (var sourceDiskPartData in sourceDiskPartDatas)
            {
                // The target is found by computing each local disk's check MD5 and comparing it
                // with the MD5 stored in the backup. A source disk with no match is left out of
                // the request without an error.
                var targetDiskPartData = targetDiskPartDatas.FirstOrDefault(e =>
                sourceDiskPartData.DiskMD5 == MD5Helper.CountDiskChkMD5String(
                        (ulong)e.Sector_size,
                        (ulong)e.Total_size,
                        e.Dpt_type,
                        e.Name, e.Vendor_name,
                        e.Serial_number,
                        e.Product_name,
                        e.Uuid)
                    );
                if (targetDiskPartData != null)
                {
                    // Never re-initializes; the checked target partitions that are not unallocated
                    // space are deleted and the sources are written at their original offsets.
                    var restoreDiskInfo = new RestoreDiskInfo()
                    {
                        Disk_md5 = sourceDiskPartData.DiskMD5,
                        Target_disk_path = targetDiskPartData.Device_id,
                        Target_sector_size = targetDiskPartData.Sector_size,
                        Init_disk_type = InitDiskTableState.NONE,
                        Is_repair_boot = false,
                        Target_del_part_offsets = targetDiskPartData.Partitions.Where(e => e.IsChecked && e.Partition_type != PartitionType.Unallocated).Select(a => a.Disk_offset).ToList(),
                        Part_infos = new List<RestorePartitionInfo>()
                    };
                   

                    foreach (var partMgrDataItem in sourceDiskPartData.PartitionManagerItems.Where(e => e.IsChecked))
                    {

                        // Source and target offsets are equal, and the type is None because the
                        // partition table is kept.
                        var partinfo = new RestorePartitionInfo()
                        {
                            Source_part_offset = partMgrDataItem.PartOffset,
                            Target_part_offset = partMgrDataItem.PartOffset,
                            Target_letter = DriveHelper.GetUnallocatedLetterOrderBy(restoreDiskInfo.Part_infos.Select(e => e.Target_letter).ToList()),
                            Target_part_type = TargetPartType.None,
                        };
                        restoreDiskInfo.Part_infos.Add(partinfo);
                    }
                    sendRestorediskinfos.Add(restoreDiskInfo);
                }
            }

            var model = new DiskRestorePipeMsgSendInfo()
            {
                Backup_file_path = backupSuccessDocument.BackupFile_Path,
                Disk_infos = sendRestorediskinfos
            };
            _diskPartSenddata = model;
            var jsonStr = SerializableHelper.SerializeJsonCaseName(model);
            var senddata = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>()
            {
                Request_cmd = 3, //恢复磁盘分区备份数据
                Control_cmd = ControlCmdType.Start,
                Module_id = ModuleIdType.BackUpAndRestore,
                Has_data = true,
                Data_size = Encoding.Default.GetByteCount(jsonStr),
                Data = model
            };
            ProcessViewType = BackupRestoreProcessViewType.BackupRestoring;
            FileRestoreSavePath = "";
            _checkProcessIsRestore = true;
            _startTime = DateTime.UtcNow;
            ConsumedTime = TimeSpan.Zero;
            _logger.Info("Start Restore Disk Part To Situ Execute");
            //管理员请求恢复磁盘数据
            NamePipeBaseLibrary.Instance.Start(senddata);
            StartListenProcess(20000);

        }

        /// <summary>
        /// 重现一次恢复磁盘分区数据
        /// </summary>
        private void StartRetryRestoreDiskPartBackup()
        {
            _logger.Info("Start Restore Disk Part：Retry");
            RestoreErrorCode = ErrorCode.None;
            ProcessViewType = BackupRestoreProcessViewType.BackupRestoring;
            // Without a saved model nothing is sent; the view goes straight to failed with
            // ERROR_PARA.
            if (_diskPartSenddata == null)
            {
                RestoreErrorCode = ErrorCode.ERROR_PARA;
                ProcessViewType = BackupRestoreProcessViewType.BackupRestoreFailed;
                _logger.Info("Disk Part Retry Parameter is Null, Error");
                return;
            }
            //重新初始化初始化
            var senddata = _diskPartSenddata;
            // Disks are re-read because partitions may have changed after the failed attempt, so
            // the delete list is rebuilt against the current layout.
            NameClientDiskEnum.Instance.RefreshDiskInfo().GetAwaiter().OnCompleted(() =>
            {
                // Target disks that are fully checked (true) or partly checked (null).
                var disks = DiskPartInfoItemCollection.Where(e => e.IsSelectedCheck == null || e.IsSelectedCheck == true).ToList();
                // Current non-system, non-dynamic disks. An entry matches one of them only when
                // its target device path equals that disk's Device_id.
                foreach (var newDiskItem in NamedPipeClient.Instance.DiskInfos.Where(a => a.Is_system_disk == false && a.Is_dynamic == false).ToList())
                {
                    var restoreDiskInfo = senddata.Disk_infos.FirstOrDefault(e => e.Target_disk_path == newDiskItem.Device_id);
                    // Re-initialized disks need no delete list. Entries whose target is no current
                    // disk keep their previous offsets.
                    if (restoreDiskInfo != null && restoreDiskInfo.Init_disk_type == InitDiskTableState.NONE)
                    {
                        //从新获取一次要删除的偏移
                        var offsets = new List<long>();
                        var diskpart = disks.FirstOrDefault(e => e.Device_id == newDiskItem.Device_id);
                        if (diskpart != null)
                        {
                            foreach (var oldpartitem in diskpart.Partitions.Where(e => e.IsChecked && e.Partition_type != PartitionType.Unallocated).ToList())
                            {
                                // A previously checked partition stays in the delete list only if
                                // a partition with the same offset, size and origin type still
                                // exists. Partitions that are already gone are not requested
                                // again.
                                var offset = newDiskItem.Partitions.FirstOrDefault(p => p.Disk_offset == oldpartitem.Disk_offset
                                && p.Total_size == oldpartitem.Total_size &&
                                p.Origin_partition_type == oldpartitem.Origin_partition_type
                                );
                                if (offset != null)
                                {
                                    offsets.Add(offset.Disk_offset);
                                }
                            }
                        }
                        // Replaces the list even when the disk is no longer selected, which leaves
                        // it empty. senddata is the saved object, so this edits _diskPartSenddata
                        // itself.
                        restoreDiskInfo.Target_del_part_offsets = offsets;
                    }
                }

                // Everything but the delete offsets is resent unchanged from the first attempt.
                var jsonStr = SerializableHelper.SerializeJsonCaseName(senddata);
                var data = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>()
                {
                    Request_cmd = 3, //恢复磁盘分区备份数据
                    Control_cmd = ControlCmdType.Start,
                    Module_id = ModuleIdType.BackUpAndRestore,
                    Has_data = true,
                    Data_size = Encoding.Default.GetByteCount(jsonStr),
                    Data = senddata,
                };
                _checkProcessIsRestore = true;
                _startTime = DateTime.UtcNow;
                ConsumedTime = TimeSpan.Zero;
                _logger.Info("Start Restore Disk Part Execute：Retry");
                //管理员请求恢复磁盘数据
                NamePipeBaseLibrary.Instance.Start(data);

                StartListenProcess(20000);
            });
            
        }

        /// <summary>
        /// Target disks for a system restore. The DiskInfo objects from NamedPipeClient are changed
        /// in place. A disk is enabled only if its total size is at least SourceItemTotalSize, and
        /// its used size becomes the sum over its partitions.
        /// </summary>
        private void UpdateSystemDiskInfoResetInit()
        {
            DiskPartInfoItemCollection = new ObservableCollection<DiskInfo>(NamedPipeClient.Instance.DiskInfos.Where(a => a.Is_dynamic == false).Select(e =>
                {
                    e.IsEnabled = e.Total_size >= SourceItemTotalSize;
                    e.Total_Used_Size = e.Partitions.Sum(t => t.Used_size);
                    return e;
                }
            ).OrderBy(c => c.Index));
            // The first enabled disk becomes the default target; null if no disk is large enough.
            SelectSystemRestoreTargetDiskItem = DiskPartInfoItemCollection.FirstOrDefault(e => e.IsEnabled);
        }

        /// <summary>
        /// 磁盘分区还原的目标磁盘：重新读取本机磁盘，标出原位置还原要覆盖的分区，并重置选择
        /// </summary>
        private void UpdateDiskInfoResetInit()
        {
            // Dynamic disks are excluded, and the order follows the disk index.
            DiskPartInfoItemCollection = new ObservableCollection<DiskInfo>(NamedPipeClient.Instance.DiskInfos.Where(a => a.Is_dynamic == false).OrderBy(c => c.Index));
            var hasSourceDisk = false;
            foreach (var disk in DiskPartInfoItemCollection)
            {
                // A local disk is the backed-up disk when its check MD5 is the one in the backup,
                // as StartRestoreDiskPartBackupRestoreToSitu matches them.
                var diskMd5 = MD5Helper.CountDiskChkMD5String((ulong)disk.Sector_size, (ulong)disk.Total_size, disk.Dpt_type,
                    disk.Name, disk.Vendor_name, disk.Serial_number, disk.Product_name, disk.Uuid);
                var sourceDisk = DiskPartManagerItemCollection.FirstOrDefault(e => e.DiskMD5 == diskMd5);
                // Becomes true as soon as any local disk matches a backed-up disk.
                hasSourceDisk |= sourceDisk != null;
                foreach (var part in disk.Partitions)
                {
                    // In place, every partition that overlaps a backed-up partition is replaced.
                    part.IsOriginalRestore = sourceDisk != null && sourceDisk.PartitionManagerItems.Any(s =>
                        part.Disk_offset < s.PartOffset + s.PartSize && s.PartOffset < part.Disk_offset + part.Total_size);
                }
            }
            // The in-place restore option is offered only when some backed-up disk is present
            // locally.
            IsShowRestoreToSituBtn = hasSourceDisk;
            // Selection is reset first; in-place mode then re-applies its own checks on top of the
            // cleared state.
            SourceTargetDataStatesReset();
            if (IsRestoreToSitu)
            {
                CheckedOriginalRestoreData();
            }
        }

        /// <summary>
        /// The same preview request as for a disk/partition backup, but with request 10 for a
        /// system backup.
        /// </summary>
        private void RequestSystemBackupPreviewData(string backup_file_path)
        {
            _logger.Info("Get System Backup Preview Data");
            // Loading数据
            PreviewViewType = BackupRestorePreviewViewType.BackupFileParsing;
            var model = new DiskPreviewPipeMsgSendInfo() { Backup_File_Path = backup_file_path };
            var jsonStr = SerializableHelper.SerializeJsonCaseName(model);
            var senddata = new BaseLibCommunicationSendInfo<DiskPreviewPipeMsgSendInfo>()
            {
                Request_cmd = 10, //系统备份时获取磁盘预览数据
                Control_cmd = ControlCmdType.Start,
                Module_id = ModuleIdType.BackUpAndRestore,
                Has_data = true,
                Data_size = Encoding.Default.GetByteCount(jsonStr),
                Data = model
            };
            _checkProcessIsRestore = false;
            NamePipeBaseLibrary.Instance.Start(senddata);
            StartListenProcess(20000);
        }
    }
}
