/*
 * Keeps the page's queue of pending partition operations and runs it. Queuing a delete reshapes
 * the previewed disk layout in place. Undo and redo move tasks between TaskList and
 * _taskResumeList, swapping the before and after disk snapshots in DiskInfos at the same slot.
 * OnExecTaskList opens a detail view whose confirm action is OnStartTask. OnStartTask checks
 * registration, virtual-memory and in-progress blockers and asks the pipe service whether programs
 * hold the affected volumes before starting execution on a long-running task. ExecuteTaskList
 * sends tasks over the named pipe in order, and SetTaskStep polls progress once a second until the
 * execution task completes.
 */
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using System.Linq;
using CommonRegister.Helpers;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;

namespace WindowsPartitionManager.ViewModels
{
    public partial class PartitionManagerPageVM : PageVMBase
    {
        /// <summary>
        /// Turns the task's Target entry into unallocated space in place and merges it with
        /// unallocated neighbours in TargetDisk.Partitions, so the preview shows the freed block.
        /// Source is not modified here, and OnUndoTask reselects it.
        /// </summary>
        private void OnAddDeleteTask(TaskInfo task)
        {
            task.Target.Device_id = null;
            task.Target.Block_size = 0;
            task.Target.System_type = FileSystemType.UNKNOWN;
            task.Target.Is_system_partition = false;
            task.Target.Mount_point = "*:";
            task.Target.Free_size = task.Target.Total_size;
            task.Target.Used_size = 0;
            task.Target.Index = 0;
            task.Target.Device_id = null;
            task.Target.Name = null;
            task.Target.Partition_type = PartitionType.Unallocated;
            task.Target.Bitlocker_status = BitLockerStatus.None;
            task.Target.Is_set_Vmemory = false;
            task.Target.IsOverLimit = false;
            task.Target.Compress_size = null;
            // A deleted primary becomes primary-unpartitioned space, and any other origin type
            // becomes logical-unpartitioned; the merges below may still retype a logical one.
            task.Target.Origin_partition_type = task.Source.Origin_partition_type == OriginPartitionType.PRIMARY ? OriginPartitionType.PRIMARY_UNPARTITIONED : OriginPartitionType.LOGICAL_UNPARTITIONED;
            PartitionInfo tmpPreUnall = null;
            PartitionInfo tmpNextUnall = null;
            //add delete task process
            var index = task.TargetDisk.Partitions.IndexOf(task.Target);
            // Both neighbours are captured before anything is removed, because removing the
            // previous entry shifts every later index.
            if (index > 0)
            {
                tmpPreUnall = task.TargetDisk.Partitions[index - 1];
            }
            if (index < task.TargetDisk.Partitions.Count - 1)
            {
                tmpNextUnall = task.TargetDisk.Partitions[index + 1];
            }

            // When the deleted entry is last on the disk, 3 MB comes off its size before merging;
            // e.g. a 100 MB last partition becomes 97 MB of unallocated space, before any MBR
            // adjustment.
            if (index == task.TargetDisk.Partitions.Count - 1)
            {
                task.Target.Total_size -= 3 * Constants.MB;//tmp add get correctly free space after
            }
            //merge pre unallocated
            if (tmpPreUnall != null && tmpPreUnall.Partition_type == PartitionType.Unallocated)
            {
                //mbr test,omit primary unallocated,end
                if ((task.SourceDisk.Dpt_type == PartitionTableType.MBR && (task.Source.Origin_partition_type == OriginPartitionType.PRIMARY
                                ? tmpPreUnall.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED
                                : tmpPreUnall.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED || tmpPreUnall.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED))
                    || task.SourceDisk.Dpt_type != PartitionTableType.MBR)
                {
                    // The merge runs for any unallocated neighbour on non-MBR disks. On MBR a
                    // primary absorbs only primary-unpartitioned space, and other origins absorb
                    // extended- or primary-unpartitioned space. A logical partition merging into
                    // primary-unpartitioned space takes that type.
                    if (task.SourceDisk.Dpt_type == PartitionTableType.MBR && task.Source.Origin_partition_type == OriginPartitionType.LOGICAL && tmpPreUnall.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED)
                    {
                        task.Target.Origin_partition_type = OriginPartitionType.PRIMARY_UNPARTITIONED;
                    }
                    // The merged block starts where the earlier gap started; e.g. a 20 MB gap at
                    // 10 MB followed by a 50 MB deleted partition gives offset 10 MB and size 70
                    // MB.
                    task.Target.Disk_offset = tmpPreUnall.Disk_offset;
                    task.Target.Total_size += tmpPreUnall.Total_size;
                    // tmpNextUnall was captured by reference, so this removal does not change
                    // which entry the next-neighbour merge uses.
                    task.TargetDisk.Partitions.Remove(tmpPreUnall);
                }
                //mbr test,end
            }

            //merge next unallocated
            if (tmpNextUnall != null && tmpNextUnall.Partition_type == PartitionType.Unallocated)
            {
                //mbr test,omit primary unallocated,end
                if ((task.SourceDisk.Dpt_type == PartitionTableType.MBR && (task.Source.Origin_partition_type == OriginPartitionType.PRIMARY
                                ? tmpNextUnall.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED
                                : tmpNextUnall.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED || tmpNextUnall.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED))
                    || task.SourceDisk.Dpt_type != PartitionTableType.MBR)
                {
                    // Same MBR type rule as the previous-neighbour merge, applied to the following
                    // gap.
                    if (task.SourceDisk.Dpt_type == PartitionTableType.MBR && task.Source.Origin_partition_type == OriginPartitionType.LOGICAL && tmpNextUnall.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED)
                    {
                        task.Target.Origin_partition_type = OriginPartitionType.PRIMARY_UNPARTITIONED;
                    }
                    // The following gap lies after Target, so only the size grows and Disk_offset
                    // stays.
                    task.Target.Total_size += tmpNextUnall.Total_size;
                    task.TargetDisk.Partitions.Remove(tmpNextUnall);
                }
            }
            if (task.SourceDisk.Dpt_type == PartitionTableType.MBR)//save MBR MSR size
            {
                // 1 MB is skipped at the start and 1 MB is taken off the end; e.g. offset 10 MB,
                // size 70 MB becomes offset 11 MB, size 68 MB.
                task.Target.Disk_offset += Constants.MB;
                task.Target.Total_size -= 2 * Constants.MB;
            }
            // Recomputed here because the earlier Free_size assignment used the total before the 3
            // MB cut, the merges and the MBR trim.
            task.Target.Free_size = task.Target.Total_size;
            // The count includes unallocated entries, not only real volumes.
            task.TargetDisk.Volume_number = task.TargetDisk.Partitions.Count();
        }
        /// <summary>
        /// Reverts the newest task by putting SourceDisk back where TargetDisk sits in DiskInfos,
        /// then moves the task to _taskResumeList for OnResumeTask. Precondition: TaskList is
        /// non-empty; indexing Count - 1 on an empty list throws.
        /// </summary>
        private void OnUndoTask()
        {
            var tmpTask = TaskList[TaskList.Count - 1];
            // The slot is read before Remove so the source snapshot goes back into the same
            // position.
            var sourceDiskIndex = DiskInfos.IndexOf(tmpTask.TargetDisk);
            DiskInfos.Remove(tmpTask.TargetDisk);
            DiskInfos.Insert(sourceDiskIndex, tmpTask.SourceDisk);

            // Selecting Source after the swap keeps the selection pointing at a partition of the
            // disk now shown.
            OnPartitionSelected(tmpTask.Source);
            tmpTask.Source.IsSelected = true;
            TaskList.Remove(tmpTask);

            _taskResumeList.Add(tmpTask);

            // Native tasks also have their recorded commands rolled back by NativeHelper.
            if (tmpTask.IsNativeTask)
            {
                NativeHelper.UnDoCommands(tmpTask);
            }

            GAHelper.SendGAReport(GACategory.TaskList, GAction.TaskList, "UpperLevel");
        }

