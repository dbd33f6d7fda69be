/*
 * Runs queued partition tasks by sending each one to a helper process over a named pipe, then
 * reads back the error code and sends analytics reports. ExecuteTask picks a message type from the
 * task's operation type, sends it through the shared NamedPipeClient.Instance, and turns the reply
 * into an ErrorCode. ConvertResizeToRevise works out which partitions a resize moves or changes,
 * and in what order. UpdateTaskInfo copies the volume identity returned after a create or split
 * into the tasks still in TaskList. OnEndTask resets the execution state, and OnBackToMain calls
 * it when the user leaves for another page.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.ViewModels
{
    public partial class PartitionManagerPageVM : PageVMBase
    {
        #region Method

        /// <summary>
        /// Each branch fills either empterMsg or volumeResult, and the code after the switch turns
        /// that into the return value. An operation type with no branch here leaves both null, so
        /// the method returns Failed_Unkonow. Whatever the result, the method sends one timing
        /// report and one GABizHelper report before returning.
        /// </summary>
        private ErrorCode ExecuteTask(TaskInfo task)
        {
            var returnCode = ErrorCode.Failed_Unkonow;
            PipeReturnResult<string> empterMsg = null;
            PipeReturnResult<VolumeInfo> volumeResult = null;
            // Taken in UTC and compared with UtcNow at the end, so the reported run time is not
            // thrown off by local clock changes.
            DateTime startdt = DateTime.UtcNow;

            switch (task.Type)
            {
                case PartitionOperationType.ChangeLetter:
                    NamedPipeClient.Instance.SendMsg(new PipeMsg<CommonMsg>
                    {
                        Cmd = PipeMsgCmd.ChangeLetter,
                        Data = NamedPipeClient.CreateMsg(task)
                    }, out empterMsg);
                    break;
                case PartitionOperationType.Delete:
                    NamedPipeClient.Instance.SendMsg(new PipeMsg<CommonMsg>
                    {
                        Cmd = PipeMsgCmd.Delete,
                        Data = NamedPipeClient.CreateMsg(task)
                    }, out empterMsg);
                    break;
                case PartitionOperationType.Format:
                    // The helper is asked for a quick format unless the target partition is marked
                    // for a full format.
                    var format_msg = new FormatMsg { Is_quick = !task.Target.IsFullFormat };
                    NamedPipeClient.CreateMsg(task, format_msg);
                    NamedPipeClient.Instance.SendMsg(new PipeMsg<FormatMsg>
                    {
                        Cmd = PipeMsgCmd.Format,
                        Data = format_msg
                    }, out empterMsg);
                    break;
                case PartitionOperationType.Create:
                    // Create and Split receive a VolumeInfo reply, not a string, because the
                    // helper assigns the new volume's id and index.
                    var create_msg = new CreateMsg { convertor_part_offset = task.ConvertPartInfos };
                    NamedPipeClient.CreateMsg(task, create_msg);
                    NamedPipeClient.Instance.SendMsg(new PipeMsg<CreateMsg>
                    {
                        Cmd = PipeMsgCmd.Create,
                        Data = create_msg
                    }, out volumeResult);

                    // Copies the new volume's id, index and free space into the queued tasks that
                    // use the same target Id, so later tasks refer to the partition as it now
                    // exists.
                    UpdateTaskInfo(volumeResult, task.Target.Id);
                    break;
                case PartitionOperationType.Split:
                    var split_msg = new SplitMsg { Add_volume_indo_new = task.NewTarget, convertor_part_offset = task.ConvertPartInfos };
                    NamedPipeClient.CreateMsg(task, split_msg);
                    NamedPipeClient.Instance.SendMsg(new PipeMsg<SplitMsg>
                    {
                        Cmd = PipeMsgCmd.Split,
                        Data = split_msg
                    }, out volumeResult);

                    // Split updates by NewTarget's Id and keeps the old free size, because
                    // isUpdateFreeSize is false.
                    UpdateTaskInfo(volumeResult, task.NewTarget.Id, false);
                    break;
                case PartitionOperationType.Merge:
                    var merge_msg = new MergeMsg { Merget_volume_info_old = task.NewTarget, last_part_info = task.LastConvertTarget };
                    NamedPipeClient.CreateMsg(task, merge_msg);
                    NamedPipeClient.Instance.SendMsg(new PipeMsg<MergeMsg>
                    {
                        Cmd = PipeMsgCmd.Merge,
                        Data = merge_msg
                    }, out empterMsg);
                    break;
                case PartitionOperationType.Resize:
                    // Used only for the pre-send report. The message below calls
                    // ConvertResizeToRevise again to build the same list.
                    var resizeToRevise = ConvertResizeToRevise(task);

                    Dictionary<string, string> dic1 = new Dictionary<string, string>();
                    // The three labels count the revised partitions by file system: NTFS, FAT32
                    // and all others. For example, two NTFS partitions and one exFAT partition
                    // give "2", "0" and "1".
                    dic1.Add("Label1", string.Format("{0}", resizeToRevise?.Where(s => s.Filesys_type == FileSystemType.NTFS)?.Count() ?? 0));
                    dic1.Add("Label2", string.Format("{0}", resizeToRevise?.Where(s => s.Filesys_type == FileSystemType.FAT32)?.Count() ?? 0));
                    dic1.Add("Label3", string.Format("{0}", resizeToRevise?.Where(s => s.Filesys_type != FileSystemType.FAT32 && s.Filesys_type != FileSystemType.NTFS)?.Count() ?? 0));

                    GAHelper.SendMultiGAReport(GACategory.ResizeAndMove, GAction.ResizeInfo, dic1);

                    // Local time around the pipe call only, so the reported duration leaves out
                    // the time spent building the list above.
                    DateTime dt1 = DateTime.Now;
                    PipeReturnResult<ResizeReturnInfo> result = null;
                    NamedPipeClient.Instance.SendMsg(new PipeMsg<ResizeMsg>
                    {
                        Cmd = PipeMsgCmd.Resize,
                        Data = new ResizeMsg
                        {
                            resize_parts = ConvertResizeToRevise(task),
                            Disk_info_old = task.SourceDisk,
                            Disk_info_new = task.TargetDisk
                        }
                    }, out result);

                    DateTime dt2 = DateTime.Now;
                    TimeSpan dt3 = dt2.Subtract(dt1);

                    Dictionary<string, string> dic2 = new Dictionary<string, string>();
                    FileSystemType failFs = FileSystemType.UNKNOWN;
                    // Turns the typed resize reply into the common string result. A reply with
                    // Data also gives the file system that failed, a reply without Data gives only
                    // its code, and no reply at all counts as Failed_Unkonow.
                    if (result?.Data != null)
                    {
                        empterMsg = new PipeReturnResult<string> { Error_code = result.Error_code };
                        failFs = result.Data.failed_fs;
                    }
                    else if (result != null)
                    {
                        empterMsg = new PipeReturnResult<string> { Error_code = result.Error_code };
                    }
                    else
                    {
                        empterMsg = new PipeReturnResult<string> { Error_code = ErrorCode.Failed_Unkonow };
                    }
                    dic2.Add("Label1", empterMsg.Error_code == 0 ? "Succ" : "Fail");
                    // Rounded up to whole minutes, so 2.1 minutes is reported as "3" and a
                    // 10-second resize as "1".
                    dic2.Add("Label2", string.Format("{0}", Math.Ceiling(dt3.TotalMinutes)));
                    GAHelper.SendMultiGAReport(GACategory.ResizeAndMove, GAction.ResizeFinish, dic2);

                    if (empterMsg.Error_code != ErrorCode.None)
                    {
                        // Reports the failing file system as FAT32, NTFS or "else", together with
                        // the numeric error code. UNKNOWN, the value kept when the reply had no
                        // Data, falls under "else".
                        GAHelper.SendGAReport(GACategory.Resize, GAction.ResizeFailFs, failFs == FileSystemType.FAT32 ? "FAT32" : failFs == FileSystemType.NTFS ? "NTFS" : "else");
                        GAHelper.SendGAReport(GACategory.Resize, GAction.ResizeFailReason, string.Format("{0}", (int)empterMsg.Error_code));
                    }

                    Console.WriteLine("DateTime总共花费{0}ms.", dt3.TotalMilliseconds);
                    break;
                case PartitionOperationType.Extend:
                    var extendMsg = new ResizeExtendMsg
                    {
                        Revise_part_ids = task.NewTargets.Where(p => !string.IsNullOrWhiteSpace(p.Partition.Device_id) && p.Partition.Partition_type != PartitionType.Unallocated).Select(p => p.Partition.Device_id).ToList(),
                        Disk_info_old = task.SourceDisk,
                        Disk_info_new = task.TargetDisk
                    };

                    NamedPipeClient.Instance.SendMsg(new PipeMsg<ResizeExtendMsg>
                    {
                        Cmd = PipeMsgCmd.Extend,
                        Data = extendMsg
                    }, out empterMsg);
                    break;
                case PartitionOperationType.PrimaryToLogical:
                case PartitionOperationType.LogicalToPrimary:
                    // The partition just before Source in the source disk's list goes as
                    // Last_part_info. It stays null when Source is first (index 0) or is not in
                    // the list (index -1).
                    PartitionInfo pre_source = null;
                    var index = task.SourceDisk.Partitions.IndexOf(task.Source);
                    if (index > 0)
                    {
                        pre_source = task.SourceDisk.Partitions[index - 1];
                    }

                    var msg = new PrimaryConvertLogicalMsg
                    {
                        Disk_id = task.SourceDisk.Device_id,
                        Target_part_info = task.Source,
                        Last_part_info = pre_source,
                        Target_part_info_new = task.Target
                    };

                    NamedPipeClient.Instance.SendMsg(new PipeMsg<PrimaryConvertLogicalMsg>
                    {
                        Cmd = PipeMsgCmd.PrimaryConvertLogical,
                        Data = msg
                    }, out empterMsg);
                    break;
                case PartitionOperationType.DeleteAllPartition:
                    NamedPipeClient.Instance.SendMsg(new PipeMsg<DiskCleanMsg>
                    {
                        Cmd = PipeMsgCmd.DiskClean,
                        Data = new DiskCleanMsg { Disk_id = task.SourceDisk.Device_id, Is_mbr = task.SourceDisk.Dpt_type == PartitionTableType.MBR }
                    }, out empterMsg);
                    break;
                case PartitionOperationType.InitDiskType:
                    NamedPipeClient.Instance.SendMsg(new PipeMsg<InitDiskTypeMsg>
                    {
                        Cmd = PipeMsgCmd.InitDiskType,
                        Data = new InitDiskTypeMsg { Disk_id = task.SourceDisk.Device_id, Is_mbr = task.TargetDisk.Dpt_type == PartitionTableType.MBR }
                    }, out empterMsg);
                    break;
                case PartitionOperationType.NTFSToFAT32:
                    // The conversion starts only if CheckConvert answers with None. A missing
                    // answer or any other code gives Failed_Unkonow, and no conversion message is
                    // sent.
                    if (NamedPipeClient.Instance.CheckConvert()?.Error_code == ErrorCode.None)
                    {
                        NamedPipeClient.Instance.SendMsg(new PipeMsg<ConvertFileSystemMsg>
                        {
                            Cmd = PipeMsgCmd.StartConvert,
                            Data = new ConvertFileSystemMsg
                            {
                                device_id = task.SourceDisk.Device_id,
                                partition_offset = task.Source.Disk_offset,
                                Target_type = FileSystemType.FAT32
                            }
                        }, out empterMsg);
                    }
                    else
                    {
                        empterMsg = new PipeReturnResult<string> { Error_code = ErrorCode.Failed_Unkonow };
                    }

                    if (empterMsg != null)
                    {
                        // The label joins the outcome and the minutes since _ntfsFat32Time,
                        // rounded by "F0". A success after 12.6 minutes is sent as "Succ_13Min".
                        GAHelper.SendGAReport(GACategory.Switch, GAction.EndSwitch, $"{(empterMsg.Error_code == ErrorCode.None ? "Succ" : "Fail")}_{(DateTime.Now - _ntfsFat32Time).TotalMinutes.ToString("F0")}Min");
                    }
                    break;
                case PartitionOperationType.FAT32ToNTFS:
                    // Created disarmed, with Infinite due time and period. It is armed only in the
                    // Windows 7 branch. When it fires, DisposePipe disposes the shared pipe
                    // client, even if SendMsg below is still waiting.
                    System.Threading.Timer timer = new System.Threading.Timer(new System.Threading.TimerCallback(DisposePipe), null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                    if (NativeHelper.GetSystemVersion() == WindowsVersionType.Win7)
                    {
                        // Runs in the background while StartConvert is being sent. The while loop
                        // repeats only when an exception is thrown, because both paths inside end
                        // with break.
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            while (true)
                            {
                                try
                                {
                                    FileInfo fi = new FileInfo(@"\\.\pipe\" + NamedPipeClient.PipeName);
                                    // When the pipe's FileInfo reports a non-zero length and the
                                    // current task is running, the timer is armed for 30 seconds
                                    // and nothing else happens.
                                    if (fi.Length > 0 &&
                                    (CurrentTask != null && CurrentTask.TaskStatus == ExecuteStatus.Runing))
                                    {
                                        if (timer != null)
                                        {
                                            timer.Change(TimeSpan.FromSeconds(30), TimeSpan.FromMilliseconds(-1));
                                        }
                                        break;
                                    }

                                    // Otherwise NtfsToFatProgress is raised by 10 ten times, every
                                    // 500 ms, on the UI dispatcher, then set back to 0. That takes
                                    // about 5.4 seconds in all (200 + 10×500 + 200 ms), and the
                                    // timer below is armed for 5 seconds.
                                    Task.Factory.StartNew(() =>
                                    {
                                        System.Threading.Thread.Sleep(200);
                                        for (int i = 0; i < 10; i++)
                                        {
                                            App.Current.Dispatcher.Invoke(() =>
                                            {
                                                NtfsToFatProgress += 10;
                                            });
                                            System.Threading.Thread.Sleep(500);
                                        }
                                        System.Threading.Thread.Sleep(200);
                                        App.Current.Dispatcher.Invoke(() =>
                                        {
                                            NtfsToFatProgress = 0;
                                        });
                                    });

                                    if (timer != null)
                                    {
                                        timer.Change(TimeSpan.FromSeconds(5), TimeSpan.FromMilliseconds(-1));
                                    }
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex);
                                }
                            }
                        });
                    }

                    NamedPipeClient.Instance.SendMsg(new PipeMsg<ConvertFileSystemMsg>
                    {
                        Cmd = PipeMsgCmd.StartConvert,
                        Data = new ConvertFileSystemMsg
                        {
                            device_id = task.SourceDisk.Device_id,
                            partition_offset = task.Source.Disk_offset,
                            Target_type = FileSystemType.NTFS
                        }
                    }, out empterMsg);

                    if (empterMsg != null)
                    {
                        // A successful conversion is followed by a partition check on the source
                        // mount point. If the check fails, the user is asked whether to repair.
                        if (empterMsg.Error_code == ErrorCode.None)
                        {
                            bool checkResult = CmdHelper.CheckPartition(task.Source.Mount_point);
                            if (!checkResult)
                            {
                                var dialogResult = DialogHelper.ShowDialog(LanguageHelper.GetString("partition_repairsystem_tip"), LanguageHelper.GetString("Btn_Sure"), LanguageHelper.GetString("Btn_Cancel"));
                                if (dialogResult)
                                {
                                    var repairResult = CmdHelper.RepairPartition(task.Source.Mount_point);
                                    // A repair result of 0 or 1 is accepted. Any other value turns
                                    // the conversion's success into Failed_RepairSystem.
                                    if (repairResult != 1 && repairResult != 0)
                                    {
                                        empterMsg.Error_code = ErrorCode.Failed_RepairSystem;
                                    }
                                }
                            }
                        }
                        GAHelper.SendGAReport(GACategory.Switch, GAction.EndSwitch, $"{(empterMsg.Error_code == ErrorCode.None ? "Succ" : "Fail")}_{(DateTime.Now - _ntfsFat32Time).TotalMinutes.ToString("F0")}Min");
                        // Set to 99 whenever the helper replied, whether or not the conversion
                        // succeeded.
                        NtfsToFatProgress = 99;
                    }
                    if (timer != null)
                    {
                        // Disarms the timer after SendMsg returns, so a pending 5- or 30-second
                        // callback does not dispose the pipe once the conversion is over.
                        timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                    }
                    break;
            }

            // empterMsg comes first. Only Create and Split leave it null and fill volumeResult
            // instead.
            if (empterMsg != null)
            {
                returnCode = empterMsg.Error_code;
            }
            else if (volumeResult != null)
            {
                returnCode = volumeResult.Error_code;
            }

            // The label has the form "{operation type as a byte}_{Succ|Fail}_{formatted seconds}",
            // and the time is measured from startdt.
            GAHelper.SendGAReport(GACategory.OpTime, GAction.ExeTime, $"{(byte)task.Type}_{(returnCode == ErrorCode.None ? "Succ" : "Fail")}_{SizeStringHelper.GetFormatString((DateTime.UtcNow - startdt).TotalSeconds)}");
            GABizHelper.GASingleOperation(returnCode, CurrentTask, startdt);
            return returnCode;
        }

        /// <summary>
        /// Timer callback, matching TimerCallback's single object parameter. It disposes the shared
        /// NamedPipeClient.Instance.
        /// </summary>
        private void DisposePipe(object sender)
        {
            NamedPipeClient.Instance.Dispose();
        }

        /// <summary>
        /// Builds the list of partitions whose offset or size differs between SourceDisk and
        /// TargetDisk, in an order where each partition's move happens only after the partitions in
        /// its way have moved. Unallocated entries are skipped on both disks. The two lists are
        /// matched by position, so the i-th allocated source partition is paired with the i-th
        /// allocated target partition.
        /// </summary>
        public List<RevisePartInfo> ConvertResizeToRevise(TaskInfo task)
        {
            List<RevisePartInfo> result = new List<RevisePartInfo>();
            List<PartitionInfo> oldPartList = new List<PartitionInfo>(task.SourceDisk.Partitions.Where(s => s.Partition_type != PartitionType.Unallocated));
            List<PartitionInfo> curList = new List<PartitionInfo>(task.TargetDisk.Partitions.Where(s => s.Partition_type != PartitionType.Unallocated));
            // Target partitions still waiting to be placed. Each pass keeps only those that were
            // blocked.
            List<PartitionInfo> originCheck = new List<PartitionInfo>(task.TargetDisk.Partitions.Where(p => p.Partition_type != PartitionType.Unallocated));

            // At most one pass per target partition, including unallocated entries, and the loop
            // stops early once nothing is waiting. Partitions that are still blocked after the
            // last pass get no RevisePartInfo.
            for (int i = 0, j = task.TargetDisk.Partitions.Count; i < j; i++)
            {
                if (originCheck == null || !originCheck.Any())
                {
                    break;
                }

                List<PartitionInfo> tmpSecu = new List<PartitionInfo>();
                foreach (var check in originCheck)
                {
                    var currPartition = check;
                    var currIndex = curList.IndexOf(check);
                    // The partner is found through its index in curList, which relies on both
                    // lists having the same number of allocated partitions in the same order.
                    var oldPartition = oldPartList[currIndex];

                    // The span covers both the old and the new extent, from the lower start offset
                    // to the higher end minus one. Old 100..199 and new 150..249 give a span of
                    // 100 to 249.
                    double startOffest = oldPartition.Disk_offset > currPartition.Disk_offset ? currPartition.Disk_offset : oldPartition.Disk_offset;
                    double endOffest = oldPartition.Disk_offset + oldPartition.Total_size > currPartition.Disk_offset + currPartition.Total_size ? oldPartition.Disk_offset + oldPartition.Total_size - 1 : currPartition.Disk_offset + currPartition.Total_size - 1;
                    // A partition is blocked if another entry in oldPartList starts or ends
                    // strictly inside the span. Example: old A 0..99 grows to 0..149, and old B
                    // 100..199 moves to 150..249. In pass one, A is blocked by B's start at 100,
                    // while B is clear and gets placed. In pass two, B's entry is now 150..249,
                    // which lies outside A's span, so A is placed. The result lists B first, then
                    // A.
                    if (!oldPartList.Where(s => s != oldPartition).Any(t => t.Disk_offset > startOffest && t.Disk_offset < endOffest || (t.Disk_offset + t.Total_size - 1 > startOffest && t.Disk_offset + t.Total_size - 1 < endOffest)))
                    {
                        var index = oldPartList.IndexOf(oldPartition);
                        oldPartList.Remove(oldPartition);
                        // Once placed, a partition is swapped into oldPartList at the same
                        // position. Later overlap checks then test against its new extent and not
                        // its old one.
                        oldPartList.Insert(index, currPartition);
                        // A partition that kept both its offset and its size is placed but not
                        // added to the result.
                        if (oldPartition.Disk_offset != currPartition.Disk_offset || oldPartition.Total_size != currPartition.Total_size)
                        {
                            // The volume id, file system, letter and label come from the target
                            // partition. IsCurrProgress and Is_Set_Vmemory come from the old
                            // source partition.
                            result.Add(new RevisePartInfo
                            {
                                Volume_id = check.Device_id,
                                Filesys_type = check.System_type,
                                Source_part_size = oldPartition.Total_size,
                                Source_start_offset = oldPartition.Disk_offset,
                                Target_part_size = currPartition.Total_size,
                                Target_start_offset = currPartition.Disk_offset,
                                Target_part_letter = currPartition.Mount_point,
                                Target_part_label = currPartition.Name,
                                IsCurrProgress = oldPartition.IsExistCurrentProcess(),
                                Is_Set_Vmemory = oldPartition.Is_set_Vmemory
                            });
                        }
                    }
                    else
                    {
                        tmpSecu.Add(check);
                    }
                }
                originCheck = tmpSecu;
            }

            return result;
        }
        /// <summary>
        /// Does nothing unless the reply has Data and Error_code is None. Otherwise, in every task
        /// in TaskList, it updates each source-disk and target-disk partition with the given Id,
        /// and NewTarget if its Id matches, so that later tasks use the volume id and index the
        /// helper assigned.
        /// </summary>
        private void UpdateTaskInfo(PipeReturnResult<VolumeInfo> volumeResult, System.Guid Id, bool isUpdateFreeSize = true)
        {
            if (volumeResult == null || volumeResult.Data == null || volumeResult.Error_code != ErrorCode.None)
                return;

            for (int index = 0; index < TaskList.Count; index++)
            {
                var task = TaskList[index];
                foreach (var item in task.SourceDisk.Partitions.Where(p => p.Id == Id))
                {
                    item.Device_id = volumeResult.Data.Volume_id;
                    item.Index = volumeResult.Data.Part_index;
                    if (isUpdateFreeSize)
                    {
                        item.Free_size = volumeResult.Data.Free_space;
                    }
                }
                foreach (var item in task.TargetDisk.Partitions.Where(p => p.Id == Id))
                {
                    item.Device_id = volumeResult.Data.Volume_id;
                    item.Index = volumeResult.Data.Part_index;
                    if (isUpdateFreeSize)
                    {
                        item.Free_size = volumeResult.Data.Free_space;
                    }
                }

                if (task.NewTarget != null && task.NewTarget.Id == Id)
                {
                    task.NewTarget.Device_id = volumeResult.Data.Volume_id;
                    task.NewTarget.Index = volumeResult.Data.Part_index;
                    if (isUpdateFreeSize)
                    {
                        task.NewTarget.Free_size = volumeResult.Data.Free_space;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the current task, the execution list, the completion status and the error code,
        /// then calls OnUpdateDiskInfo.
        /// </summary>
        private void OnEndTask()
        {
            IsExecuteTasking = false;
            CompletedStatus = null;
            CurrentTask = null;
            TaskExecList?.Clear();
            ErrorCode = ErrorCode.None;
            OnUpdateDiskInfo();
        }

        private void OnOpenAnalys()
        {
            // Opening the analysis view goes through the same OnPartitionOperation entry point as
            // the other operations, using the PartitionAnalys type.
            OnPartitionOperation(new PartitionOperation { Type = PartitionOperationType.PartitionAnalys });
        }

        protected override void OnBackToMain(OperateType operateType)
        {
            // The base handling runs first. Task state is reset only when the target is some page
            // other than the partition manager.
            base.OnBackToMain(operateType);

            if (operateType != OperateType.PartitionManager)
            {
                OnEndTask();
            }
        }

        #endregion
    }
}
