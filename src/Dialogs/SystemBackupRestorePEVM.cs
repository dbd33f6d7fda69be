/*
 * Runs a whole-disk system restore from a pre-boot environment. The constructor builds a restore
 * plan from the chosen backup and target disk, sends it over the named pipe with request 11, and
 * then follows the run through messenger replies. StartRestoreSystemBackup lays out each source
 * partition on the target. For MBR targets it asks CheckMBRPartIsEnable and GetMBRPartInterval
 * whether a partition can be primary or must be logical. Progress replies feed
 * RestoreProgressValue and ConsumedTime, and a finish reply refreshes the disks and either closes
 * with a success dialog or switches the view to failed. The sent plan is kept so
 * RetryBackupRestore can resend it after rebuilding its delete list against the refreshed disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;
using System.Windows.Documents;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// View model of the restore dialog. It is active from construction, because the constructor
    /// registers for pipe messages and starts the restore at once, and it stays active until
    /// OnPageUnLoaded unregisters it.
    /// </summary>
    public class SystemBackupRestorePEVM : BackupPageVMBase
    {
        /// <summary>
        /// UTC moment of the latest send; ConsumedTime is measured from it on each progress reply.
        /// </summary>
        private DateTime _startTime;
        private TimeSpan _consumedTime = TimeSpan.Zero;
        /// <summary>
        /// Target disk snapshot passed to the constructor. It is never replaced, so every retry
        /// compares the refreshed disk against this original partition list.
        /// </summary>
        private DiskInfo _restoreTargetdiskInfo;
        /// <summary>
        /// Used only for the backup name shown in the success dialog.
        /// </summary>
        private BackupSuccessDocument _restoreBackupSuccessDocument;
        public event EventHandler CloseRequested;
        /// <summary>
        /// Plan last sent to the pipe, kept for RetryBackupRestore. It stays null until
        /// StartRestoreSystemBackup gets past its null check.
        /// </summary>
        private DiskRestorePipeMsgSendInfo _diskPartSenddata;
        private string _systemRestoreTargetPath = "";
        /// <summary>
        /// Alignment unit (A) of planned partition offsets: one MiB, as the other restore plans use.
        /// </summary>
        private const long DiskAlignmentSize = Consts.SizeInMiB;

        public TimeSpan ConsumedTime
        {
            get { return _consumedTime; }
            set
            {
                if (_consumedTime != value)
                {
                    _consumedTime = value;
                    RaisePropertyChanged("ConsumedTime");
                }
            }
        }
        private PEBackupRestoreProcessViewType _pEProcessViewType;

        public PEBackupRestoreProcessViewType PEProcessViewType
        {
            get { return _pEProcessViewType; }
            set
            {
                if (_pEProcessViewType != value)
                {
                    // Entering the restoring view resets progress first, so a retry starts the bar
                    // from 0. The RestoreProgressValue setter accepts 0 even where it would refuse
                    // any other lower value.
                    if (value == PEBackupRestoreProcessViewType.BackupRestoring)
                    {
                        RestoreProgressValue = 0;
                    }
                    _pEProcessViewType = value;
                    RaisePropertyChanged("PEProcessViewType");
                }
            }
        }
        private double _restoreProgressValue;

        public double RestoreProgressValue
        {
            get { return _restoreProgressValue; }
            set
            {
                // Zero always passes as a reset. Any other value is kept only if it is higher than
                // the current one and at most 0.99, so progress never moves back and never reaches
                // 1.0 here: 0.50 then 0.40 leaves 0.50, and 1.0 is dropped.
                if (value == 0)
                {
                    _restoreProgressValue = value;
                    RaisePropertyChanged("RestoreProgressValue");
                }
                else if (_restoreProgressValue < value && value <= 0.99)
                {
                    _restoreProgressValue = value;
                    RaisePropertyChanged("RestoreProgressValue");
                }
            }
        }

        private ErrorCode _restoreErrorCode;
        public ErrorCode RestoreErrorCode
        {
            get { return _restoreErrorCode; }
            set
            {
                if (_restoreErrorCode != value)
                {
                    _restoreErrorCode = value;
                    RaisePropertyChanged("RestoreErrorCode");
                }
            }
        }

        public string SystemRestoreTargetPath
        {
            get { return _systemRestoreTargetPath; }
            set
            {
                if (_systemRestoreTargetPath != value)
                {
                    _systemRestoreTargetPath = value;
                    RaisePropertyChanged("SystemRestoreTargetPath");
                }
            }
        }
        /// <summary>
        /// Both commands are expression-bodied, so each read of the property builds a new
        /// DelegateCommand.
        /// </summary>
        public DelegateCommand ExecuteCloseRestoreDialog => new DelegateCommand(CloseRestoreDialog);
        public DelegateCommand ExecuteRetryBackupRestore => new DelegateCommand(RetryBackupRestore);
        protected override void OnPageUnLoaded()
        {
            base.OnPageUnLoaded();
            // Uses the same token as the constructor's registration; without this the handler
            // would keep receiving restore messages after the page is gone.
            Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore);
        }

        protected override void CancelCurrOperate()
        {
            // After the base cancellation, listening stops and the run is shown as failed with the
            // unknown-error code.
            base.CancelCurrOperate();
            StopListenProcess();
            _logger.Info("Core Exe Error");
            RestoreErrorCode = ErrorCode.Failed_Unkonow;
            PEProcessViewType = PEBackupRestoreProcessViewType.BackupRestoreFailed;
            return;
        }

        public SystemBackupRestorePEVM(DiskPartitionManagerItem diskPartitionManagerItem, DiskInfo TargetdiskInfo, BackupSuccessDocument successDocument)
        {
            // Registration comes before StartRestoreSystemBackup so replies to the first send
            // cannot be missed. The fields that the finish and retry paths read are set before the
            // restore starts.
            Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore, (obj) => { SystemBackupRestoreMessage(obj); }, true);
            _restoreTargetdiskInfo = TargetdiskInfo;
            _restoreBackupSuccessDocument = successDocument;
            StartRestoreSystemBackup(diskPartitionManagerItem, TargetdiskInfo, successDocument);
        }

        private void CloseRestoreDialog()
        {
            // Closing is refused while a restore runs: the user only gets a warning dialog. In any
            // other view state CloseRequested is raised.
            if (PEProcessViewType == PEBackupRestoreProcessViewType.BackupRestoring)
            {
                DialogHelper.ShowDialogAsync(LanguageHelper.GetString("RestoreSystem_PERestoreProcessCancal_TipDialogText"), LanguageHelper.GetString("Backup_Confirm_Btn"), null, MessageIcon.Warn);
            }
            else
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        private void RetryBackupRestore()
        {
            _logger.Info("PE, Retry Backup Restore");
            // Error and view are reset first, so the progress bar starts from 0 even if the retry
            // then fails on a missing plan.
            RestoreErrorCode = ErrorCode.None;
            PEProcessViewType = PEBackupRestoreProcessViewType.BackupRestoring;
            if (_diskPartSenddata == null)
            {
                RestoreErrorCode = ErrorCode.ERROR_PARA;
                PEProcessViewType = PEBackupRestoreProcessViewType.BackupRestoreFailed;
                _logger.Info("Disk Part Retry Parameter is Null, Error");
                return;
            }
            var senddata = _diskPartSenddata;
            // Disk info is refreshed before resending, and the rest runs as a continuation once
            // that task completes.
            NameClientDiskEnum.Instance.RefreshDiskInfo().GetAwaiter().OnCompleted(() =>
            {
                var targetDiskPartData = _restoreTargetdiskInfo;
                // Finds the original target by Device_id, skipping dynamic disks. If it is no
                // longer present, the plan is resent as it was.
                DiskInfo targetDisk = NamedPipeClient.Instance.DiskInfos.FirstOrDefault(a => !a.Is_dynamic && targetDiskPartData.Device_id == a.Device_id);
                if (targetDisk != null)
                {
                    // The plan entry is found by the refreshed disk's device path. If nothing
                    // matches, or the table is being re-initialised, the earlier delete list is
                    // sent unchanged.
                    RestoreDiskInfo restoreDiskInfo = senddata.Disk_infos.FirstOrDefault(e => e.Target_disk_path == targetDisk.Device_id);
                    if (restoreDiskInfo != null && restoreDiskInfo.Init_disk_type == InitDiskTableState.NONE)
                    {
                        List<long> reListDiskset = new List<long>();
                        // Rebuilds the delete list from the original snapshot. An old partition is
                        // kept only if the refreshed disk still has one with the same offset, size
                        // and origin type, so partitions that changed since the first attempt are
                        // left out. Since senddata is the stored plan object, the new list also
                        // stays for later retries.
                        foreach (var oldpartitem in targetDiskPartData.Partitions.Where(e => e.Partition_type != PartitionType.Unallocated).ToList())
                        {
                            var replacePart = targetDisk.Partitions.FirstOrDefault(p => p.Disk_offset == oldpartitem.Disk_offset
                                                                        && p.Total_size == oldpartitem.Total_size
                                                                        && p.Origin_partition_type == oldpartitem.Origin_partition_type);
                            if (replacePart != null)
                            {
                                reListDiskset.Add(replacePart.Disk_offset);
                            }
                        }
                        restoreDiskInfo.Target_del_part_offsets = reListDiskset;
                    }

                }

                // Same request 11 as the first send; Data_size is the byte count of the serialized
                // plan under Encoding.Default.
                string sendMessage = SerializableHelper.SerializeJsonCaseName(senddata);
                var SendInfo = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>
                {
                    Request_cmd = 11,
                    Control_cmd = ControlCmdType.Start,
                    Module_id = ModuleIdType.BackUpAndRestore,
                    Has_data = true,
                    Data_size = Encoding.Default.GetByteCount(sendMessage),
                    Data = senddata
                };
                // Timer and elapsed time are reset just before the send, as in
                // StartRestoreSystemBackup.
                _startTime = DateTime.UtcNow;
                ConsumedTime = TimeSpan.Zero;
                NamePipeBaseLibrary.Instance.Start(SendInfo);
                StartListenProcess(20000);
            });
        }


        /// <summary>
        /// Decides whether the checked target partition can take the source partitions on an MBR
        /// disk, and as what kind. part_size_1 is the source partitions not yet placed as primary,
        /// part_size_2 is the target's primary partitions plus those already placed, and
        /// part_size_3 says whether the target has logical or unpartitioned extended space. A
        /// non-MBR disk always passes with None. A logical result must also cover the gaps from
        /// GetMBRPartInterval, while a primary result needs only the summed source size.
        /// </summary>
        internal static (bool, TargetPartType) CheckMBRPartIsEnable(DiskInfo targetDisk, PartitionInfo targetPart, int SourcePartCount, long sourceTotalSize, int haveGetMinPart = 0)
        {
            if (targetDisk.Dpt_type == PartitionTableType.MBR)
            {
                var part_size_1 = SourcePartCount - haveGetMinPart;//得到的数量
                var part_size_2 = targetDisk.Partitions.Count(s => s.Origin_partition_type == OriginPartitionType.PRIMARY) + haveGetMinPart;//总共数量
                var part_size_3 = targetDisk.Partitions.Any(s => s.Origin_partition_type == OriginPartitionType.LOGICAL || s.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED);
                if (targetPart.Origin_partition_type == OriginPartitionType.PRIMARY || targetPart.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED)
                {
                    // Cases by primary count: 0 forces logical. 1 to 3 allow primary while the
                    // total stays within 3, or for the last source partition going into a PRIMARY
                    // target. 4 allows logical only with no extended space and a target that is
                    // not unpartitioned primary space. More than 4 fails. Example: 1 existing
                    // primary and 2 sources gives 2 + 1 = 3, so MainPart; on the next call with
                    // one placed, 1 remains and 2 are counted, so a PRIMARY target stays MainPart.
                    switch (part_size_2)
                    {
                        case 0:
                            return (targetPart.Total_size >= sourceTotalSize + GetMBRPartInterval(targetDisk, targetPart, part_size_1), TargetPartType.LogicalPart);
                        case 1:
                        case 2:
                        case 3:
                            if (part_size_1 == 1 && targetPart.Origin_partition_type == OriginPartitionType.PRIMARY)
                            {
                                return (targetPart.Total_size >= sourceTotalSize, TargetPartType.MainPart);
                            }
                            else if (part_size_1 + part_size_2 <= 3)
                            {
                                return (targetPart.Total_size >= sourceTotalSize, TargetPartType.MainPart);
                            }
                            else
                            {
                                if (!part_size_3)
                                {
                                    return (targetPart.Total_size >= sourceTotalSize + GetMBRPartInterval(targetDisk, targetPart, part_size_1), TargetPartType.LogicalPart);
                                }
                                else
                                {
                                    // MBR keeps logical partitions inside one extended partition.
                                    // So when logical space already exists, any primary partition
                                    // lying between it and the target fails the check. The scan
                                    // runs over list positions between the target and the nearer
                                    // end of the logical range.
                                    var firstPart = targetDisk.Partitions.FirstOrDefault(s => s.Origin_partition_type == OriginPartitionType.LOGICAL || s.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED);
                                    var lastPart = targetDisk.Partitions.LastOrDefault(s => s.Origin_partition_type == OriginPartitionType.LOGICAL || s.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED);
                                    if (targetPart.Index > lastPart.Index)
                                    {
                                        var lastOffsetIndex = targetDisk.Partitions.IndexOf(lastPart) + 1;
                                        for (int a = targetDisk.Partitions.IndexOf(targetPart), b = lastOffsetIndex; b < a; b++)
                                        {
                                            if (targetDisk.Partitions[b].Origin_partition_type == OriginPartitionType.PRIMARY)
                                            {
                                                return (false, TargetPartType.None);
                                            }
                                        }

                                    }
                                    if (targetPart.Index < firstPart.Index)
                                    {
                                        var lastOffsetIndex = targetDisk.Partitions.IndexOf(firstPart) - 1;
                                        for (int a = targetDisk.Partitions.IndexOf(targetPart), b = lastOffsetIndex; b > a; b--)
                                        {
                                            if (targetDisk.Partitions[b].Origin_partition_type == OriginPartitionType.PRIMARY)
                                            {
                                                return (false, TargetPartType.None);
                                            }
                                        }
                                    }
                                    return (targetPart.Total_size >= sourceTotalSize + GetMBRPartInterval(targetDisk, targetPart, part_size_1), TargetPartType.LogicalPart);
                                }
                            }
                        case 4:
                            if (targetPart.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED | part_size_3)
                            {
                                return (false, TargetPartType.None);
                            }
                            else
                            {
                                return (targetPart.Total_size >= sourceTotalSize + GetMBRPartInterval(targetDisk, targetPart, part_size_1), TargetPartType.LogicalPart);
                            }
                        default:
                            return (false, TargetPartType.None);
                    }
                }
                else
                {
                    // A target that is not primary space always yields logical, sized with the
                    // gaps.
                    return (targetPart.Total_size >= sourceTotalSize + GetMBRPartInterval(targetDisk, targetPart, part_size_1), TargetPartType.LogicalPart);
                }
            }
            else
            {
                return (true, TargetPartType.None);
            }
        }

        /// <summary>
        /// Returns the room reserved for alignment gaps in front of the source partitions: one A
        /// (DiskAlignmentSize) per partition, less one when the target already has a gap before it.
        /// With 3 partitions, a target right after a used partition gives 3A. A target after
        /// unallocated space, or at least A past the end of the previous partition, gives 2A. A
        /// target at list position 0, or not in the list, gives 3A.
        /// </summary>
        private static long GetMBRPartInterval(DiskInfo targetDisk, PartitionInfo targetPart, int SourcePartCount)
        {
            var index = targetDisk.Partitions.IndexOf(targetPart);
            PartitionInfo prePart = null;
            if (index > 0)
            {
                prePart = targetDisk.Partitions[index - 1];
            }

            if (prePart == null)
            {
                return SourcePartCount * DiskAlignmentSize;
            }
            else if (prePart != null && prePart.Partition_type == PartitionType.Unallocated)
            {
                return (SourcePartCount - 1) * DiskAlignmentSize;
            }
            else if (prePart == null && targetPart.Disk_offset >= DiskAlignmentSize)
            {
                return (SourcePartCount - 1) * DiskAlignmentSize;
            }
            else if (prePart.Disk_offset + prePart.Total_size + DiskAlignmentSize <= targetPart.Disk_offset)
            {
                return (SourcePartCount - 1) * DiskAlignmentSize;
            }
            else
            {
                return SourcePartCount * DiskAlignmentSize;
            }
        }
        /// <summary>
        /// Builds one RestoreDiskInfo for the target disk, lays out its partitions, stores the plan
        /// and sends it. Any null input ends in the failed view before anything is sent, leaving no
        /// plan for a retry.
        /// </summary>
        private void StartRestoreSystemBackup(DiskPartitionManagerItem sourceDiskPartData, DiskInfo targetDiskPartData, BackupSuccessDocument backupSuccessDocument)
        {
            if (sourceDiskPartData == null || targetDiskPartData == null || backupSuccessDocument == null)
            {
                _logger.Info("Restore Data Have Null Value");
                RestoreErrorCode = ErrorCode.Failed_Unkonow;
                PEProcessViewType = PEBackupRestoreProcessViewType.BackupRestoreFailed;
                return;
            }
            _logger.Info("PE, Start Restore System Backup");
            RestoreErrorCode = ErrorCode.None;

            List<RestoreDiskInfo> restoreDiskInfoList = new List<RestoreDiskInfo>();
            var restoreDiskInfo = new RestoreDiskInfo();
            restoreDiskInfo.Disk_md5 = sourceDiskPartData.DiskMD5;
            restoreDiskInfo.Target_disk_path = targetDiskPartData.Device_id;
            restoreDiskInfo.Target_sector_size = targetDiskPartData.Sector_size;
            // A GPT source maps to 1, MBR to 2 and anything else to -1, cast to
            // InitDiskTableState. Only a NONE result gives the plan the target's allocated offsets
            // to delete and runs the MBR checks below; other states get an empty list.
            restoreDiskInfo.Init_disk_type = (InitDiskTableState)(sourceDiskPartData.DptType == PartitionTableType.GPT ? 1 : (sourceDiskPartData.DptType == PartitionTableType.MBR ? 2 : -1));
            restoreDiskInfo.Is_repair_boot = true;
            restoreDiskInfo.Target_del_part_offsets = restoreDiskInfo.Init_disk_type == InitDiskTableState.NONE ? targetDiskPartData.Partitions.Where(e => e.Partition_type != PartitionType.Unallocated).Select(a => a.Disk_offset).ToList() : new List<long>();
            restoreDiskInfo.Part_infos = new List<RestorePartitionInfo>();
            _logger.Info($"Init disk type:{restoreDiskInfo.Init_disk_type}");
            // target_part_offset is the next free planned offset, starting at A.
            // target_used_end_pos holds the start offset of the previously planned partition and
            // target_used_part_len its size; both are used to leave a gap before logical
            // partitions.
            var target_part_offset = DiskAlignmentSize;
            var target_used_end_pos = 0l;
            var target_used_part_len = 0d;
            List<PartitionManagerItem> reSortPartitions = sourceDiskPartData.PartitionManagerItems.ToList();
            // MBR sources are planned in on-disk order, so planned offsets grow in the same order
            // as the source layout.
            if (sourceDiskPartData.DptType == PartitionTableType.MBR)
            {
                reSortPartitions = reSortPartitions.OrderBy(s => s.PartOffset).ToList();
            }
            foreach (var item in reSortPartitions)
            {
                var restore_part_info = new RestorePartitionInfo
                {
                    Source_part_offset = item.PartOffset,
                    Target_letter = DriveHelper.GetUnallocatedLetterOrderBy(restoreDiskInfo.Part_infos.Select(e => e.Target_letter).ToList()),
                };
                if (restoreDiskInfo.Init_disk_type == InitDiskTableState.NONE)
                {
                    if (targetDiskPartData.Dpt_type == PartitionTableType.MBR)
                    {
                        // The target partition, source count and source size are the same on every
                        // pass. Only getMinCount changes: it counts the MainPart entries planned
                        // so far, and it moves CheckMBRPartIsEnable from primary to logical once
                        // primary slots run out.
                        var targetPart = targetDiskPartData.Partitions.FirstOrDefault(s => s.IsChecked);
                        var SourcePartCount = sourceDiskPartData.PartitionManagerItems.Where(e => e.IsChecked).Count();
                        var sourceTotalSize = sourceDiskPartData.PartitionManagerItems.Where(e => e.IsChecked).Sum(s => s.PartSize);
                        var getMinCount = restoreDiskInfo.Part_infos.Where(e => e.Target_part_type == TargetPartType.MainPart).Count();
                        var checkmbr = CheckMBRPartIsEnable(targetDiskPartData, targetPart, SourcePartCount, sourceTotalSize, getMinCount);
                        if (checkmbr.Item1)
                        {
                            restore_part_info.Target_part_type = checkmbr.Item2;
                        }
                        else
                        {
                            // A failed check only logs; the entry keeps its default type and is
                            // still planned and sent.
                            _logger.Info($"Restore Disk Part check MD5 Error");
                        }
                    }
                    else
                    {
                        restore_part_info.Target_part_type = TargetPartType.None;
                    }
                }
                else
                {
                    // When the table is re-created as MBR, each source partition keeps its own
                    // primary or logical kind; other origin types get None.
                    if (restoreDiskInfo.Init_disk_type == InitDiskTableState.MBR)
                    {
                        restore_part_info.Target_part_type = TargetPartType.None;
                        switch (item.OriginType)
                        {
                            case OriginPartitionType.PRIMARY:
                                restore_part_info.Target_part_type = TargetPartType.MainPart;
                                break;
                            case OriginPartitionType.LOGICAL:
                                restore_part_info.Target_part_type = TargetPartType.LogicalPart;
                                break;
                        }
                    }
                    else
                    {
                        restore_part_info.Target_part_type = TargetPartType.None;
                    }
                }
                // A logical partition is pushed to start at least A after the end of the previous
                // one. Example: a 100A primary planned at A ends at 101A, so a following logical
                // partition gets 1 + 100 + 1 = 102A instead of 101A. A logical first partition
                // starts at A.
                if (restore_part_info.Target_part_type == TargetPartType.LogicalPart)
                {
                    if (target_used_part_len == 0)
                    {
                        target_part_offset = target_used_end_pos - DiskAlignmentSize < 0 ? DiskAlignmentSize : target_part_offset;
                    }
                    else
                    {
                        if (target_used_end_pos + target_used_part_len + DiskAlignmentSize > target_part_offset)
                        {
                            target_part_offset = (long)(target_used_end_pos + target_used_part_len + DiskAlignmentSize);
                        }
                    }
                }
                // The previous start and size are saved before the offset advances by this
                // partition's size; partitions that are not logical follow directly with no gap.
                target_used_part_len = item.PartSize;
                target_used_end_pos = target_part_offset;
                restore_part_info.Target_part_offset = target_part_offset;
                target_part_offset += item.PartSize;
                restoreDiskInfo.Part_infos.Add(restore_part_info);
            }
            restoreDiskInfoList.Add(restoreDiskInfo);
            var sendMessdata = new DiskRestorePipeMsgSendInfo
            {
                Backup_file_path = backupSuccessDocument.BackupFile_Path,
                Disk_infos = restoreDiskInfoList
            };
            // Stored before the send so RetryBackupRestore can resend the same plan.
            _diskPartSenddata = sendMessdata;
            string sendMessage = SerializableHelper.SerializeJsonCaseName(sendMessdata);
            var SendInfo = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>
            {
                Request_cmd = 11,
                Control_cmd = ControlCmdType.Start,
                Module_id = ModuleIdType.BackUpAndRestore,
                Has_data = true,
                Data_size = Encoding.Default.GetByteCount(sendMessage),
                Data = sendMessdata
            };
            //发送

            PEProcessViewType = PEBackupRestoreProcessViewType.BackupRestoring;
            // The view was set to restoring just above, which resets progress to 0; the target
            // shown is the disk's Name.
            SystemRestoreTargetPath = targetDiskPartData.Name;
            _startTime = DateTime.UtcNow;
            ConsumedTime = TimeSpan.Zero;
            _logger.Info($"PE, Start Restore System Backup Execute");
            // The pipe start comes first, then StartListenProcess; retry repeats both in the same
            // order.
            NamePipeBaseLibrary.Instance.Start(SendInfo);
            StartListenProcess(20000);
        }


        public void UpdateDiskPartprogressInfo(DiskRestorePipeProgressReceiveInfo progressReceiveInfo)
        {
            try
            {
                // Progress is the restored share of the total, rounded to two places: 3,000 of
                // 4,000 gives 0.75. A zero total gives NaN or infinity in double division, and the
                // progress setter ignores both. An exception stops the update at that point and is
                // dropped.
                var prsize = progressReceiveInfo.Restore_size / (double)progressReceiveInfo.Restore_total_size;
                RestoreProgressValue = Math.Round(prsize, 2);
                ConsumedTime = DateTime.UtcNow - _startTime;
            }
            catch
            {

            }
        }

        private void SystemBackupRestoreExecuteFinish(BaseLibCommunicationInfo<string> info)
        {
            // The disk list is refreshed first. The result is then handled on the UI thread,
            // starting with an UpdateDisk broadcast to its subscribers.
            NameClientDiskEnum.Instance.RefreshDiskInfo().GetAwaiter().OnCompleted(() =>
            {
                DispatcherHelper.SyncRunOnUI(() =>
                {
                    try
                    {
                        Messenger.Default.Send(MsgType.UpdateDisk, MsgType.UpdateDisk);
                        // A null result is handled like success: the close request is raised, all
                        // dialogs are closed, and then the success dialog shows the backup name.
                        if (info == null)
                        {
                            _logger.Info($"PE, System Restore Finish Data is null");
                            CloseRequested?.Invoke(this, EventArgs.Empty);
                            MessageDialog.CloseAllDialog();
                            DialogHelper.ShowDialogAsync(string.Format(LanguageHelper.GetString("Backup_RestoredSuccessfully_Dialog_ContentText"), _restoreBackupSuccessDocument?.Backup_Name), LanguageHelper.GetString("Backup_Confirm_Btn"), null, MessageIcon.Ok);
                        }
                        else
                        {
                            _logger.Info($"PE, System Restore Finish Errorcode:{info.Error_code}");
                            if (info.Error_code == ErrorCode.Success)
                            {
                                CloseRequested?.Invoke(this, EventArgs.Empty);
                                MessageDialog.CloseAllDialog();
                                DialogHelper.ShowDialogAsync(string.Format(LanguageHelper.GetString("Backup_RestoredSuccessfully_Dialog_ContentText"), _restoreBackupSuccessDocument?.Backup_Name), LanguageHelper.GetString("Backup_Confirm_Btn"), null, MessageIcon.Ok);
                            }
                            else if (info.Error_code == ErrorCode.Stop)
                            {
                                RestoreErrorCode = info.Error_code;
                                PEProcessViewType = PEBackupRestoreProcessViewType.BackupRestoreFailed;
                            }
                            else
                            {
                                RestoreErrorCode = info.Error_code;
                                PEProcessViewType = PEBackupRestoreProcessViewType.BackupRestoreFailed;
                                var failInfoDocument = JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(info.Data, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are only logged; the view keeps whatever state was reached.
                        _logger.Error(ex, ex.Message);
                    }
                });
            });
        }
        /// <summary>
        /// Messenger handler for this module's pipe replies, and only request 11 is handled.
        /// Executing replies with Data_type 2 carry progress. A finish reply stops listening before
        /// the result is processed. Other statuses are ignored.
        /// </summary>
        private void SystemBackupRestoreMessage(BaseLibCommunicationInfo<string> obj)
        {
            try
            {
                if (obj.Request_cmd == 11)
                {
                    if (obj.Data_type == 2 && obj.Status == StatusType.Excuting)
                    {
                        // A payload that deserializes to null is skipped.
                        var restoreConfObj = JsonConvert.DeserializeObject<DiskRestorePipeProgressReceiveInfo>(obj.Data, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
                        if (restoreConfObj != null)
                        {
                            UpdateDiskPartprogressInfo(restoreConfObj);
                        }
                        return;
                    }
                    else if (obj.Status == StatusType.Finish)
                    {
                        StopListenProcess();
                        SystemBackupRestoreExecuteFinish(obj);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, for example from malformed progress JSON, are logged and go no
                // further.
                _logger.Error(ex, ex.Message);
            }
        }

    }
}
