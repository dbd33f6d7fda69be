/*
 * Turns parsed system-backup preview data into source totals and a list of target disks, then
 * builds, sends and resends the restore request over the named pipe, and decides what closing the
 * dialog does. SyatemBackupParsedDataInit fills the source and target collections and picks a
 * default target once the disk refresh finishes. StartRestoreSystemBackup lays out the source
 * partitions on the chosen target and saves the request in _diskPartSenddata.
 * StartRetryRestoreSystemBackup reuses that saved request and SelectSystemRestoreTargetDiskItem,
 * so it must follow a start. Both senders reset _checkProcessIsRestore, _startTime and
 * ConsumedTime. CloseRestoreDialog reads PreviewViewType and ProcessViewType to choose between
 * warning, stopping and closing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;
using System.Text;
using System.Security.AccessControl;
using System.Security.Principal;
using TS.MvvmLight;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using TS.Language;
using Newtonsoft.Json;
using System.Timers;
using Timer = System.Timers.Timer;
using ListView = System.Windows.Controls.ListView;
using PartitionInfo = WindowsPartitionManager.Models.PartitionInfo;

namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// 备份和还原导入vm
    /// </summary>
    public partial class BackupRestoreImpartVM: BackupPageVMBase
    {
        /// <summary>
        /// Fills the preview page from parsed backup data. The disk refresh is not awaited: the
        /// method returns at once and the rest runs as a continuation when RefreshDiskInfo's task
        /// completes, so callers cannot rely on the collections or the selection being set when it
        /// returns.
        /// </summary>
        private void SyatemBackupParsedDataInit(List<PreviewDiskInfo> previewDiskInfos)
        {
            //先获取最新的磁盘数据存储内容--再进行其他磁盘相关的动作
            NameClientDiskEnum.Instance.RefreshDiskInfo().GetAwaiter().OnCompleted(() =>
            {
                #region UI端磁盘Menu从新刷新

                // Posted to the UI thread so the disk menus update from the refreshed data; it is
                // queued and not waited on.
                DispatcherHelper.AsyncRunOnUI(() => { Messenger.Default.Send(MsgType.UpdateDisk, MsgType.UpdateDisk); });

                #endregion

                // Cleared before the collections are rebuilt so the selection does not point into
                // the old list; it is set again at the end.
                SelectSystemRestoreTargetDiskItem = null;
                //先执行磁盘显示数据的解析---磁盘Map相关数据----////保存数据的集合
                DiskPartManagerItemCollection = GetDiskPartManagerItems(previewDiskInfos);

                //解析本次还原需要的磁盘内容--备份源：用于和目标备份文件进行比较
                var partinfos = previewDiskInfos.SelectMany(e => e.Parts);
                // Partitions sharing a drive letter fall into one group, including those with no
                // letter, and their sizes are summed. Example: parts C 100 GB, D 200 GB and two
                // unlettered parts of 0.5 and 0.1 GB give groups C=100, D=200 and one unlettered
                // group of 0.6.
                var groupbyletterPartitionSize =
                    partinfos.GroupBy(p => p.Drive_letter).Select(g => new
                        TupleModel<string, long>(g.Key, g.Sum(p => p.Part_size))).ToList();

                // Total space the restore needs, summed over every source partition: 300.6 GB in
                // the example. It decides which target disks are enabled below.
                SourceItemTotalSize = groupbyletterPartitionSize.Sum(t => t.TotalSize);
                // Letters are joined in first-appearance order, and an unlettered group adds an
                // empty entry, e.g. "C,D,".
                SourceItemMountpoints = String.Join(",", groupbyletterPartitionSize.Select(t => t.DriveLetter));
                // Taken from the first partition that reports a Windows version; null when none
                // does.
                SystemWindowsVersion = partinfos.FirstOrDefault(c =>
                        !String.IsNullOrEmpty(c.Windows_version))
                    ?.Windows_version;

                // Dynamic disks are left out, and the rest are ordered by Index.
                DiskPartInfoItemCollection = new ObservableCollection<DiskInfo>(
                    NamedPipeClient.Instance.DiskInfos
                        .Where(a => !a.Is_dynamic).Select(e =>
                        {
                            // A disk is selectable only if its whole size is at least the source
                            // total. With a 300.6 GB source, a 256 GB disk is disabled and a 500
                            // GB disk is enabled. Free space and existing partitions are not
                            // considered here.
                            e.IsEnabled = e.Total_size >= SourceItemTotalSize;
                            // Used size is the sum over the disk's partitions, and zero for a disk
                            // with none.
                            e.Total_Used_Size = e.Partitions.Sum(t => t.Used_size);
                            return e;
                        }).OrderBy(c => c.Index));

                // Defaults to the lowest-Index enabled disk, and stays null when no disk is big
                // enough.
                SelectSystemRestoreTargetDiskItem = DiskPartInfoItemCollection.FirstOrDefault(e => e.IsEnabled);

                //页面切换到备份源文件页面
                PreviewViewType = BackupRestorePreviewViewType.SystemBackupRestorePreview;
            });
        }

        /// <summary>
        /// 备份源磁盘：预览回复中的磁盘及其分区，系统备份和磁盘分区备份的预览共用
        /// </summary>
        private ObservableCollection<DiskPartitionManagerItem> GetDiskPartManagerItems(List<PreviewDiskInfo> previewDiskInfos)
        {
            // Counter captured by the lambda. The ObservableCollection constructor enumerates the
            // projection once, so disks get indices 0, 1, 2… in input order.
            Int32 diskIndex = 0;
            return new ObservableCollection<DiskPartitionManagerItem>(previewDiskInfos.Select(n =>
            {
                var item = new DiskPartitionManagerItem()
                {
                    DiskIndex = diskIndex,
                    DptType = n.Dpt_type,
                    DiskSize = n.Disk_size,
                    DiskMD5 = n.Disk_md5,
                    DiskName = n.Disk_name,
                };
                //子数据的获取和清洗--剔除无用的内容
                item.PartitionManagerItems = new ObservableCollection<PartitionManagerItem>(
                    n.Parts.Select(m => new PartitionManagerItem()
                    {
                        DriveLetter = m.Drive_letter,
                        PartOffset = m.Part_offset,
                        UsedSize = m.Used_size,
                        PartSize = m.Part_size,
                        PartName = m.Part_name,
                        WindowsVersion = m.Windows_version,
                        FilesysType = m.filesys_type,
                        PartType = m.Partition_type,
                        OriginType = m.Origin_partition_type,
                        BitlockerStatus = m.Bitlocker_status
                    }));
                diskIndex++;
                return item;
            }));
        }

        /// <summary>
        /// 开始进行还原相关的动作-----系统还原
        /// </summary>
        /// <param name="sourceDiskPartData"></param>
        /// <param name="targetDiskPartData"></param>
        /// <param name="backupSuccessDocument"></param>
        private void StartRestoreSystemBackup(DiskPartitionManagerItem sourceDiskPartData,
            DiskInfo targetDiskPartData, BackupSuccessDocument backupSuccessDocument)
        {
            // Builds a one-disk restore request that packs the source partitions onto the target
            // disk and sends it through the named pipe. The request is kept in _diskPartSenddata
            // so StartRetryRestoreSystemBackup can resend it.
            _logger.Info("Start Restore System");
            // Cleared so an error code from an earlier run is not reported for this one.
            this.RestoreErrorCode = ErrorCode.None;
            //开始进入恢复相关动作过程----准备基础参数构造。
            var diskinfos = new List<RestoreDiskInfo>();
            // Init_disk_type copies the source table type when it is GPT or MBR, and is NONE
            // otherwise. Only NONE fills Target_del_part_offsets and takes the target-table branch
            // in the loop below.
            var diskinfo = new RestoreDiskInfo();
            diskinfo.Disk_md5 = sourceDiskPartData.DiskMD5;
            diskinfo.Target_disk_path = targetDiskPartData.Device_id;
            diskinfo.Target_sector_size = targetDiskPartData.Sector_size;
            //判断源盘和目标盘的格式是不是一样的---需要重置源盘分区表类型
            diskinfo.Init_disk_type = sourceDiskPartData.DptType == PartitionTableType.GPT
                ? InitDiskTableState.GPT
                : (sourceDiskPartData.DptType == PartitionTableType.MBR
                    ? InitDiskTableState.MBR
                    : InitDiskTableState.NONE);
            diskinfo.Is_repair_boot = true;
            // With NONE, every allocated partition on the target is listed by its disk offset;
            // with GPT or MBR the list is empty.
            diskinfo.Target_del_part_offsets = diskinfo.Init_disk_type == InitDiskTableState.NONE
                ? targetDiskPartData.Partitions.Where(e => e.Partition_type != PartitionType.Unallocated)
                    .Select(a => a.Disk_offset).ToList()
                : new List<long>();

            //根据源盘数据解析构造对应的数据
            diskinfo.Part_infos = new List<RestorePartitionInfo>();
            _logger.Info($"Init disk type:{diskinfo.Init_disk_type}");
            long diskOffset = Constants.MB; //当前未格式化为GPT盘是没有记录头的1M-之前的盘也需要有1M的数据偏移才可以，否则执行出错
            // currOffSet is the offset given to the previous partition and beforelogicsize is its
            // size, whatever its type. Both are zero before the first partition.
            long currOffSet = 0, beforelogicsize = 0;
            var sourcePartitionManagerItems = sourceDiskPartData.PartitionManagerItems.ToList();
            // MBR sources are placed in offset order; GPT and other sources keep preview order.
            if (sourceDiskPartData.DptType == PartitionTableType.MBR)
                //预览数据预处理-----
                sourcePartitionManagerItems =
                    sourcePartitionManagerItems.OrderBy(s => s.PartOffset).ToList();
            foreach (var partitionItem in sourcePartitionManagerItems)
            {
                // Each target letter is requested with the letters already assigned in this loop
                // passed in.
                var part = new RestorePartitionInfo()
                {
                    Source_part_offset = partitionItem.PartOffset,
                    Target_letter = DriveHelper.GetUnallocatedLetterOrderBy(diskinfo.Part_infos.Select(e => e.Target_letter).ToList())
                };
                // NONE with an MBR target: the part type comes from
                // SystemBackupRestorePEVM.CheckMBRPartIsEnable. It is given the first checked
                // target partition, the count and total size of the checked source partitions, and
                // how many main parts were already assigned; only that last count changes between
                // passes. If the check fails, only a log line is written and Target_part_type
                // keeps its default.
                if (diskinfo.Init_disk_type == InitDiskTableState.NONE)
                        //源数据GUID分区类型，目标数据是MBR分区类型，现在还要保持相同的分区类型
                    if (targetDiskPartData.Dpt_type == PartitionTableType.MBR)
                    {
                        //这中情况最麻烦——每进行一次尝试——如果不匹配则需要再选择对应的分区类型
                        var backupfirspart = targetDiskPartData.Partitions.FirstOrDefault(s => s.IsChecked);
                        var selectpartcount = sourceDiskPartData.PartitionManagerItems.Count(e => e.IsChecked);
                        var selectpartsumsize = sourceDiskPartData.PartitionManagerItems.Where(e => e.IsChecked)
                            .Sum(s => s.PartSize);
                        var restoremainpartcount =
                            diskinfo.Part_infos.Count(e => e.Target_part_type == TargetPartType.MainPart);
                        var isenable = SystemBackupRestorePEVM.CheckMBRPartIsEnable(targetDiskPartData, backupfirspart, selectpartcount,
                            selectpartsumsize, restoremainpartcount);
                        if (isenable.Item1)
                            part.Target_part_type = isenable.Item2;
                        else
                        {
                            _logger.Info("Restore Disk Part check MD5 Error");
                        }
                    }
                    else
                        part.Target_part_type = TargetPartType.None;
                else
                {
                    // MBR source: primary stays primary and logical stays logical; any other
                    // origin type gives None.
                    if (diskinfo.Init_disk_type == InitDiskTableState.MBR)
                    {
                        part.Target_part_type = TargetPartType.None;
                        switch (partitionItem.OriginType)
                        {
                            case OriginPartitionType.PRIMARY:
                                part.Target_part_type = TargetPartType.MainPart;
                                break;
                            case OriginPartitionType.LOGICAL:
                                part.Target_part_type = TargetPartType.LogicalPart;
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // GPT source: no MBR part type is set.
                        part.Target_part_type = TargetPartType.None;
                    }
                }

                // Logical parts get a gap in front of them. At this point diskOffset equals
                // currOffSet plus the previous size, so the test below always holds and adds one
                // Constants.MB. Trace in MB: primary 100 at 1, logical 200 at 102 (1+100+1),
                // logical 300 at 303 (102+200+1).
                if (part.Target_part_type == TargetPartType.LogicalPart)
                {
                    // Reached only when the previous size is zero, which includes the first
                    // partition. There currOffSet is 0, so diskOffset becomes Constants.MB, the
                    // value it already holds; otherwise it is unchanged.
                    if (beforelogicsize == 0)
                        diskOffset = currOffSet - Constants.MB < 0 ? Constants.MB : diskOffset;
                    else
                    {
                        if ((currOffSet + beforelogicsize + Constants.MB) > diskOffset)
                            diskOffset = currOffSet + beforelogicsize + Constants.MB;
                    }
                }

                // Partitions are packed back to back in list order, each starting where the
                // previous one ended unless the logical gap applies. Source offsets survive only
                // as Source_part_offset.
                beforelogicsize = partitionItem.PartSize;
                currOffSet = diskOffset;
                part.Target_part_offset = diskOffset;
                diskOffset += partitionItem.PartSize;
                diskinfo.Part_infos.Add(part);
            }

            diskinfos.Add(diskinfo);
            var senddata = new DiskRestorePipeMsgSendInfo()
            {
                Backup_file_path = backupSuccessDocument.BackupFile_Path,//备份文件路径
                Disk_infos = diskinfos,//目标磁盘介质参数
            };
            // Saved for retry; the retry method edits this same object.
            _diskPartSenddata = senddata;
            //序列化完成之后才是数据的组装和填充      
            var senddatajson = SerializableHelper.SerializeJsonCaseName(senddata);
            // The JSON text is used only to compute Data_size; Data carries the object itself.
            var sendpipemsgdata = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>()
            {
                Request_cmd = (ushort) RequestCmdType.SystemRestore,
                Control_cmd = ControlCmdType.Start,
                Module_id = ModuleIdType.BackUpAndRestore,
                Has_data = true,
                Data_size = Encoding.Default.GetByteCount(senddatajson),
                Data = senddata,
            };

            ProcessViewType = BackupRestoreProcessViewType.BackupRestoring;
            // FileRestoreSavePath holds the target disk's name for this restore.
            FileRestoreSavePath = targetDiskPartData.Name;

            //处理判断磁盘还原，有未响应或是之线--需要进行重新尝试
            _checkProcessIsRestore = true;
            // The start time and elapsed time reset on each send, so a retry reports time from its
            // own start.
            _startTime = DateTime.UtcNow;
            ConsumedTime = TimeSpan.Zero;
            _logger.Info("Start Restore System Execute");
            NamePipeBaseLibrary.Instance.Start(sendpipemsgdata);//开始进行还原相关动作-----
            this.StartListenProcess(20000);
        }

        private void StartRetryRestoreSystemBackup()
        {
            // Resends the request saved by StartRestoreSystemBackup, so it only has meaning after
            // that method has run for the selected target. The view switches to restoring before
            // the checks, and falls back to failed with ERROR_PARA when the saved request or
            // target is missing.
            _logger.Info("Start Restore System：Retry");
            RestoreErrorCode = ErrorCode.None;
            ProcessViewType = BackupRestoreProcessViewType.BackupRestoring;
            if (_diskPartSenddata == null || SelectSystemRestoreTargetDiskItem == null)
            {
                RestoreErrorCode = ErrorCode.ERROR_PARA;
                ProcessViewType = BackupRestoreProcessViewType.BackupRestoreFailed;
                _logger.Info("Disk Part Retry Parameter is Null or target item is Null, Error");
                return;
            }

            // Same object as _diskPartSenddata, so the changes below stay in the saved request for
            // later retries.
            var senddata = _diskPartSenddata;
            //在此刷新一次之前，UI可以获取的磁盘元数据数据--如果发生了变更也木有获取到--那么就是致命错误
            NameClientDiskEnum.Instance.RefreshDiskInfo().GetAwaiter().OnCompleted(() =>
            {
                //判断刷新后的磁盘的数据不是动态磁盘
                var targetDiskPartData = SelectSystemRestoreTargetDiskItem;
                // Looks up the target again in the refreshed list by Device_id. A disk that became
                // dynamic or is gone yields null, and the request goes out unchanged.
                var checkdisk = NamedPipeClient.Instance.DiskInfos.FirstOrDefault(a => !a.Is_dynamic
                                                                                       && targetDiskPartData.Device_id ==
                                                                                       a.Device_id);
                if (checkdisk != null)
                {
                    // The saved entry is found by the disk's device path. If none matches, the
                    // request is resent unchanged.
                    var restoredisk = senddata.Disk_infos.FirstOrDefault(e => e.Target_disk_path == checkdisk.Device_id);
                    //更换了盘符名称等数据导致的重新进行，磁盘MD5的数据发生了变更--分区表类型不发生改变的，此时需要注意——上层已经验证了匹配分区表的MD5
                    //需要重新构件要删除的分区表数据
                    if (restoredisk != null && restoredisk.Init_disk_type == InitDiskTableState.NONE)
                    {
                        // Candidates come from the selected target item's Partitions, while
                        // checkdisk comes from the refreshed list. An offset is kept only if the
                        // refreshed disk still has a partition with the same offset, total size
                        // and origin type. For example, if a 50 GB partition at 1 MB has been
                        // deleted meanwhile, its offset drops out of the list.
                        var delitems = new List<long>();
                        foreach (var oldpartitem in targetDiskPartData.Partitions.Where(e =>
                            e.Partition_type != PartitionType.Unallocated).ToList())
                        {
                            //验证目标项目的数据和新磁盘的数据一致性——新磁盘上仍然存在的分区才需要被删除
                            var oldPartitionInfo = checkdisk.Partitions.FirstOrDefault(p =>
                                p.Disk_offset == oldpartitem.Disk_offset && p.Total_size == oldpartitem.Total_size &&
                                p.Origin_partition_type == oldpartitem.Origin_partition_type);
                            if (oldPartitionInfo != null) delitems.Add(oldPartitionInfo.Disk_offset);
                        }

                        restoredisk.Target_del_part_offsets = delitems;
                    }
                }

                // Built with the same header fields as the first start, so only the delete list
                // can differ between sends.
                var senddatajson = SerializableHelper.SerializeJsonCaseName(senddata);
                var sendpipemsgdata = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>()
                {
                    Request_cmd = (ushort) RequestCmdType.SystemRestore,
                    Control_cmd = ControlCmdType.Start,
                    Module_id = ModuleIdType.BackUpAndRestore,
                    Has_data = true,
                    Data_size = Encoding.Default.GetByteCount(senddatajson),
                    Data = senddata,
                };
                //开始进行还原相关动作-----
                //处理判断磁盘还原，有未响应或是之线--需要进行重新尝试
                _checkProcessIsRestore = true;
                // Timing restarts here; FileRestoreSavePath is not set again and keeps its value
                // from the first start.
                _startTime = DateTime.UtcNow;
                ConsumedTime = TimeSpan.Zero;
                _logger.Info("Start Restore System Execute：Retry");
                NamePipeBaseLibrary.Instance.Start(sendpipemsgdata);//开始进行还原相关动作-----
                this.StartListenProcess(20000);
            });
        }

        /// <summary>
        /// 获取主板是否是surface
        /// </summary>
        /// <returns></returns>
        public bool GetBiosSystemFamilyIsSurface()
        {
            // Reads SystemFamily from the BIOS registry key and returns true when it contains
            // "surface" in any letter case, e.g. "Surface Pro". A missing key, a missing or empty
            // value, or any exception gives false, and exceptions are only logged.
            var isSurface = false;
            try
            {
                using (var localmachinreg = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\BIOS"))
                {
                    if (localmachinreg != null)
                    {
                        var itemvaue = localmachinreg.GetValue(@"SystemFamily")?.ToString() ?? string.Empty;
                        if (!string.IsNullOrEmpty(itemvaue))
                        {
                            _logger.Info($@"SystemFamily is：{itemvaue}");
                            isSurface = itemvaue.ToLower().Contains(@"surface");
                        }
                    }
                    else
                    {
                        _logger.Info("Get Bios SystemFamily Is Surface Registry is null");
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Info(e, e.Message);
            }

            return isSurface;
        }

        /// <summary>
        /// 弹框询问是否退出当前备份窗口
        /// </summary>
        private void CloseRestoreDialog()
        {
            // Chooses what closing does from the current state: during parsing it only warns;
            // during a restore it asks whether to stop and, if confirmed, sends a stop command;
            // otherwise it raises CloseRequested.
            if (PreviewViewType == BackupRestorePreviewViewType.BackupFileParsing)
            {
                //当前正处于解析备份文件的过程中——现在不允许退出
                DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_Analyzing_CloseSuggest_DialogText"),
                    LanguageHelper.GetString("Backup_Ok_Btn"), null,
                    MessageIcon.Warn);
                return;
            }

            // This branch always returns, so CloseRequested is not raised here even when the user
            // confirms. RestoreBackupType values other than the three handled do nothing.
            if (ProcessViewType == BackupRestoreProcessViewType.BackupRestoring)
            {
                _logger.Info($@"Restoring Close Type：{RestoreBackupType}");
                //正在备份中.-----执行关闭相关动作
                switch (RestoreBackupType)
                {
                    case RestoreBackupFileType.Disk:
                        //DA 停止恢复时弹提示
                        GAHelper.SendGAReport(GACategory.BackupAndRestore, GAction.StopWarnning, "Partition");
                        //用户选择退出------发送退出的相关动作----
                        if (DialogHelper.ShowDialogNotBackGray(LanguageHelper.GetString("RestoringLeave_DialogContetText"),
                            LanguageHelper.GetString("Backup_Exit_Btn"),
                            LanguageHelper.GetString("Backup_Cacnel_Btn"), MessageIcon.Warn, false))
                        {
                            //DA 停止恢复
                            GAHelper.SendGAReport(GACategory.BackupAndRestore, GAction.StopRestore, "Partition");
                            //正常存在备份停止消息-通知计数端处理
                            this.IsRestoreTaskStop = true;
                            // The stop command carries no data. It uses DiskRestore as its request
                            // code, where the Files branch uses FilesRestore and the System branch
                            // uses SystemRestore.
                            var sendpipemsgdata = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>()
                            {
                                Request_cmd = (ushort) RequestCmdType.DiskRestore,
                                Control_cmd = ControlCmdType.Stop,
                                Module_id = ModuleIdType.BackUpAndRestore,
                                Has_data = true,
                                Data_size = 0,
                                Data = null,
                            };
                            //开启相关的动作
                            Task.Run(() =>
                            {
                                // Runs on a thread-pool task, so the dialog handler returns
                                // without waiting for the pipe call.
                                NamePipeBaseLibrary.Instance.Start(sendpipemsgdata); //2)通知BaseLib停止备份动作
                            });
                        }

                        break;
                    // Unlike the Disk and System branches, this branch does not set
                    // IsRestoreTaskStop.
                    case RestoreBackupFileType.Files:
                        //DA 停止恢复时弹提示
                        GAHelper.SendGAReport(GACategory.BackupAndRestore, GAction.StopWarnning, "File");
                        //文件备份特殊——文件存在缓冲区问题：
                        if (DialogHelper.ShowDialogNotBackGray(LanguageHelper.GetString("RestoringLeave_DialogContetText"),
                            LanguageHelper.GetString("Backup_Exit_Btn"),
                            LanguageHelper.GetString("Backup_Cacnel_Btn"), MessageIcon.Warn, false))
                        {
                            //DA 停止恢复
                            GAHelper.SendGAReport(GACategory.BackupAndRestore, GAction.StopRestore, "File");
                            // Uses FileRestorePipeMsgSendInfo as its payload type, unlike the
                            // other two stop commands.
                            var sendpipemsgdata = new BaseLibCommunicationSendInfo<FileRestorePipeMsgSendInfo>()
                            {
                                Request_cmd = (ushort) RequestCmdType.FilesRestore,
                                Control_cmd = ControlCmdType.Stop,
                                Module_id = ModuleIdType.BackUpAndRestore,
                                Has_data = true,
                                Data_size = 0,
                                Data = null,
                            };
                            //开启相关的动作
                            Task.Run(() =>
                            {
                                NamePipeBaseLibrary.Instance.Start(sendpipemsgdata); //2)通知BaseLib停止备份动作
                            });
                        }

                        break;
                    case RestoreBackupFileType.System:
                        //DA 停止恢复时弹提示
                        GAHelper.SendGAReport(GACategory.BackupAndRestore, GAction.StopWarnning, "OS");
                        //用户选择退出------发送退出的相关动作----
                        if (DialogHelper.ShowDialogNotBackGray(LanguageHelper.GetString("RestoringLeave_DialogContetText"),
                            LanguageHelper.GetString("Backup_Exit_Btn"),
                            LanguageHelper.GetString("Backup_Cacnel_Btn"), MessageIcon.Warn, false))
                        {
                            //DA 停止恢复
                            GAHelper.SendGAReport(GACategory.BackupAndRestore, GAction.StopRestore, "OS");
                            //正常存在备份停止消息-通知计数端处理
                            this.IsRestoreTaskStop = true;
                            // Same stop message as the Disk branch, but with the SystemRestore
                            // request code used by both restore senders above.
                            var sendpipemsgdata = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>()
                            {
                                Request_cmd = (ushort) RequestCmdType.SystemRestore,
                                Control_cmd = ControlCmdType.Stop,
                                Module_id = ModuleIdType.BackUpAndRestore,
                                Has_data = true,
                                Data_size = 0,
                                Data = null,
                            };
                            //开启相关的动作
                            Task.Run(() =>
                            {
                                NamePipeBaseLibrary.Instance.Start(sendpipemsgdata); //2)通知BaseLib停止备份动作
                            });
                        }

                        break;
                }

                return;
            }


            //全局的关闭动作
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