        /// <summary>
        /// Mirror of OnUndoTask: the newest resume entry is reapplied by putting TargetDisk back in
        /// SourceDisk's slot and moving the task back to TaskList. Precondition: _taskResumeList is
        /// non-empty.
        /// </summary>
        private void OnResumeTask()
        {
            var tmpTask = _taskResumeList[_taskResumeList.Count - 1];
            var sourceDiskIndex = DiskInfos.IndexOf(tmpTask.SourceDisk);
            DiskInfos.Remove(tmpTask.SourceDisk);
            DiskInfos.Insert(sourceDiskIndex, tmpTask.TargetDisk);

            OnPartitionSelected(tmpTask.Target);
            tmpTask.Target.IsSelected = true;
            _taskResumeList.Remove(tmpTask);
            TaskList.Add(tmpTask);
            if (tmpTask.IsNativeTask)
            {
                // Native tasks have their commands reapplied by NativeHelper.
                NativeHelper.ResumeCommands(tmpTask);
            }

            GAHelper.SendGAReport(GACategory.TaskList, GAction.TaskList, "LowerLevel");
        }

        private void OnTaskListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Keeps TaskListCount equal to TaskList.Count after each change event it receives.
            TaskListCount = TaskList.Count;
        }

        private void OnTaskResumeListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Keeps TaskResumeCount equal to _taskResumeList.Count after each change event it
            // receives.
            TaskResumeCount = _taskResumeList.Count;
        }

        /// <summary>
        /// Nothing runs here; the detail view gets the live TaskList and runs OnStartTask only if
        /// the user confirms.
        /// </summary>
        private void OnExecTaskList()
        {

            TaskDetailVM taskDetailVM = new TaskDetailVM()
            {
                TaskListExecCount = TaskList.Count,
                TaskList = TaskList,
                ExecuteTaskAction = OnStartTask,
            };

            Messenger.Default.Send<object>(taskDetailVM, MsgType.TaskDetail);
            // The label is the count, then each task's Type as an integer with no separator; e.g.
            // three tasks of types 1, 4 and 1 give "3_141".
            GAHelper.SendGAReport(GACategory.Execute, GAction.ClickExecute, string.Format("{0}_{1}", taskDetailVM.TaskListExecCount, string.Join("", TaskList.Select(s => (int)s.Type))));

            // Last throws on an empty list, so this needs at least one queued task.
            var lastTask = TaskList.Last();
            GAHelper.SendMultiGAReport(GACategory.PartitionM, GAction._numDot_3SumTask, GABizHelper.GAPartitionInfo(lastTask.SourceDisk, lastTask.Target, lastTask));
        }

        /// <summary>
        /// Runs a chain of gates, each of which can return early, and only then starts execution.
        /// The gates are registration, tasks with virtual memory or in-progress partitions, and
        /// native-task confirmation. After them the program-occupancy check runs in the background
        /// and its result is handled on the UI thread.
        /// </summary>
        private void OnStartTask()
        {
            Messenger.Default.Send<MsgType>(MsgType.CancelTipsType, MsgType.CancelTipsType);
            GAHelper.SendGAReport(GACategory.Execute, GAction.ConfirmExe, string.Format("{0}_{1}", TaskList.Count, string.Join("", TaskList.Select(s => (int)s.Type))));

            if (TaskList?.Any(s => s.Type == PartitionOperationType.Resize) == true)
            {
                GAHelper.SendGAReport(GACategory.SpaceMove, GAction.IntoResize, "Null");
            }

            // A queue made only of Format and ChangeLetter tasks skips registration. Otherwise an
            // unregistered user sees the buy dialog, and execution continues only if registration
            // succeeded while it was open.
            if (!TaskList.All(p => p.Type == PartitionOperationType.Format || p.Type == PartitionOperationType.ChangeLetter) && !NewRegisterBuyHelper.IsRegisted)
            {
                GAHelper.SendGAReport(GACategory.Execute, GAction.RegisterPrompt, "Null");
                GAHelper.SendGAReport(GACategory.RegisterBuy, GAction.BuyShow, "PartitionManager");
                GAUserOperation.RegisterSuccFrom = "PartitionManager";
                DialogHelper.ShowBuyDialog("FromPartitionManagerLimit");

                if (!NewRegisterBuyHelper.IsRegisted)
                {
                    return;
                }
            }

            GABizHelper.SendAfterRegist("PartitionManager");

            // Any resize part with virtual memory set blocks the run; the user only gets a notice
            // and must change the queue.
            if (TaskList?.Any(t => t.ResizePartCollection?.Any(u => u.Is_Set_Vmemory) == true) == true)
            {
                var _ = DialogHelper.ShowDialog(LanguageHelper.GetString("partition_vmemory_tip"), LanguageHelper.GetString("Btn_Ok"), null, MessageIcon.Question, true);
                return;
            }
            // Any resize part marked as in progress blocks the run in the same way.
            if (TaskList?.Any(t => t.ResizePartCollection?.Any(u => u.IsCurrProgress) == true) == true)
            {
                var _ = DialogHelper.ShowDialog(LanguageHelper.GetString("partition_process_tip"), LanguageHelper.GetString("Btn_Ok"), null, MessageIcon.Question, true);
                return;
            }
            if (TaskList?.Any(t => t.IsCheckAdjust) == true)
            {
                // One report is sent per task with IsCheckAdjust set.
                foreach (var adjustTask in TaskList?.Where(t => t.IsCheckAdjust))
                {
                    GAHelper.SendGAReport(GACategory.AdvanceSet, GAction.Recommend, "Null");
                }
            }
            if (TaskList?.Any(s => s.IsNativeTask == true) == true)
            {
                GAHelper.SendMultiGAReport(GACategory.Native, GAction.SecureTip, GABizHelper.GANativeTaskInfo(TaskList?.LastOrDefault()));

                // If any task is native, the user must confirm a warning dialog that is given 3 as
                // its last argument; cancelling stops here.
                if (!DialogHelper.ShowDelayDialog(LanguageHelper.GetString("partition_nativerisk_tips"), LanguageHelper.GetString("Btn_Ok"), LanguageHelper.GetString("Btn_Cancel"), MessageIcon.Warn, 3))
                {
                    GAHelper.SendGAReport(GACategory.NativeAlert, GAction.SecureClick, "No");
                    return;
                }
                GAHelper.SendGAReport(GACategory.NativeAlert, GAction.SecureClick, "Yes");

            }

            GAHelper.SendGAReport(GACategory.Statis, GAction._numDot_4TaskStart, $"{TaskList.Count}");

            // Executing state is set before the background check, so the page shows as busy and
            // tabs are disabled while programs are checked.
            NamedPipeClient.Instance.IsExcuting = true;
            this.IsExecuteTasking = true;
            this.CompletedStatus = null;
            this.CurrentTask = null;
            this.TaskStep = TaskStep.UNKNOWN;
            this.TaskListExecCount = TaskListCount;
            this.TaskExecList = new ObservableCollection<TaskInfo>();
            this.ErrorCode = ErrorCode.None;

            TS.MvvmLight.Messaging.Messenger.Default.Send<bool>(false, Models.MsgType.EnableTab);

            // Written by the background check and read by the UI continuation, which runs only
            // after the check has finished.
            string resultLetter = "";
            NamedPipeClient.Instance.IsExcuting = true;
            var task = Task.Factory.StartNew(() =>
            {
                List<string> rids = new List<string>();
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                // Collects the distinct device ids of volumes touched by non-native tasks.
                // FAT32ToNTFS and NTFSToFAT32 tasks, blank ids and unallocated entries are
                // skipped, and each id maps to its mount point for the dialog text.
                foreach (var item in TaskList)
                {
                    if (!item.IsNativeTask && item.Type != PartitionOperationType.FAT32ToNTFS && item.Type != PartitionOperationType.NTFSToFAT32)
                    {
                        // The rids.Contains test also stops keyValues.Add from throwing on a
                        // device id seen before.
                        if (item.Source != null && !string.IsNullOrWhiteSpace(item.Source.Device_id) && !rids.Contains(item.Source.Device_id) && item.Source.Partition_type != PartitionType.Unallocated)
                        {
                            rids.Add(item.Source.Device_id);
                            keyValues.Add(item.Source.Device_id, item.Source.Mount_point);
                        }
                        if (item.NewTarget != null && !string.IsNullOrWhiteSpace(item.NewTarget.Device_id) && !rids.Contains(item.NewTarget.Device_id) && item.NewTarget.Partition_type != PartitionType.Unallocated)
                        {
                            rids.Add(item.NewTarget.Device_id);
                            keyValues.Add(item.NewTarget.Device_id, item.NewTarget.Mount_point);
                        }

                        if (item.NewTargets != null)
                        {
                            foreach (var par in item.NewTargets)
                            {
                                if (!string.IsNullOrWhiteSpace(par.Partition.Device_id) && !rids.Contains(par.Partition.Device_id) && par.Partition.Partition_type != PartitionType.Unallocated)
                                {
                                    rids.Add(par.Partition.Device_id);
                                    keyValues.Add(par.Partition.Device_id, par.Partition.Mount_point);
                                }
                            }
                        }
                    }
                }
                // With no volumes to check, the result counts as success and no pipe call is made.
                if (rids.Count == 0)
                {
                    return true;
                }

                //execute task,check whether the operation system
                NamedPipeClient.Instance.SendMsg<List<string>, string>(new PipeMsg<List<string>>()
                {
                    Cmd = PipeMsgCmd.ProgramOccupy,
                    Data = rids
                }, out PipeReturnResult<string> pipeResult);

                // The reply's Data carries a device id, which is turned back into its mount point.
                // An id not in the map leaves resultLetter null.
                if (!string.IsNullOrEmpty(pipeResult?.Data))
                {
                    keyValues.TryGetValue(pipeResult?.Data, out resultLetter);
                }

                // Success needs a reply that echoes ProgramOccupy with no error; a missing reply
                // counts as occupied.
                return pipeResult != null && pipeResult.Cmd == PipeMsgCmd.ProgramOccupy && pipeResult.Error_code == ErrorCode.None;

            });

            // The continuation runs after the check, and dialog work is marshalled to the UI
            // thread.
            task.GetAwaiter().OnCompleted(() =>
            {
                if (!task.Result)
                {
                    GAHelper.SendGAReport(GACategory.Execute, GAction.PromptPgramOccup, "Null");
                }

                DispatcherHelper.AsyncRunOnUI(() =>
                {
                    Messenger.Default.Send<MsgType>(MsgType.CancelTipsType, MsgType.CancelTipsType);
                    // On a failed check the user chooses. Cancel re-enables the tabs and clears
                    // both executing flags, and nothing has been sent to run yet. Confirming, or a
                    // clean check, starts execution.
                    if (!task.Result && !DialogHelper.ShowDialog(string.Format(LanguageHelper.GetString("partition_process_occupy"), resultLetter), LanguageHelper.GetString("Btn_Ok"), LanguageHelper.GetString("Btn_Cancel"), MessageIcon.Question, true))
                    {
                        GAHelper.SendGAReport(GACategory.Execute, GAction.ProgramOccup, "Cancel");
                        TS.MvvmLight.Messaging.Messenger.Default.Send<bool>(true, Models.MsgType.EnableTab);
                        NamedPipeClient.Instance.IsExcuting = false;
                        this.IsExecuteTasking = false;
                    }
                    else
                    {
                        if (!task.Result)
                        {
                            GAHelper.SendGAReport(GACategory.Execute, GAction.ProgramOccup, "Sure");
                        }
                        // This sets the field, not a local, so the elapsed time is measured from
                        // here.
                        totalExcuteTime = DateTime.UtcNow;
                        // ExecTask runs as a long-running task, and SetTaskStep polls progress
                        // until that task completes.
                        SetTaskStep(Task.Factory.StartNew(ExecTask, TaskCreationOptions.LongRunning));
                    }
                });
            });
        }

        /// <summary>
        /// Sends each queued task over the pipe in order on a long-running task. Each reply is
        /// copied into the local task objects, and the loop stops at the first task whose reply
        /// carries an error.
        /// </summary>
        private void ExecuteTaskList()
        {
            _logger.Info(string.Format("start task,count:{0}", this.TaskListCount));
            this.IsShowProgress = false;
            GAHelper.SendGAReport(GACategory.Execute, GAction.ExeInterface, "Null");

            var totalExcuteTime = DateTime.UtcNow;
            var task = Task.Factory.StartNew(() =>
            {
                int index = 0;
                foreach (var item in this.TaskList)
                {
                    ++index;
                    _logger.Info(string.Format("start excute {0} task...,this task{1},detail info:{2}", index, item.ToString(), item.DetailToString()));
                    TaskInfo taskInfo = default(TaskInfo);
                    if (item.Type == PartitionOperationType.FAT32ToNTFS)
                    {
                        // FAT32ToNTFS uses the with-recovery command only when the task has a
                        // ResizePartCollection.
                        taskInfo = NamedPipeClient.Instance.SendMsgSync<TaskInfo, TaskInfo>(new PipeMsg<TaskInfo>()
                        {
                            Cmd = item.ResizePartCollection != null ? PipeMsgCmd.NotTransWithRecovery : PipeMsgCmd.NotTransWithoutRecovery,
                            Data = item,
                        });
                        if (item.CompressSizeAfterSaved != null)
                        {
                            // The compressed size comes from the first resize part's target, so
                            // this relies on ResizePartCollection having an entry whenever
                            // CompressSizeAfterSaved is set.
                            item.NewTarget.Compress_size = item.ResizePartCollection.First().Target.Compress_size;
                        }
                        item.Ntfs_to_fat_result = taskInfo.Ntfs_to_fat_result;
                        item.PrevLegacyBootType = taskInfo.PrevLegacyBootType;
                        item.CurrentLegacyBootType = taskInfo.CurrentLegacyBootType;
                        item.TargetDisk.Boot_type = taskInfo.TargetDisk.Boot_type;
                        item.Is_to_fat_source_diskinfo_sacned = false;
                    }
                    else if (item.Type == PartitionOperationType.NTFSToFAT32)
                    {
                        taskInfo = NamedPipeClient.Instance.SendMsgSync<TaskInfo, TaskInfo>(new PipeMsg<TaskInfo>()
                        {
                            Cmd = PipeMsgCmd.NotTransWithoutRecovery,
                            Data = item,
                        });
                        item.Ntfs_to_fat_result = taskInfo.Ntfs_to_fat_result;
                    }
                    else if (item.Type == PartitionOperationType.Resize)
                    {
                        taskInfo = NamedPipeClient.Instance.SendMsgSync<TaskInfo, TaskInfo>(new PipeMsg<TaskInfo>()
                        {
                            Cmd = PipeMsgCmd.ResizeTask,
                            Data = item
                        });
                        // NewTargets is replaced only when the task already had some, so a task
                        // without them keeps a null or empty list.
                        item.NewTarget = taskInfo.NewTarget;
                        if (item.NewTargets != null && item.NewTargets.Count > 0)
                        {
                            item.NewTargets = taskInfo.NewTargets;
                        }
                    }
                    else
                    {
                        taskInfo = NamedPipeClient.Instance.SendMsgSync<TaskInfo, TaskInfo>(new PipeMsg<TaskInfo>()
                        {
                            Cmd = PipeMsgCmd.Task,
                            Data = item
                        });
                        item.NewTarget = taskInfo.NewTarget;
                    }

                    // Every reply is recorded, including the failing one that ends the loop.
                    this.TaskExecList.Add(taskInfo);

                    if (taskInfo.Error_code != ErrorCode.None)
                    {
                        this.CompletedStatus = false;
                        this.AddInfo(CreateWaring(LanguageHelper.GetString("log_common_failed") + "!"));
                        this.ErrorCode = taskInfo.Error_code;
                        // The label is the one-based task index, error code and operation type,
                        // then the parts' return codes joined with no separator; e.g. the second
                        // task failing with code 7 on type 3 with returns 0 and 1 gives
                        // "2_7_3_01".
                        GAHelper.SendGAReport(GACategory.Execute, GAction._numDot_5TaskNoOk, $"{index}_{(int)taskInfo.Error_code}_{(int)item.Type}_{string.Join("", item.ResizePartCollection != null? item.ResizePartCollection.Select(t=>t.Origin_partition_return):item.NewTargets?.Select(s => s.Origin_partition_return) ?? Enumerable.Empty<int>())}");
                        break;
                    }
                }
                // OnStartTask reset CompletedStatus to null, so it is false here only if a task
                // failed.
                if (CompletedStatus != false)
                {
                    CompletedStatus = true;
                    GAHelper.SendGAReport(GACategory.Execute, GAction._numDot_5TaskOk, BussinessConstant.Null);
                    // Elapsed time is rounded to whole seconds; e.g. three tasks over 42.4 seconds
                    // give "3_42s".
                    NamedPipeClient.Instance.SendMsgSync(PipeMsgCmd.RegistActionStatistics, RegistTargetType.TaskFinish, string.Format("{0}_{1}s", this.TaskListCount, Convert.ToInt32((DateTime.UtcNow - totalExcuteTime).TotalSeconds)));
                }
                // Cleared on both success and failure, before completion is announced.
                NamedPipeClient.Instance.IsExcuting = false;

                TS.MvvmLight.Messaging.Messenger.Default.Send(true, MsgType.TaskCompleted);
            }, TaskCreationOptions.LongRunning);

            SetTaskStep(task);
        }

        /// <summary>
        /// 生成一条警告消息：it is logged as a warning and returned for AddInfo.
        /// </summary>
        private string CreateWaring(string msg)
        {
            _logger.Warn(msg);
            return msg;
        }

        /// <summary>
        /// 显示一条消息：TotalMsg shows the newest one.
        /// </summary>
        private void AddInfo(string msg)
        {
            TotalMsg = msg;
        }

        private void SetTaskStep(Task task)
        {
            // The stepped conversion progress bar is used only when every queued task is
            // NTFSToFAT32; all other queues report through TaskStep.
            if (TaskList.All(s => s.Type == PartitionOperationType.NTFSToFAT32))
            {
                this.IsShowProgress = true;
                Task.Factory.StartNew(() =>
                {
                    // Each poll moves progress up by at most one point toward the ceiling set by
                    // the reported stage; e.g. at progress 10 with stage FSCS_SACNFILE, the
                    // ceiling is 40 and progress becomes 11.
                    int progress = 0, step = 0;
                    while (!task.IsCompleted)
                    {
                        try
                        {
                            var result = NamedPipeClientQuery.Instance.GetConvertStatus();
                            if (result != null)
                            {
                                switch (result.Data)
                                {
                                    case TaskStep.UNKNOWN:
                                        step = 10;
                                        break;
                                    case TaskStep.FSCS_SACNFILE:
                                        // This stage waits an extra 3 s before the usual 1 s
                                        // pause, which slows the climb during file scanning.
                                        Thread.Sleep(3000);
                                        step = 40;
                                        break;
                                    case TaskStep.FSCS_CHECKSIZE:
                                        step = 50;
                                        break;
                                    case TaskStep.FSCS_MOVEFILE:
                                        // File moving also waits an extra 3 s per poll.
                                        Thread.Sleep(3000);
                                        step = 80;
                                        break;
                                    case TaskStep.FSCS_CREATE_ROOT:
                                        step = 85;
                                        break;
                                    case TaskStep.FSCS_CREATE_DIR:
                                        step = 90;
                                        break;
                                    case TaskStep.FSCS_WRITEBOOT:
                                        step = 95;
                                        break;
                                }

                                // Progress never goes past the ceiling for the current stage and
                                // never goes down.
                                if (progress < step)
                                {
                                    progress++;
                                }
                                this.NtfsToFatProgress = progress;
                            }
                        }
                        catch { }
                        // Errors from a poll are swallowed, and polling goes on after this pause
                        // until the task completes.
                        Thread.Sleep(1000);
                    }
                }, TaskCreationOptions.LongRunning);
            }
            else
            {
                Task.Factory.StartNew(() =>
                {
                    while (!task.IsCompleted)
                    {
                        try
                        {
                            var result = NamedPipeClientQuery.Instance.GetProgressInfo();
                            if (result != null)
                            {
                                // TaskStep is bound state, so it is updated on the UI thread.
                                DispatcherHelper.AsyncRunOnUI(() =>
                                {
                                    // Once TaskStep reaches CHECKPART, later progress replies no
                                    // longer change it.
                                    if (TaskStep != TaskStep.CHECKPART)
                                    {
                                        this.TaskStep = result.Part_operate_step;
                                        // The repair notice appears only while _isShowRepairDialog
                                        // is true, and the flag is cleared first, so later
                                        // REPAIR_FILESYS polls skip it.
                                        if (this.TaskStep == TaskStep.REPAIR_FILESYS && this._isShowRepairDialog)
                                        {
                                            _isShowRepairDialog = false;
                                            DialogHelper.ShowDialog(LanguageHelper.GetString("partition_repairsystem_tip"), LanguageHelper.GetString("Btn_Ok"), null, MessageIcon.Question, true);
                                        }
                                    }
                                });
                            }
                        }
                        catch { }

                        // Each poll is followed by a 1 s pause, and polling ends once the task
                        // passed in has completed.
                        Thread.Sleep(1000);
                    }
                }, TaskCreationOptions.LongRunning);
            }
        }
    }
}
