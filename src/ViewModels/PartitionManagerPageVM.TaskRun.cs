/*
 * Runs the queued partition tasks one at a time on the calling thread, and uses the UI dispatcher
 * for anything the view binds to. Each task is marked running and added to TaskExecList. A
 * FAT32-to-NTFS task first checks its partition and may repair it. A native task checks its
 * partitions, makes sure the disk driver is installed, hands the commands over and offers a
 * restart, and it is always the last task run. Any other task goes through ExecuteTask, and the
 * loop stops at the first error. On every exit path the finally block refreshes disks, publishes
 * the error code, clears the queues and re-arms the UpdateDisk handler. A second method polls the
 * newest log line into TotalMsg for a time that depends on the source size.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using TS.Language;
using TS.MvvmLight;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsPartitionManager.Dialogs;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.ViewModels
{
    public partial class PartitionManagerPageVM : PageVMBase
    {
        /// <summary>
        /// The local errorcode is what the finally block finally publishes to ErrorCode and
        /// CompletedStatus, so every exit path must leave it set; setting only the ErrorCode
        /// property would be overwritten there.
        /// </summary>
        private void ExecTask()
        {
            ErrorCode errorcode = ErrorCode.None;
            bool isInstalldriver = false;
            try
            {
                for (int index = 0; index < TaskList.Count; index++)
                {
                    // The synchronous UI call guarantees CurrentTask is set before the checks
                    // below read it; the lambda captures index, which is safe only because it runs
                    // before the loop advances.
                    DispatcherHelper.SyncRunOnUI(() =>
                    {
                        CurrentTask = TaskList[index];
                        CurrentTask.TaskStatus = ExecuteStatus.Runing;
                        TaskExecList.Add(TaskList[index]);
                    });
                    if (CurrentTask.Type == PartitionOperationType.FAT32ToNTFS)
                    {
                        CheckPartLetter = CurrentTask.Source.Mount_point;
                        TaskStep = TaskStep.CHECKPART;
                        // Repair is offered only when the check fails, and it runs only if the
                        // user confirms; if the user cancels, the conversion goes ahead without a
                        // repair.
                        if(!CmdHelper.CheckPartition(CurrentTask.Source.Mount_point) && 
                            DialogHelper.ShowDialog(LanguageHelper.GetString("partition_repairsystem_tip"), LanguageHelper.GetString("Btn_Sure"),
                                LanguageHelper.GetString("Btn_Cancel")))
                        {
                            var result = CmdHelper.RepairPartition(CurrentTask.Source.Mount_point);
                            // Exit codes 0 and 1 both count as success, and anything else aborts.
                            // Like the other early returns, this skips the finish report, although
                            // the finally block still runs.
                            if (result != 0 && result != 1)
                            {
                                ErrorCode = ErrorCode.Failed_RepairSystem;
                                errorcode = ErrorCode.Failed_RepairSystem;
                                CompletedStatus = false;      
                                NamedPipeClient.Instance.IsExcuting = false;
                                Messenger.Default.Send(true, MsgType.EnableTab);
                                return;
                            }
                        }
                        TaskStep = TaskStep.UNKNOWN;
                    }
                    if (CurrentTask.IsNativeTask)
                    {
                        // 刷新目前磁盘列表
                        NameClientDiskEnum.Instance.RefreshDiskInfo().Wait();
                        // The deep copy is taken before the live list is passed to
                        // RefreshNativeInfo, so disk_list keeps the state as it was read, and that
                        // is the list later given to ExcuteCommand.
                        var disk_infos = NamedPipeClient.Instance.DiskInfos;
                        // 复制目前磁盘信息列表
                        var disk_list = disk_infos?.Select(p => p.DeepCopy()).ToList();

                        //调用refreshNativeInfo刷新磁盘信息
                        NativeHelper.RefreshNativeInfo(disk_infos);

                        //获取所有需要检查的分区ID
                        var check_ids = NativeHelper.GetCheckPartitionIds(disk_infos).Distinct();
                        var pinfos = disk_list.SelectMany(s => s.Partitions);
                        Debug.Assert(pinfos != null);
                        // Distinct makes each partition id get checked once; ids are matched
                        // against partition mount points in the snapshot.
                        foreach (var partId in check_ids)
                        {
                            CheckPartLetter = partId;

                            //取id对应的分区信息

                            var pinfo = pinfos.FirstOrDefault(s => s.Mount_point == partId);
                            // The message describes the partition by owning disk, size, start
                            // offset and file-system type, for the size check over the named pipe.
                            var struChk = new ChekcFileSystemMsg()
                            {
                                Disk_id = pinfo.OwerDisk.Device_id,
                                Part_size = (ulong)pinfo.Total_size,
                                Start_offset = (ulong)pinfo.Disk_offset,
                                Filesystem_type = (int)pinfo.System_type
                            };
                            TaskStep = TaskStep.CHECKPART;
                            //原生盘检测准备之前先删除该分区的影子副本
                            var part_ids = new List<string> { pinfo.Device_id };
                            // Shadow copies of the partition are deleted before the disk check.
                            NamedPipeClient.Instance.DeleteShadowCopy(part_ids);
                            //检测原生盘
                            if (!CmdHelper.CheckPartition(partId))
                            {
                                DialogHelper.ShowDialog(LanguageHelper.GetString("partition_task_error_2406"), LanguageHelper.GetString("Btn_Yes"));
                                ErrorCode = ErrorCode.FAILED_PARTBAD;
                                errorcode = ErrorCode.FAILED_PARTBAD;
                                CompletedStatus = false;
                                NamedPipeClient.Instance.IsExcuting = false;
                                Messenger.Default.Send(true, MsgType.EnableTab);
                                return;
                            }
                            TaskStep = TaskStep.CHECKPARTFILESIZE;
                            // This runs only after the disk check has passed, and either failure
                            // shows its own message and aborts the whole run.
                            if (!NamedPipeClient.Instance.CheckFileSystemSize(struChk))
                            {
                                DialogHelper.ShowDialog(LanguageHelper.GetString("partition_task_error_2407"), LanguageHelper.GetString("Btn_Yes"));
                                ErrorCode = ErrorCode.PARTFILESIZE_ERROR;
                                errorcode = ErrorCode.PARTFILESIZE_ERROR;
                                CompletedStatus = false;
                                NamedPipeClient.Instance.IsExcuting = false;
                                Messenger.Default.Send(true, MsgType.EnableTab);
                                return;
                            }
                        }
                        // 检测驱动
                        var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\pmdiskdriver", true);
                        var driverPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "pmdiskdriver.sys");
                        // The driver counts as present only when both its service registry key and
                        // the .sys file in the system folder exist; if either is missing, an
                        // install is attempted.
                        if (key == null || !File.Exists(driverPath))
                        {
                            if (!NativeHelper.InstallDrive())
                            {
                                DialogHelper.ShowDialog(LanguageHelper.GetString("partition_installdrivefail_tips"), LanguageHelper.GetString("Btn_Sure"));
                                ErrorCode = ErrorCode.Failed_Unkonow;
                                errorcode = ErrorCode.Failed_Unkonow;
                                CompletedStatus = false;
                                NamedPipeClient.Instance.IsExcuting = false;
                                Messenger.Default.Send(true, MsgType.EnableTab);
                                // This break, unlike the returns above, leaves the task loop, so
                                // the finish report below is still sent with Failed_Unkonow.
                                break;
                            }
                        }
                        //检测结束是否立即启动命令
                        GAHelper.SendMultiGAReport(GACategory.Native, GAction.RebootTip, GABizHelper.GANativeTaskInfo(TaskList.LastOrDefault()));
                        if (DialogHelper.ShowDialog(LanguageHelper.GetString("native_restart_tips"), LanguageHelper.GetString("Btn_Sure"),
                            LanguageHelper.GetString("Btn_Cancel")))
                        {
                            GAHelper.SendGAReport(GACategory.Restart, GAction.RebootClick, "Yes");

                            // If the commands cannot be handed over, the method returns with
                            // Failed_Unkonow before any restart is requested.
                            if (!NativeHelper.ExcuteCommand(disk_list, false))
                            {
                                errorcode = ErrorCode.Failed_Unkonow;
                                return;
                            }

                            //点击立即拆分盘后
                            GAHelper.SendGAReportSync(GACategory.CrashRate, GAction.Close, "null");

                            // shutdown /g /t 3 asks Windows to restart after three seconds and to
                            // restart registered applications.
                            ProcessStartInfo startinfo = new ProcessStartInfo();
                            startinfo.FileName = "shutdown";
                            startinfo.Arguments = "/g /t 3";
                            startinfo.CreateNoWindow = true;
                            startinfo.UseShellExecute = false;
                            startinfo.RedirectStandardOutput = true;
                            startinfo.RedirectStandardError = true;

                            var process = new Process();
                            process.StartInfo = startinfo;
                            process.Start();
                            // Standard output is read to the end before WaitForExit, so the child
                            // cannot block on a full pipe while this thread waits on it.
                            var output = process.StandardOutput.ReadToEnd();
                            LogHelper.Instance.Info(output);
                            process.WaitForExit();
                            if (process.ExitCode != 0)
                            {
                                errorcode = ErrorCode.Failed_Unkonow;
                            }

                            // This holds the worker thread for ten seconds while the restart takes
                            // effect, before the finally block starts its refresh.
                            Thread.Sleep(10000);
                        }
                        else
                        {
                            GAHelper.SendGAReport(GACategory.Restart, GAction.RebootClick, "No");
                            isInstalldriver = true;
                            // When the restart is declined, isInstalldriver goes to the finish
                            // report and the error code marks the run as not completed.
                            errorcode = ErrorCode.Failed_Unkonow;
                        }

                        // A native task always ends the loop, so tasks queued after it are not run
                        // in this pass.
                        break;
                    }
                    _logger.Info($"task type :{CurrentTask.Type},source letter :{CurrentTask.Source.Mount_point},source start offset :{CurrentTask.Source.Disk_offset}");
                    // This flag is set again before each non-native task is run.
                    _isShowRepairDialog = true;
                    errorcode = ExecuteTask(CurrentTask);
                    _logger.Info($"task result: {errorcode}");
                    // The first failing task stops the queue; tasks not yet run stay in TaskList
                    // until the finally block clears it.
                    if (errorcode != ErrorCode.None)
                    {
                        break;
                    }
                }
                // This is reached only when the loop ends normally or through a break, never after
                // one of the returns above.
                _logger.Info("start send finish ga");
                GABizHelper.GAExcuteTaskFinish(errorcode, TaskList.ToList(), TaskExecList.ToList(),
                    TaskListExecCount, totalExcuteTime, isInstalldriver);
            }
            finally
            {

                // Closing dialogs is posted without waiting, while the disk refresh below blocks
                // this worker thread.
                DispatcherHelper.AsyncRunOnUI(() =>
                {
                    MessageDialog.CloseAllDialog();
                });
                _logger.Info("all task completed,start refresh disk");
                NameClientDiskEnum.Instance.RefreshDiskInfo().Wait();
                _logger.Info("refresh disk completed");
                // Every UI-visible result is applied in one dispatcher call, after the refresh has
                // completed.
                DispatcherHelper.AsyncRunOnUI(() =>
                {
                    ErrorCode = errorcode;
                    NamedPipeClient.Instance.IsExcuting = false;

                    try
                    {
                        // The clearing runs in its own try so that the handler re-registration and
                        // the EnableTab message below happen even if clearing throws.
                        TaskList?.Clear();
                        _taskResumeList?.Clear();
                    }
                    finally
                    {
                        // Unregistering before sending UpdateDisk keeps this instance from
                        // handling its own broadcast; the handler is registered again right
                        // afterwards for later messages.
                        Messenger.Default.Unregister<MsgType>(this, MsgType.UpdateDisk);
                        // For example, a run whose restart was declined ends with Failed_Unkonow,
                        // so CompletedStatus becomes false even though no task itself failed.
                        CompletedStatus = errorcode == ErrorCode.None;
                        Messenger.Default.Send(true, MsgType.EnableTab);
                        Messenger.Default.Send(MsgType.UpdateDisk, MsgType.UpdateDisk);
                        Messenger.Default.Register<MsgType>(this, MsgType.UpdateDisk, p =>
                        {
                            OnUpdateDiskInfo();
                        }, true);
                    }


                    IsShowProgress = false;
                });
            }
        }

        /// <summary>
        /// Posts the newest log line to TotalMsg every 2 seconds, then stops the timer after a
        /// time set by source size.
        /// </summary>
        private void TimingStartTimer(TaskInfo task)
        {
            // The first timer starts at once and repeats every 2000 ms.
            System.Threading.Timer datetime = null; ;
            datetime = new System.Threading.Timer((obj) =>
            {
                TotalMsg = LogHelper.GetLastLogLine();
            }, null, 0, 1000 * 2);

            // One hour is the default. Sizes strictly between 512 GiB and 1 TiB get 1.5 hours, and
            // 1 TiB or more gets 2 hours; for example, 600 GiB gives 1:30, while exactly 512 GiB
            // stays at one hour.
            TimeSpan ts = new TimeSpan(1, 0, 0);
            if (task.Source.Total_size > 512.0 * 1024 * 1024 * 1024 &&
                task.Source.Total_size < 1024.0 * 1024 * 1024 * 1024)
            {
                ts = new TimeSpan(1, 30, 0);
            }
            if (task.Source.Total_size >= 1024.0 * 1024 * 1024 * 1024)
            {
                ts = new TimeSpan(2, 0, 0);
            }

            System.Threading.Timer stopTimer = null;
            // This one-shot timer fires once after ts and disposes both timers, so polling stops
            // even if the task is still running.
            stopTimer = new System.Threading.Timer((obj) =>
            {
                datetime.Dispose();
                stopTimer.Dispose();
            }, null, ts, Timeout.InfiniteTimeSpan);
        }
    }
}
