/*
 * Turns a partition operation picked in the UI into a queued task after a series of gate checks.
 * OnPartitionOperation checks disk state, the task count, native-task rules, BitLocker locks,
 * running processes, virtual memory and confirmation dialogs, and returns early when any of them
 * refuses. Operations that pass go through OnQueryOrCreateTask. For Resize and Extend,
 * OnQueryCompressSize first asks the background service over a named pipe how far each partition
 * on the disk can shrink, then creates the task on the UI thread. All three methods read and write
 * the shared CurrentPartition and CurrentDisk, so the partition selected when a check ran is the
 * one the task is built for.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using TS.MvvmLight;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.ViewModels
{
    public partial class PartitionManagerPageVM : PageVMBase
    {
        /// <summary>
        /// 创建分区任务
        /// </summary>
        /// <param name="obj"></param>
        private void OnPartitionOperation(object obj)
        {
            // Any other command parameter is ignored, so a wrong binding does nothing.
            if (obj is PartitionOperation operation)
            {
                // Asking for auto-mount repair does not stop the flow; the checks below still run
                // for a system partition.
                if (CurrentPartition != null && CurrentPartition.Is_system_partition)
                {
                    Messenger.Default.Send(MsgType.RepairAutoMount, MsgType.RepairAutoMount);
                }
                // A partition whose disk is not migrated only triggers a request to bring that
                // disk online, and the operation is not created; IsSelected is left unchanged on
                // this path.
                if (CurrentPartition != null && !CurrentPartition.OwerDisk.Is_migrate)
                {
                    Messenger.Default.Send(CurrentPartition.OwerDisk.Device_id, MsgType.DiskOnline);
                    return;
                }
                // Data parsing is handed off by message and never becomes a queued task.
                if (operation.Type == PartitionOperationType.DataParse)
                {
                    operation.IsSelected = false;
                    Messenger.Default.Send(MsgType.DataParse, MsgType.DataParse);
                    return;
                }
                // The same online check as above, used when a disk rather than a partition is
                // selected.
                if (CurrentDisk != null && !CurrentDisk.Is_migrate)
                {
                    Messenger.Default.Send(CurrentDisk.Device_id, MsgType.DiskOnline);
                    operation.IsSelected = false;
                    return;
                }
                if (operation.Type == PartitionOperationType.MigrateOS)
                {
                    Messenger.Default.Send(MsgType.MigrateOS, MsgType.MigrateOS);
                    GAHelper.SendGAReport(GACategory.FunInterface, GAction.ClickFun, $"{operation.Type}_Null");
                    operation.IsSelected = false;
                    return;
                }
                // Nine queued tasks is the ceiling: with TaskListCount at 9 or more the user gets
                // the limit dialog and nothing is added.
                if (TaskListCount >= 9)
                {
                    DialogHelper.ShowDialog(LanguageHelper.GetString("partition_task_limit"), LanguageHelper.GetString("Btn_Ok"));
                    GAHelper.SendGAReport(GACategory.FunInterface, GAction.ClickFun, $"{operation.Type}_limit");
                    operation.IsSelected = false;
                    return;
                }
                // With no partition selected only disk-level operations are handled here, and this
                // branch always ends at the return below without reaching the later checks.
                if (CurrentPartition == null)
                {
                    if (operation.Type == PartitionOperationType.Extend)
                    {
                        // IsSupportAdjust picks the partition to adjust on the disk; when it finds
                        // none, Extend is abandoned.
                        if (!DiskInfo.IsSupportAdjust(CurrentDisk, out PartitionInfo partition))
                        {
                            GAHelper.SendGAReport(GACategory.FunInterface, GAction.ClickFun, $"{operation.Type}_NoResizable");
                            operation.IsSelected = false;
                            return;
                        }

                        // The chosen partition becomes the selection, but the branch still ends at
                        // the return below, so no task is queued on this call.
                        CurrentPartition = partition;
                    }

                    if (operation.Type == PartitionOperationType.DeleteAllPartition)
                    {
                        // The warning text is stronger when any partition is an ESP or carries the
                        // boot flag; the task is created only when the user confirms.
                        if (DialogHelper.ShowDialog(CurrentDisk.Partitions.Any(s => s.Partition_type == PartitionType.ESP || s.Boot_indicator)
                            ? LanguageHelper.GetString("partition_operation_esplimit")
                            : LanguageHelper.GetString("partition_operation_deleteall"),
                            LanguageHelper.GetString("Btn_Yes"),
                            LanguageHelper.GetString("Btn_Cancel")))
                        {
                            // The disk's first partition serves as the anchor for a disk-wide
                            // task; a disk with no partitions produces no task.
                            CurrentPartition = CurrentDisk.Partitions.FirstOrDefault();
                            if (CurrentPartition != null)
                            {
                                OnCreateTask(operation);
                            }
                        }
                    }

                    // Changing the disk type also anchors on the first partition and is skipped
                    // for an empty disk.
                    if (operation.Type == PartitionOperationType.InitDiskType)
                    {
                        CurrentPartition = CurrentDisk.Partitions.FirstOrDefault();
                        if (CurrentPartition != null)
                        {
                            OnCreateTask(operation);
                        }
                    }

                    // Analysis uses the same first-partition anchor.
                    if (operation.Type == PartitionOperationType.PartitionAnalys)
                    {
                        CurrentPartition = CurrentDisk.Partitions.FirstOrDefault();
                        if (CurrentPartition != null)
                        {
                            OnCreateTask(operation);
                        }
                    }

                    operation.IsSelected = false;
                    return;
                }

                // Analysis skips the native-task rules entirely.
                if (CurrentPartition != null && operation.Type != PartitionOperationType.PartitionAnalys)
                {
                    bool isNativeType = NativeHelper.CheckIsNativeTask(operation, CurrentPartition);

                    // 非native类型任务，已有native类型任务时，提示不能同时创建
                    if (!isNativeType)
                    {
                        // A null TaskList makes this test false, so the operation proceeds.
                        if (TaskList?.Any(s => s.IsNativeTask) == true)
                        {
                            DialogHelper.ShowDialog(LanguageHelper.GetString("partition_difftype_tips"), LanguageHelper.GetString("Btn_Yes"));
                            operation.IsSelected = false;
                            return;
                        }
                    }

                    if (isNativeType)
                    {
                        // Up to three native tasks may exist: with two queued the count is 2 and a
                        // third is allowed, but with three queued a fourth is refused.
                        if (TaskList?.Count(s => s.IsNativeTask) > 2)
                        {
                            DialogHelper.ShowDialog(LanguageHelper.GetString("partition_overcount_tips"), LanguageHelper.GetString("Btn_Yes"));
                            operation.IsSelected = false;
                            return;
                        }
                    }

                    // native类型,windows7系统下不支持
                    Version version = Environment.OSVersion.Version;
                    // Native tasks are refused only when the major version is not 10 and the build
                    // is below 22000; for example 6.1 build 7601 is refused, while any major-10
                    // system passes whatever its build.
                    if (isNativeType && version.Build < 22000 && version.Major != 10)
                    {
                        DialogHelper.ShowDialog(LanguageHelper.GetString("partition_nosupport"), LanguageHelper.GetString("Btn_Yes"));
                        operation.IsSelected = false;
                        return;
                    }

                    // native类型，检查物理内存
                    if (isNativeType && !CheckTotalMemory())
                    {
                        DialogHelper.ShowDialog(LanguageHelper.GetString("memory_limit_tips"), LanguageHelper.GetString("Btn_Yes"));
                        operation.IsSelected = false;
                        return;
                    }
                }

                // Delete, Format and ChangeLetter work on a locked BitLocker volume as it is;
                // every other operation must first unlock it.
                if (operation.Type != PartitionOperationType.Delete && operation.Type != PartitionOperationType.Format && operation.Type != PartitionOperationType.ChangeLetter && CurrentPartition.Bitlocker_status == BitLockerStatus.Lock)
                {
                    // Without a usable mount point ("*:" or empty) the volume cannot be unlocked
                    // from here, so the operation is refused.
                    if (CurrentPartition.Mount_point == "*:" || CurrentPartition.Mount_point == string.Empty)
                    {
                        DialogHelper.ShowDialog(LanguageHelper.GetString("unbitlocker_limittips"), LanguageHelper.GetString("Btn_Ok"));
                        operation.IsSelected = false;
                        return;
                    }

                    // Unregistering first keeps at most one pending callback, so an earlier
                    // abandoned unlock cannot also queue its operation.
                    Messenger.Default.Unregister<MsgType>(this, MsgType.OpenBitLock);
                    // When a MsgType message arrives with the OpenBitLock token, the stored
                    // operation resumes through OnQueryOrCreateTask and skips the process,
                    // virtual-memory and confirmation checks below.
                    Messenger.Default.Register<MsgType>(this, MsgType.OpenBitLock, msg =>
                    {
                        OnQueryOrCreateTask(operation);
                        operation.IsSelected = false;
                    }, true);

                    // The partition is sent as object under the same token to open the unlock
                    // flow; the current call returns and waits for the callback.
                    Messenger.Default.Send<object>(CurrentPartition, MsgType.OpenBitLock);
                    operation.IsSelected = false;
                    return;
                }

                // For Resize and Extend the process and page-file checks apply only to non-NTFS
                // partitions; an NTFS partition passes them.
                if (operation.Type == PartitionOperationType.Resize || operation.Type == PartitionOperationType.Extend)
                {
                    if (CurrentPartition.System_type != FileSystemType.NTFS && CurrentPartition.IsExistCurrentProcess())
                    {
                        DialogHelper.ShowDialog(LanguageHelper.GetString("partition_process_tip"), LanguageHelper.GetString("Btn_Ok"));
                        GAHelper.SendGAReport(GACategory.FunInterface, GAction.ClickFun, $"{operation.Type}_ProgInstallPar");
                        operation.IsSelected = false;
                        return;
                    }

                    if (CurrentPartition.System_type != FileSystemType.NTFS && CurrentPartition.Is_set_Vmemory)
                    {
                        DialogHelper.ShowDialog(LanguageHelper.GetString("partition_vmemory_tip"), LanguageHelper.GetString("Btn_Ok"));
                        GAHelper.SendGAReport(GACategory.FunInterface, GAction.ClickFun, $"{operation.Type}_VirtualMemory");
                        operation.IsSelected = false;
                        return;
                    }
                }
                else
                {
                    GAHelper.SendGAReport(GACategory.FunInterface, GAction.ClickFun, $"{operation.Type}_Null");

                    // For all other operations a running program on the partition blocks the task
                    // whatever the file system, except for analysis.
                    if (CurrentPartition.IsExistCurrentProcess() && operation.Type != PartitionOperationType.PartitionAnalys)
                    {
                        DialogHelper.ShowDialog(LanguageHelper.GetString("partition_process_tip"), LanguageHelper.GetString("Btn_Ok"));
                        GAHelper.SendGAReport(GACategory.FunInterface, GAction.ClickFun, $"{operation.Type}_ProgInstallPar");
                        operation.IsSelected = false;
                        return;
                    }

                    // A partition holding a page file likewise blocks every operation except
                    // analysis.
                    if (CurrentPartition.Is_set_Vmemory && operation.Type != PartitionOperationType.PartitionAnalys)
                    {
                        DialogHelper.ShowDialog(LanguageHelper.GetString("partition_vmemory_tip"), LanguageHelper.GetString("Btn_Ok"));
                        GAHelper.SendGAReport(GACategory.FunInterface, GAction.ClickFun, $"{operation.Type}_VirtualMemory");
                        operation.IsSelected = false;
                        return;
                    }

                    if (operation.Type == PartitionOperationType.Delete)
                    {
                        GAHelper.SendGAReport(GACategory.FunInterface, GAction.FunInterface, $"{operation.Type}");
                    }

                    // Deleting an OEM partition on the system disk needs confirmation in a delay
                    // dialog; cancelling reports the event and stops.
                    if (operation.Type == PartitionOperationType.Delete
                        && CurrentPartition.Partition_type == PartitionType.OEM
                        && CurrentPartition.OwerDisk.Is_system_disk
                        && !DialogHelper.ShowDelayDialog(LanguageHelper.GetString("part_delete_oemtip"), LanguageHelper.GetString("Btn_Yes"), LanguageHelper.GetString("Btn_Cancel"), MessageIcon.Warn, 3))
                    {
                        GAHelper.SendGAReport(GACategory.DeleteSpecialPartition, GAction.DeleteSpecialPartition, "system");
                        operation.IsSelected = false;
                        return;
                    }

                    if (operation.Type == PartitionOperationType.Delete)
                    {
                        // 删除普通磁盘的ESP和MSR，需要操作提示
                        if (CurrentPartition.Partition_type == PartitionType.ESP || CurrentPartition.Partition_type == PartitionType.MSR || CurrentPartition.Partition_type == PartitionType.OEM)
                        {
                            // On a non-system disk, deleting an ESP, MSR or OEM partition needs
                            // confirmation. On the system disk, ESP and MSR get no dialog here or
                            // below, and OEM was already handled above.
                            if (!CurrentPartition.OwerDisk.Is_system_disk
                                && !DialogHelper.ShowDelayDialog(LanguageHelper.GetString("part_delete_esptip"), LanguageHelper.GetString("Btn_Yes"), LanguageHelper.GetString("Btn_Cancel"), MessageIcon.Warn, 3))
                            {
                                GAHelper.SendGAReport(GACategory.DeleteSpecialPartition, GAction.DeleteSpecialPartition, $"normal_{CurrentPartition.Partition_type}");
                                operation.IsSelected = false;
                                return;
                            }
                        }
                    }

                    // Ordinary partitions get the standard delete confirmation; the special types
                    // were dealt with above, so none of them gets a second dialog.
                    if (operation.Type == PartitionOperationType.Delete
                        && CurrentPartition.Partition_type != PartitionType.ESP
                        && CurrentPartition.Partition_type != PartitionType.MSR
                        && CurrentPartition.Partition_type != PartitionType.OEM)
                    {
                        if (!DialogHelper.ShowDialog(LanguageHelper.GetString("partition_operation_delete"), LanguageHelper.GetString("Btn_Yes"), LanguageHelper.GetString("Btn_Cancel")))
                        {
                            operation.IsSelected = false;
                            return;
                        }
                    }

                    if (operation.Type == PartitionOperationType.PrimaryToLogical)
                    {
                        // The confirmation text includes the partition's mount point.
                        if (!DialogHelper.ShowDialog(string.Format(LanguageHelper.GetString("partition_tological_task"), CurrentPartition.Mount_point), LanguageHelper.GetString("Btn_Yes"), LanguageHelper.GetString("Btn_Cancel")))
                        {
                            operation.IsSelected = false;
                            return;
                        }
                    }

                    if (operation.Type == PartitionOperationType.LogicalToPrimary)
                    {
                        if (!DialogHelper.ShowDialog(string.Format(LanguageHelper.GetString("partition_toprimary_task"), CurrentPartition.Mount_point), LanguageHelper.GetString("Btn_Yes"), LanguageHelper.GetString("Btn_Cancel")))
                        {
                            operation.IsSelected = false;
                            return;
                        }
                    }
                }

                // Reached only after every gate passed; resetting IsSelected afterwards clears the
                // operation's selected state.
                OnQueryOrCreateTask(operation);
                operation.IsSelected = false;
            }
        }

        /// <summary>
        /// 创建任务，调整和扩展先查询压缩大小
        /// </summary>
        /// <param name="operation"></param>
        private void OnQueryOrCreateTask(PartitionOperation operation)
        {
            // Resize and Extend first ask the service how far each partition of the disk can
            // shrink; OnQueryCompressSize then creates the task.
            if (operation.Type == PartitionOperationType.Resize || operation.Type == PartitionOperationType.Extend)
            {
                // Sizes are queried for every partition on the owning disk, not just the selected
                // one, and each result is written back to its partition.
                OnQueryCompressSize(CurrentPartition.OwerDisk.Partitions.Select(p => p.Device_id).ToList(), operation);
            }
            else
            {
                // All other operation types go straight to task creation.
                OnCreateTask(operation);
            }
        }

        /// <summary>
        /// 查询压缩分区大小
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="operation"></param>
        private void OnQueryCompressSize(List<string> ids, PartitionOperation operation)
        {
            // The loading tip stays up until the UI continuation sends CancelTipsType, whatever
            // the query's outcome.
            Messenger.Default.Send(TipsType.LoadingTips);
            // Set on the pool thread and read in the continuation; the continuation runs only
            // after the task finishes, so it sees the final value.
            ErrorCode errorCode = ErrorCode.None;
            // LongRunning keeps the possibly slow pipe call off the shared pool threads and off
            // the UI thread.
            var task = Task.Factory.StartNew(() =>
            {
                Stopwatch watch = new Stopwatch();
                watch.Start();
                // A synchronous request/response: it blocks this background thread until the
                // service answers and fills result, which may be null.
                NamedPipeClient.Instance.SendMsg<CompressSizeMsg, List<CompressSizeInfo>>(new PipeMsg<CompressSizeMsg>()
                {
                    Cmd = PipeMsgCmd.CompressSize,
                    Data = new CompressSizeMsg
                    {
                        Volume_id = ids,
                        Disk_info = CurrentPartition.OwerDisk
                    }
                }, out var result);
                watch.Stop();

                if (result != null)
                {
                    switch (result.Error_code)
                    {
                        case ErrorCode.None:
                            // Elapsed time is reported in whole seconds rounded up, for example
                            // 1500 ms gives 1.5 and then 2.
                            GAHelper.SendGAReport(GACategory.FunInterface, GAction.QuerySpace, $"{operation.Type}_Null_{Math.Ceiling(watch.ElapsedMilliseconds / 1000d)}");
                            break;
                        case ErrorCode.Failed_QueryCompress:
                            GAHelper.SendGAReport(GACategory.FunInterface, GAction.QuerySpace, $"{operation.Type}_QueryFailed_{Math.Ceiling(watch.ElapsedMilliseconds / 1000d)}");
                            break;
                    }
                }

                // A missing response counts as a failed query, so the user sees the error dialog
                // rather than a task with unknown sizes.
                errorCode = result?.Error_code ?? ErrorCode.Failed_QueryCompress;
                return result?.Data;
            }, TaskCreationOptions.LongRunning);

            // The continuation runs on whatever thread completes the task, so the UI work is
            // marshalled to the dispatcher.
            task.GetAwaiter().OnCompleted(() =>
            {
                DispatcherHelper.AsyncRunOnUI(() =>
                {
                    try
                    {
                        Messenger.Default.Send(MsgType.CancelTipsType, MsgType.CancelTipsType);
                        if (errorCode != ErrorCode.None)
                        {
                            // On any error the operation is dropped after the message; no task is
                            // created.
                            DialogHelper.ShowDialog(LanguageHelper.GetString("partition_task_error_1425"), LanguageHelper.GetString("Btn_OK"));
                            return;
                        }

                        var keyvaluePairs = new Dictionary<string, long>();
                        // An empty or missing list still counts as success: every non-blank
                        // requested id is mapped to 0, meaning nothing can be shrunk.
                        if (task.Result == null || task.Result.Count == 0)
                        {
                            foreach (var item in ids)
                            {
                                if (string.IsNullOrWhiteSpace(item))
                                {
                                    continue;
                                }

                                // Duplicate ids keep their first entry, so a repeated volume
                                // cannot overwrite an earlier value.
                                if (!keyvaluePairs.ContainsKey(item))
                                {
                                    keyvaluePairs.Add(item, 0L);
                                }
                            }
                        }
                        else
                        {
                            foreach (var item in task.Result)
                            {
                                if (string.IsNullOrWhiteSpace(item.Volume_id))
                                {
                                    continue;
                                }

                                // When the service returns the same volume twice, the first size
                                // wins.
                                if (!keyvaluePairs.ContainsKey(item.Volume_id))
                                {
                                    keyvaluePairs.Add(item.Volume_id, item.Compress_size);
                                }
                            }
                        }

                        // Partitions without a blank id and without a map entry keep their
                        // previous Compress_size.
                        foreach (var item in CurrentPartition.OwerDisk.Partitions)
                        {
                            if (string.IsNullOrWhiteSpace(item.Device_id))
                            {
                                continue;
                            }

                            if (keyvaluePairs.ContainsKey(item.Device_id))
                            {
                                item.Compress_size = keyvaluePairs[item.Device_id];
                            }
                        }
                        GAHelper.SendGAReport(GACategory.FunInterface, GAction.ClickFun, $"{operation.Type}_Null");
                        // The task is created only after the sizes are stored, since Resize and
                        // Extend are built from them; an exception anywhere in this block is
                        // swallowed and no task is created.
                        OnCreateTask(operation);
                    }
                    catch { }
                });
            });
        }
    }
}
