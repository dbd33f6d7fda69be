/*
 * Turns a chosen partition operation into a queued task and, for file-system conversions, starts
 * it at once. OnCreateTask builds a TaskInfo for CurrentPartition and either sends an
 * operation-specific dialog view model through the messenger or passes the task straight to
 * OnAddTask. Each dialog view model gets OnAddTask as its AddTaskAction, so tasks queued from
 * dialogs and directly go through the same checks. OnAddTask swaps the task's target disk into
 * DiskInfos in place of its source disk, selects the target partition and appends the task to
 * TaskList. An NTFS to FAT32 or FAT32 to NTFS task is then confirmed and started, and an unlocked
 * BitLocker source first goes through UnDecodePart.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TS.MvvmLight;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using FileSystemType = WindowsPartitionManager.Models.FileSystemType;

#endregion

namespace WindowsPartitionManager.ViewModels
{
    public partial class PartitionManagerPageVM : PageVMBase
    {
        #region 创建任务

        /// <summary>
        /// 添加任务
        /// </summary>
        /// <param name="operation"></param>
        private void OnCreateTask(PartitionOperation operation)
        {
            // Every operation except Delete is reported here as a function selection, using the
            // operation type's name as the label.
            if (operation.Type != PartitionOperationType.Delete)
            {
                GAHelper.SendGAReport(GACategory.SelectFunction, GAction.FunInterface,
                    string.Format("{0}", operation.Type));
            }

            // Partition analysis never creates a TaskInfo: it builds an analysis view model for
            // the current partition and sends it directly, leaving TaskList untouched.
            if (operation.Type == PartitionOperationType.PartitionAnalys)
            {
                var dic = new Dictionary<string, string>
                {
                    { "Label1", CurrentPartition.OwerDisk.Is_system_disk ? "Local" : "External" ?? "" },
                    { "Label2", CurrentPartition.Mount_point ?? "" }
                };
                GAHelper.SendMultiGAReport(GACategory.Healthy, GAction.ClickHealthy, dic);
                var taskPartitionAnalys = new PartitionAnalysTaskVM(CurrentPartition);
                // With a cluster count of zero the analysis view is not opened; an error dialog is
                // shown instead and the method returns.
                if (taskPartitionAnalys.TotalClusters == 0)
                {
                    DialogHelper.ShowDialog(LanguageHelper.GetString("partanalys_error_tip"), LanguageHelper.GetString("Btn_Yes"));
                    return;
                }
                Messenger.Default.Send<object>(taskPartitionAnalys, MsgType.PartitionAnalys);
                return;
            }

            // Creating a partition needs a disk that already has a partition table; on a disk
            // whose table type is NULL the user gets the initialization tip and nothing is
            // created.
            if (CurrentPartition.OwerDisk.Dpt_type == PartitionTableType.NULL && operation.Type == PartitionOperationType.Create)
            {
                DialogHelper.ShowDialog(LanguageHelper.GetString("disk_init_tasktip"), LanguageHelper.GetString("Btn_Yes"));
                return;
            }
            // A conversion can only be chosen while no other task is pending, because OnAddTask
            // starts conversions immediately after queuing them.
            if (operation.Type == PartitionOperationType.NTFSToFAT32 || operation.Type == PartitionOperationType.FAT32ToNTFS)
            {
                if (TaskList != null && TaskList.Count > 0)
                {
                    DialogHelper.ShowDialog(LanguageHelper.GetString("partition_difftype_tips"), LanguageHelper.GetString("Btn_Yes"));
                    return;
                }
            }
            // The task number is TaskList.Count + 1, so the first task in an empty list is
            // numbered 1.
            var newTask = TaskInfo.CreateTask(CurrentPartition, TaskList.Count + 1, operation.Type);
            // IsNativeTask decides, in OnAddTask, the order of the offset/size and conversion
            // checks and whether native commands are built for the task.
            newTask.IsNativeTask = NativeHelper.CheckIsNativeTask(operation, CurrentPartition);
            var msg = MsgType.None;
            PartitionTaskVMBase task = null;
            GAHelper.SendMultiGAReport(GACategory.Partition, GAction._numDot_1SelectTarget,
                GABizHelper.GAPartitionInfo(CurrentPartition?.OwerDisk, CurrentPartition, newTask));
            // Cases that set both msg and task open a dialog view model. Delete,
            // DeleteAllPartition, the primary/logical conversions and FAT32ToNTFS call OnAddTask
            // directly and leave task null, so no message is sent for them.
            switch (operation.Type)
            {
                case PartitionOperationType.ChangeLetter:
                    msg = MsgType.ChangeLetter;
                    task = new ChangeLetterTaskVM(newTask, GetAllocatedLetters());
                    break;

                case PartitionOperationType.Format:
                    msg = MsgType.Format;
                    // Before the dialog opens, the formatted target is reset to a normal partition
                    // type with no BitLocker status.
                    newTask.Target.Partition_type = PartitionType.Normal;
                    newTask.Target.Bitlocker_status = BitLockerStatus.None;
                    task = new FormatPartitionTaskVM { NewTask = newTask };
                    break;

                case PartitionOperationType.Delete:
                    // OnAddDeleteTask prepares newTask first; only afterwards does OnAddTask queue
                    // it.
                    OnAddDeleteTask(newTask);
                    OnAddTask(newTask);
                    break;

                case PartitionOperationType.Create:
                    msg = MsgType.Create;
                    task = new CreatePartitionTaskVM(newTask, GetAllocatedLetters());
                    break;

                case PartitionOperationType.Split:
                    msg = MsgType.Split;
                    task = new SplitPartitionTaskVM(newTask, GetAllocatedLetters());
                    break;

                case PartitionOperationType.Merge:
                    msg = MsgType.Merge;
                    task = new MegrePartitionTaskVM(newTask);
                    break;

                case PartitionOperationType.Resize:
                    msg = MsgType.Resize;
                    task = new ResizePartitionTaskVM(newTask);
                    break;
                case PartitionOperationType.Extend:
                    msg = MsgType.Extend;
                    task = new ExtendPartitionTaskVM(newTask);
                    break;
                case PartitionOperationType.DeleteAllPartition:
                    // DeleteAllPartition follows the same pattern as Delete: OnDeleteAllTask
                    // prepares the task, then OnAddTask queues it.
                    OnDeleteAllTask(newTask);
                    OnAddTask(newTask);
                    break;

                case PartitionOperationType.PrimaryToLogical:
                case PartitionOperationType.LogicalToPrimary:
                    // PrimaryToLogical records PROP as the origin partition type and
                    // LogicalToPrimary records LOGI.
                    newTask.Target.Origin_partition_type =
                        newTask.Type == PartitionOperationType.PrimaryToLogical
                            ? OriginPartitionType.PROP
                            : OriginPartitionType.LOGI;
                    if (newTask.Type == PartitionOperationType.PrimaryToLogical)
                    {
                        // For a conversion to logical, the code frees one Constants.MB in front of
                        // the target, either by moving the target's start or by shrinking the
                        // partition before it. LogicalToPrimary skips this block.
                        var index = newTask.TargetDisk.Partitions.IndexOf(newTask.Target);
                        if (index == 0)
                        {
                            // The start moves forward and the size shrinks by the same amount, so
                            // the target's end stays fixed. For example, offset 1 MB with size 100
                            // MB becomes offset 2 MB with size 99 MB, still ending at 101 MB.
                            newTask.Target.Disk_offset += Constants.MB;
                            newTask.Target.Total_size -= Constants.MB;
                            NativeHelper.BuildResizeMoveCommand(newTask, newTask.TargetDisk, newTask.Target);
                        }
                        if (index > 0)
                        {
                            var preParitioon = newTask.TargetDisk.Partitions[index - 1];
                            // When the previous entry is unallocated space, no adjustment is made.
                            if (preParitioon.Partition_type != PartitionType.Unallocated)
                            {
                                // Space is made only when the previous partition ends within 32768
                                // bytes of the target's start, or overlaps it. For example, offset
                                // 1,048,576 plus size 10,000,000 plus 32,768 gives 11,081,344,
                                // which is at least a target offset of 11,060,000, so an
                                // adjustment follows.
                                if (preParitioon.Disk_offset + preParitioon.Total_size + 32768 >=
                                    newTask.Target.Disk_offset)
                                {
                                    // Shrinking the previous partition is preferred when it is
                                    // NTFS or FAT32 and has more than one Constants.MB free.
                                    // Otherwise the target itself is moved forward as in the
                                    // first-partition case.
                                    if ((preParitioon.System_type == FileSystemType.NTFS ||
                                         preParitioon.System_type == FileSystemType.FAT32) &&
                                        preParitioon.Free_size > Constants.MB)
                                    {
                                        preParitioon.Total_size -= Constants.MB;

                                        NativeHelper.BuildResizeMoveCommand(newTask, newTask.TargetDisk,
                                            preParitioon);
                                    }
                                    else
                                    {
                                        newTask.Target.Disk_offset += Constants.MB;
                                        newTask.Target.Total_size -= Constants.MB;
                                        NativeHelper.BuildResizeMoveCommand(newTask, newTask.TargetDisk, newTask.Target);
                                    }
                                }
                            }
                        }
                    }
                    // Both primary/logical conversions are queued right away, without a dialog.
                    OnAddTask(newTask);

                    break;

                case PartitionOperationType.InitDiskType:
                    msg = MsgType.InitDiskType;
                    task = new InitDiskTypeVM(newTask);
                    break;

                case PartitionOperationType.NTFSToFAT32:
                    GAHelper.SendGAReport(GACategory.FAT32, GAction.IntoSwitch, "NTF");
                    msg = MsgType.NTFSToFAT32;
                    task = new NTFSToFATVM(newTask);
                    break;

                case PartitionOperationType.FAT32ToNTFS:
                    GAHelper.SendGAReport(GACategory.NTFS, GAction.IntoSwitch, "FTN");
                    OnAddTask(newTask);
                    break;
            }

            // Only operations that open a dialog reach this point with task set. The dialog view
            // model is sent under the matching msg token, carrying OnAddTask as the action that
            // queues its result.
            if (task != null)
            {
                task.AddTaskAction = OnAddTask;
                Messenger.Default.Send<object>(task, msg);
            }
        }

        /// <summary>
        /// Collects mount points from every disk with a non-null partition list, skipping empty
        /// ones and removing duplicates. The result is null when DiskInfos is null. It is passed to
        /// dialogs that assign a drive letter.
        /// </summary>
        private List<string> GetAllocatedLetters()
        {
            return DiskInfos?.Where(p => p.Partitions != null).SelectMany(p => p.Partitions)
                                                              .Where(p => !string.IsNullOrEmpty(p.Mount_point))
                                                              .Select(p => p.Mount_point)
                                                              .Distinct().ToList();
        }

        /// <summary>
        /// 添加任务
        /// </summary>
        private void OnAddTask(TaskInfo task)
        {
            GAHelper.SendMultiGAReport(GACategory.PartitionM, GAction._numDot_2AddTask,
                GABizHelper.GAPartitionInfo(task.SourceDisk, task.Target, task));
            // An Extend task is forced onto the native path when any new target partition holds
            // virtual memory, is in use by the current process, or is a system partition. A null
            // NewTargets counts as false here.
            if (task.Type == PartitionOperationType.Extend && (task.NewTargets?.Any(s => s.Partition.Is_set_Vmemory || s.Partition.IsExistCurrentProcess() || s.Partition.Is_system_partition) ?? false))
            {
                task.IsNativeTask = true;
                var osVersion = Environment.OSVersion.Version;
                // The unsupported dialog appears only when both parts hold. For example, Major 6
                // with Build 9600 stops here, while any version with Major 10 passes.
                if(osVersion.Build <22000 && osVersion.Major != 10)
                {
                    DialogHelper.ShowDialog(LanguageHelper.GetString("partition_nosupport"), LanguageHelper.GetString("Btn_Yes"));
                    return;
                }
                // More than 2 GB of physical memory is required; otherwise the task is dropped
                // with a memory tip.
                if (!CheckTotalMemory())
                {
                    DialogHelper.ShowDialog(LanguageHelper.GetString("memory_limit_tips"), LanguageHelper.GetString("Btn_Yes"));
                    return;
                }
            }

            // If the affected mount point holds a Windows kernel, the user must confirm.
            // Cancelling returns before anything is queued or changed.
            if (CheckSystemPartition(task))
            {
                if (!DialogHelper.ShowDialog(LanguageHelper.GetString("partition_systempart_tips"), LanguageHelper.GetString("Btn_Sure"), LanguageHelper.GetString("Btn_Cancel")))
                {
                    return;
                }
            }
            // Native tasks run the conversion check before the offset/size check, and other tasks
            // run it after. In both orders, a failed conversion check drops the task.
            if (task.IsNativeTask)
            {
                if (!CheckPartitionConvert(task))
                {
                    return;
                }

                CheckPartitionOffsetSize(task);
            }
            else
            {
                CheckPartitionOffsetSize(task);

                if (!CheckPartitionConvert(task))
                {
                    return;
                }
            }
            // A task whose IsCanConvert flag is false is rejected with an error dialog and is not
            // queued.
            if (!task.IsCanConvert)
            {
                DialogHelper.ShowDialog(LanguageHelper.GetString("convert_error_tips"), LanguageHelper.GetString("Btn_Sure"));
                return;
            }
            // Native tasks get their commands built according to type. Types not listed here need
            // no command conversion at this point.
            if (task.IsNativeTask)
            {
                switch (task.Type)
                {
                    case PartitionOperationType.Resize:
                        NativeHelper.ConvertResizeTaskCommand(task);
                        break;
                    case PartitionOperationType.Extend:
                        NativeHelper.ConvertExtendTaskCommand(task);
                        break;
                    case PartitionOperationType.Split:
                        NativeHelper.ConvertSpiltTaskCommand(task);
                        break;
                    case PartitionOperationType.Format:
                        NativeHelper.ConvertFormatTaskCommand(task);
                        break;
                    case PartitionOperationType.PrimaryToLogical:
                    case PartitionOperationType.LogicalToPrimary:
                        NativeHelper.BuildConvertCommand(task, task.Target);
                        break;
                }
            }
            // The target disk takes the source disk's position, so the list shows the planned
            // layout in the same order. SourceDisk must be in DiskInfos: IndexOf would return -1,
            // and Insert would then throw ArgumentOutOfRangeException.
            int index = DiskInfos.IndexOf(task.SourceDisk);
            DiskInfos.Insert(index, task.TargetDisk);
            DiskInfos.Remove(task.SourceDisk);

            OnPartitionSelected(task.Target);
            task.Target.IsSelected = true;

            // _taskResumeList is cleared each time a task is queued.
            _taskResumeList.Clear();
            TaskList.Add(task);

            if (task.Type == PartitionOperationType.Resize)
            {
                GAHelper.SendGAReport(GACategory.AddTask, GAction.AddResize,
                    "Null");
            }
            GAHelper.SendGAReport(GACategory.SelectFunction, GAction.Click,
                string.Format("{0}_Null", task.Type));
            GAHelper.SendGAReport(GACategory.SelectFunction, GAction.TaskListInterface, "Null");


            // The background task does work only for NTFSToFAT32. Its prompt and start are
            // marshalled synchronously onto the UI thread.
            Task.Factory.StartNew(() =>
            {
                if (task.Type == PartitionOperationType.NTFSToFAT32)
                {
                    GAHelper.SendGAReport(GACategory.FAT32, GAction.ClickSwitch, "Null");
                    DispatcherHelper.SyncRunOnUI(() =>
                    {
                        #region 执行转换前提示：
                        // 针对仍存在.system文件的分区进行提示
                        var system_version = CmdHelper.GetExternalDiskSystemVersion(task.Source.Mount_point);
                        // A non-null result from GetExternalDiskSystemVersion selects the
                        // system-limit prompt instead of the ordinary one. Cancelling either
                        // prompt undoes the task, clears both lists and asks for a disk refresh.
                        if (system_version != null)
                        {
                            if (!DialogHelper.ShowDialog(LanguageHelper.GetString("part_ntfstofat_systemlimit"),
                                        LanguageHelper.GetString("Btn_Sure"), LanguageHelper.GetString("Btn_Cancel")))
                            {
                                OnUndoTask();
                                TaskList.Clear();
                                _taskResumeList.Clear();
                                Messenger.Default.Send(MsgType.RefreshDisk, MsgType.RefreshDisk);
                                return;

                            }
                        }
                        else
                        {
                            if (!DialogHelper.ShowDialog(LanguageHelper.GetString("part_ntfstofat_excutingtip"),
                                        LanguageHelper.GetString("Btn_Sure"), LanguageHelper.GetString("Btn_Cancel")))
                            {
                                OnUndoTask();
                                TaskList.Clear();
                                _taskResumeList.Clear();
                                Messenger.Default.Send(MsgType.RefreshDisk, MsgType.RefreshDisk);
                                return;

                            }
                        }
                        #endregion 

                        // The start time is recorded, the target is shown as FAT32, progress is
                        // reset to 0, and OnStartTask starts execution.
                        _ntfsFat32Time = DateTime.Now;
                        GAHelper.SendGAReport(GACategory.FAT32, GAction.StartSwitch, "Null");
                        task.Target.System_type = FileSystemType.FAT32;
                        NtfsToFatProgress = 0;
                        new Action(OnStartTask)();
                    });
                }
            });
            if (task.Type == PartitionOperationType.FAT32ToNTFS)
            {
                GAHelper.SendGAReport(GACategory.NTFS, GAction.ClickSwitch, "Null");
                #region 判断是否先解锁bitlocker 然后执行fat转换

                // An unlocked BitLocker source has BitLocker removed first. UnDecodePart then runs
                // the scan, prompt and start itself, so this path returns here.
                if (task.Source.Bitlocker_status == BitLockerStatus.Unlock)
                {
                    UnDecodePart(new List<PartitionInfo> { task.Source }, task);
                    return;
                }

                #endregion 判断是否先解锁bitlocker 然后执行fat转换

                // The named-pipe scan must succeed with ErrorCode.None before the user is asked to
                // confirm. On any other result nothing further happens and the task stays queued.
                var pipetask = NamedPipeClient.Instance.ScanPartFile(new ScanPartFileMsg
                {
                    letter = task.Source.Mount_point,
                    Partition_id = task.Source.Device_id,
                    Source_type = task.Source.System_type,
                    Target_total_size = task.Source.Total_size,
                    Target_type = FileSystemType.NTFS
                });

                var resultTask = pipetask.ContinueWith(t =>
                {
                    if (t?.Result != null && t.Result.Error_code == ErrorCode.None)
                        DispatcherHelper.SyncRunOnUI(() =>
                        {
                            #region 执行fat2ntfs转换前提示：
                            if (!DialogHelper.ShowDialog(LanguageHelper.GetString("part_fattontfs_excutingtip"),
                                    LanguageHelper.GetString("Btn_Sure"), LanguageHelper.GetString("Btn_Cancel")))
                            {
                                // Cancelling here undoes the task and clears both lists, but,
                                // unlike the NTFS to FAT32 path, sends no refresh message.
                                OnUndoTask();
                                TaskList.Clear();
                                _taskResumeList.Clear();
                                return;
                            }
                            #endregion

                            GAHelper.SendGAReport(GACategory.NTFS, GAction.StartSwitch, "Null");
                            _ntfsFat32Time = DateTime.Now;
                            task.Target.System_type = FileSystemType.NTFS;
                            new Action(OnStartTask)();
                        });
                });
            }
        }

        /// <summary>
        /// 解锁bitlocker
        /// </summary>
        /// <param name="undecodeParts"></param>
        /// <param name="task"></param>
        private void UnDecodePart(List<PartitionInfo> undecodeParts, TaskInfo task)
        {
            // isCancel is shared by the DecryptLock handler and the worker loop below. The handler
            // sets it, and the loop checks it between polls.
            bool isCancel = false;
            // Unregistering first keeps repeated calls from stacking several DecryptLock handlers
            // on this view model.
            Messenger.Default.Unregister<MsgType>(this, MsgType.DecryptLock);
            Messenger.Default.Register<MsgType>(this, MsgType.DecryptLock, msg =>
            {
                isCancel = true;
                DispatcherHelper.SyncRunOnUI(() =>
                {
                    Messenger.Default.Send(MsgType.CancelTopTipsType, MsgType.CancelTopTipsType);
                });
            }, true);

            Messenger.Default.Send<object>(this, MsgType.DecryptLock);

            Task.Factory.StartNew(() =>
            {
                foreach (var item in undecodeParts)
                {
                    // Keys are cleared only for partitions with a real letter; an empty mount
                    // point and "*:" are skipped.
                    if (!string.IsNullOrEmpty(item.Mount_point) && item.Mount_point != @"*:")
                    {
                        BcdCreateHelper.ClearAllKey(item.Mount_point);
                    }
                    // Progress messages carry the mount point and a number separated by a space,
                    // for example "D: 0" at the start.
                    Messenger.Default.Send(string.Format("{0} {1}", item.Mount_point, 0), MsgType.DecryptProgress);
                    // If BitLocker removal fails, an error is shown, the top tips are cancelled
                    // and the whole method stops. Any remaining partitions are not processed.
                    if (!BcdCreateHelper.RemoveBitLocker(item.Device_id))
                    {
                        DialogHelper.ShowDialog(LanguageHelper.GetString("unbitlocker_error_tips"), LanguageHelper.GetString("Btn_Sure"));
                        Messenger.Default.Send(MsgType.CancelTopTipsType, MsgType.CancelTopTipsType);
                        return;
                    }
                    double conversionProgress = 0;
                    double lastConversionProgress = 0;
                    // Polls every 2 seconds, passing the last progress in and receiving the new
                    // value, until RemoveLockStatus returns true. A cancel exits silently, with no
                    // dialog and no scan.
                    while (!BcdCreateHelper.RemoveLockStatus(item.Device_id, lastConversionProgress,
                        out conversionProgress))
                    {
                        if (isCancel)
                        {
                            return;
                        }
                        lastConversionProgress = conversionProgress;
                        Messenger.Default.Send(string.Format("{0} {1}", item.Mount_point, conversionProgress),
                            MsgType.DecryptProgress);
                        Thread.Sleep(2000);
                    }
                    // A final progress of -1 is treated as a failure: the retry dialog is shown
                    // and processing stops.
                    if (conversionProgress == -1)
                    {
                        DialogHelper.ShowDialog(LanguageHelper.GetString("pe_msg_disconnected_retry"), LanguageHelper.GetString("Btn_Sure"));
                        Messenger.Default.Send(MsgType.CancelTopTipsType, MsgType.CancelTopTipsType);
                        return;
                    }
                }

                // Waits 2 seconds after decryption before the same scan, prompt and start sequence
                // that OnAddTask uses for FAT32 to NTFS.
                Thread.Sleep(2000);

                var checktask = NamedPipeClient.Instance.ScanPartFile(new ScanPartFileMsg
                {
                    letter = task.Source.Mount_point,
                    Partition_id = task.Source.Device_id,
                    Source_type = task.Source.System_type,
                    Target_total_size = task.Source.Total_size,
                    Target_type = FileSystemType.NTFS
                });

                var resultTask = checktask.ContinueWith(t =>
                {
                    if (t?.Result != null && t.Result.Error_code == ErrorCode.None)
                        DispatcherHelper.SyncRunOnUI(() =>
                        {
                            if (!DialogHelper.ShowDialog(LanguageHelper.GetString("part_fattontfs_excutingtip"),
                                    LanguageHelper.GetString("Btn_Sure"), LanguageHelper.GetString("Btn_Cancel")))
                            {
                                OnUndoTask();
                                TaskList.Clear();
                                _taskResumeList.Clear();
                                return;
                            }
                            _ntfsFat32Time = DateTime.Now;
                            GAHelper.SendGAReport(GACategory.NTFS, GAction.StartSwitch, "Null");
                            task.Target.System_type = FileSystemType.NTFS;
                            new Action(OnStartTask)();
                        });
                });
            });
        }

        /// <summary>
        /// 检查是否包含系统盘
        /// </summary>
        private bool CheckSystemPartition(TaskInfo task)
        {
            // Returns true only when a mount point collected below contains
            // Windows\System32\ntoskrnl.exe.
            var list = new List<string>();
            // A source already flagged as a system partition returns false, so no confirmation is
            // asked for it.
            if (task.Source.Is_system_partition)
            {
                return false;
            }
            switch (task.Type)
            {
                case PartitionOperationType.Resize:
                case PartitionOperationType.Split:
                case PartitionOperationType.Delete:
                case PartitionOperationType.Format:
                case PartitionOperationType.PrimaryToLogical:
                case PartitionOperationType.LogicalToPrimary:
                    if (!string.IsNullOrEmpty(task.Source.Mount_point) && !task.Source.Is_system_partition)
                    {
                        list.Add(task.Source.Mount_point);
                    }
                    break;

                case PartitionOperationType.Extend:
                    // For Extend, each new target partition is checked; NewTargets must be
                    // non-null here.
                    foreach (var item in task.NewTargets)
                    {
                        if (!string.IsNullOrEmpty(item.Partition.Mount_point) && !item.Partition.Is_system_partition)
                        {
                            list.Add(item.Partition.Mount_point);
                        }
                    }
                    break;

                case PartitionOperationType.Merge:
                    // Merge checks only the source partition.
                    if (!string.IsNullOrEmpty(task.Source.Mount_point) && !task.Source.Is_system_partition)
                    {
                        list.Add(task.Source.Mount_point);
                    }
                    break;
            }
            if( list == null)
            {
                return false;
            }

            // Each collected mount point is joined with a backslash and the kernel path. For
            // example, "D:" is checked as "D:\Windows\System32\ntoskrnl.exe". Types not listed
            // above leave the list empty, so the result is false.
            return list.Any(s => System.IO.File.Exists(Path.Combine(s + "\\", "Windows", "System32", "ntoskrnl.exe")));
         
        }
        #endregion 创建任务/确认任务

        private bool CheckTotalMemory()
        {
            // Total physical memory is converted to GB and must be strictly greater than 2, so
            // exactly 2 GB fails.
            return SizeStringHelper.ByteToValue(Win32Helper.GetMemoryStatus().ullTotalPhys, SizeUnit.GB) > 2;
        }
    }
}
