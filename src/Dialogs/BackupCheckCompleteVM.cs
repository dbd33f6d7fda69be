/*
 * Verifies a finished backup that the user picks in a tree, and reports each step through
 * GAHelper. The constructor orders the tasks and registers for messages from the BackUpAndRestore
 * module. OnBackupVerification looks up the chosen task and sends a start request through
 * NamePipeBaseLibrary: a disk verify or a file verify, or for a user import first a file-type
 * preview whose reply picks the verify request. Replies arrive in BackupRestoreMessage, which
 * updates Progress until a final message leads to DropToSuccessView or DropToFailView.
 * OnPageUnLoaded unregisters and disposes the pipe library.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;
using NLog;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Managers;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// Relies on BackupPageVMBase for _logger, the page unload and cancel hooks, and
    /// StartListenProcess/StopListenProcess.
    /// </summary>
    public class BackupCheckCompleteVM : BackupPageVMBase
    {
        /// <summary>
        /// 备份成功的任务
        /// </summary>
        private ObservableCollection<BackupTaskData> _backupTasks;
        /// <summary>
        /// Tree source built once by the constructor: the selected task comes first and user-import
        /// tasks come last. It stays null when the constructor gets no tasks.
        /// </summary>
        public ObservableCollection<BackupTaskData> BackupTasks
        {
            get { return _backupTasks; }
            set { _backupTasks = value; RaisePropertyChanged("BackupTasks"); }
        }

        private BackupCheckCompleteType _viewType;
        /// <summary>
        /// Switches the dialog panel: None after a new tree selection, BackupChecking while
        /// running, then BackupCheckSuccess or BackupCheckSelfFailed.
        /// </summary>
        public BackupCheckCompleteType ViewType
        {
            get { return _viewType; }
            set { _viewType = value; RaisePropertyChanged("ViewType"); }
        }

        private BackupSuccessDocument _selectSuccessDocument;
        /// <summary>
        /// Set only from the tree; its BackupTask_Guid finds the task and its BackupFile_Path goes
        /// into every request.
        /// </summary>
        public BackupSuccessDocument SelectSuccessDocument
        {
            get { return _selectSuccessDocument; }
            set { _selectSuccessDocument = value; RaisePropertyChanged("SelectSuccessDocument"); }
        }

        private double _progress;
        /// <summary>
        /// Percentage from 0 to 100: reset to 0 on start, raised by progress messages, and forced
        /// to 100 by both the success and the failure ending.
        /// </summary>
        public double Progress
        {
            get { return _progress; }
            set { _progress = value; RaisePropertyChanged("Progress"); }
        }

        private bool _isVerifying;
        /// <summary>
        /// True from the start of a verification until DropToSuccessView or DropToFailView;
        /// OnPageUnLoaded reads it to report a verification that was closed while still running.
        /// </summary>
        public bool IsVerifying
        {
            get { return _isVerifying; }
            set { _isVerifying = value; RaisePropertyChanged("IsVerifying"); }
        }

        private bool _isDropDown;
        /// <summary>
        /// Cleared when a document is picked in the tree.
        /// </summary>
        public bool IsDropDown
        {
            get { return _isDropDown; }
            set { _isDropDown = value; RaisePropertyChanged("IsDropDown"); }
        }

        /// <summary>
        /// Bound to the verify button; each read builds a new command around OnBackupVerification.
        /// </summary>
        public DelegateCommand ExcuteBackupVerificationCommand
        {
            get
            {
                return new DelegateCommand(OnBackupVerification);
            }
        }

        /// <summary>
        /// Passes the tree's selection-change event args to OnTreeViewSelectChange.
        /// </summary>
        public DelegateCommand<RoutedPropertyChangedEventArgs<object>> TreeViewSelectChangeCommand
        {
            get
            {
                return new DelegateCommand<RoutedPropertyChangedEventArgs<object>>(OnTreeViewSelectChange);
            }
        }

        public BackupCheckCompleteVM(ObservableCollection<BackupTaskData> backupTaskDatas)
        {
            // A null or empty list returns before BackupTasks is set and before the messenger
            // registration, so no pipe replies reach this instance.
            if (backupTaskDatas == null || !backupTaskDatas.Any())
            {
                return;
            }

            var arr = backupTaskDatas.ToList();
            // Only the first task with IsSelected is reported and moved to the front; any later
            // selected tasks keep their places.
            var temp = arr.FirstOrDefault(e => e.IsSelected);
            if (temp != null)
            {
                string result = "";
                // Maps the task type to its report label; any other type sends an empty label.
                switch (temp.BackupTask_Type)
                {
                    case BackupTaskType.FilesBackup:
                        result = "FileBackup";
                        break;
                    case BackupTaskType.SystemBackup:
                        result = "SystemBackup";
                        break;
                    case BackupTaskType.DiskOrPartitionBackup:
                        result = "PartitionBackup";
                        break;
                    case BackupTaskType.UserImpartBackup:
                        result = "UserImport";
                        break;
                }
                GAHelper.SendGAReport(GACategory.Backup_Check_Complete_Dialog,
                                      GAction.ClickBackupVerify,
                                      result);
                // Removed here so it can be put back at index 0. Because this happens before the
                // import filter, a selected user-import task stays first instead of moving to the
                // end.
                arr.Remove(temp);
            }
            // Example: [A, B(import), C(selected), D] becomes [A, B, D], then [A, D], then [C, A,
            // D], and finally [C, A, D, B].
            var importBackup = arr.Where(s => s.BackupTask_Type == BackupTaskType.UserImpartBackup).ToList();
            foreach (var item in importBackup)
            {
                arr.Remove(item);
            }
            if (temp != null)
            {
                arr.Insert(0, temp);
            }
            if (importBackup != null && importBackup.Any())
            {
                arr.AddRange(importBackup);
            }

            var viewList = arr;
            BackupTasks = new ObservableCollection<BackupTaskData>(viewList);
            // Only messages sent with the BackUpAndRestore token reach BackupRestoreMessage;
            // OnPageUnLoaded must unregister with the same token.
            Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore, obj =>
            {
                BackupRestoreMessage(obj);
            }, true);
        }

        protected override void OnPageUnLoaded()
        {
            base.OnPageUnLoaded();
            // Logs the end of a verification that was still running when the page closed, before
            // the general close report.
            if (IsVerifying)
            {
                GAHelper.SendGAReport(GACategory.Backup_Check_Complete_Dialog,
                                     GAction.EndVerify,
                                     "Close_Null");
            }
            GAHelper.SendGAReport(GACategory.Backup_Check_Complete_Dialog,
                                     GAction.CloseBackupVerify,
                                     "Null");
            Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore);
            // The shared NamePipeBaseLibrary instance used by every request here is disposed when
            // the page unloads.
            NamePipeBaseLibrary.Instance.Dispose();
        }

        /// <summary>
        /// 执行备份检查按钮事件
        /// </summary>
        private void OnBackupVerification()
        {
            // Without a tree selection the button does nothing, and IsVerifying stays false.
            if (SelectSuccessDocument == null)
            {
                return;
            }

            // The checking state is set before any request is sent, so a failed send, which calls
            // DropToFailView, can still switch to the fail view.
            IsVerifying = true;
            this.Progress = 0;
            ViewType = BackupCheckCompleteType.BackupChecking;
            // The task is looked up by the document's Guid; its type decides which request is
            // sent.
            var backupTask = BackupTaskManager.Instance.GetBackupTaskDataIsID(SelectSuccessDocument.BackupTask_Guid);
            if (backupTask != null)
            {
                // System and disk-or-partition backups share the disk verify request, file backups
                // use the file verify request, and user imports first ask for the file's backup
                // type.
                switch (backupTask.BackupTask_Type)
                {
                    case BackupTaskType.FilesBackup:
                        GAHelper.SendGAReport(GACategory.Backup_Check_Complete_Dialog,
                                              GAction.StartVerify,
                                              "FileBackup");
                        OnFileBackupCheckComplete();
                        break;
                    case BackupTaskType.SystemBackup:
                        GAHelper.SendGAReport(GACategory.Backup_Check_Complete_Dialog,
                                              GAction.StartVerify,
                                              "SystemBackup");
                        OnDiskBackupCheckComplete();
                        break;
                    case BackupTaskType.DiskOrPartitionBackup:
                        GAHelper.SendGAReport(GACategory.Backup_Check_Complete_Dialog,
                                              GAction.StartVerify,
                                              "PartitionBackup");
                        OnDiskBackupCheckComplete();
                        break;
                    case BackupTaskType.UserImpartBackup:
                        GAHelper.SendGAReport(GACategory.Backup_Check_Complete_Dialog,
                                              GAction.StartVerify,
                                              "UserImport");
                        // The preview reply is handled in BackupRestoreMessage, which then sends
                        // the matching verify request.
                        StartExecuteGetBackupFileType(SelectSuccessDocument.BackupFile_Path);
                        break;
                }
                // Listening starts with 30000 after the first request has been sent, for every
                // task type.
                StartListenProcess(30000);
            }
        }

        /// <summary>
        /// When the base class cancels the current operation, the dialog shows the fail view with
        /// Failed_Unkonow.
        /// </summary>
        protected override void CancelCurrOperate()
        {
            base.CancelCurrOperate();
            DropToFailView(ErrorCode.Failed_Unkonow);
        }

        /// <summary>
        /// 接收备份还原的消息
        /// </summary>
        /// <param name="obj"></param>
        private void BackupRestoreMessage(BaseLibCommunicationInfo<string> obj)
        {
            try
            {
                // Replies are dispatched by Request_cmd; commands not listed here are ignored.
                switch (obj.Request_cmd)
                {
                    //磁盘备份
                    case (int)RequestCmdType.DiskBackupVerify:
                        // Progress is parsed only from non-final messages whose Data_type is 5;
                        // other non-final disk messages are ignored.
                        if (obj.Status != StatusType.Finish && obj.Data_type == 5)
                        {
                            var diskBackUpVerifyPipeMsgReceiveInfo = SerializableHelper.DerializeJson<DiskBackUpVerifyPipeMsgReceiveInfo>(obj.Data);
                            // Ratio is capped at 100 and rounded to even: 745 of 1000 gives 74.5,
                            // shown as 74. A zero total is shown as zero progress.
                            double temp = diskBackUpVerifyPipeMsgReceiveInfo.Chk_total_size == 0 ? 0 : (double)diskBackUpVerifyPipeMsgReceiveInfo.Chk_size / (double)diskBackUpVerifyPipeMsgReceiveInfo.Chk_total_size;
                            this.Progress = Convert.ToInt32(temp * 100 > 100 ? 100 : temp * 100);
                        }
                        // A final message with Error_code None is success; any other code is
                        // passed on to the fail report.
                        if (obj.Status == StatusType.Finish)
                        {
                            if (obj.Error_code == ErrorCode.None)
                            {
                                DropToSuccessView();
                            }
                            else
                            {
                                DropToFailView(obj.Error_code);
                            }
                        }
                        break;

                    //文件备份
                    case (int)RequestCmdType.FileBackupVerify:
                        // The file verify branch handles progress the same way, using Data_type 27
                        // and the current and total verify sizes. For example, 150 of 100 gives
                        // 150, which is capped to 100.
                        if (obj.Status != StatusType.Finish && obj.Data_type == 27)
                        {
                            var fileBackUpVerifyPipeMsgReceiveInfo = SerializableHelper.DerializeJson<FileBackUpVerifyPipeMsgReceiveInfo>(obj.Data);
                            double temp = fileBackUpVerifyPipeMsgReceiveInfo.Total_verify_size == 0 ? 0 : (double)fileBackUpVerifyPipeMsgReceiveInfo.Current_verify_size / (double)fileBackUpVerifyPipeMsgReceiveInfo.Total_verify_size;
                            this.Progress = Convert.ToInt32(temp * 100 > 100 ? 100 : temp * 100);
                        }
                        if (obj.Status == StatusType.Finish)
                        {
                            if (obj.Error_code == ErrorCode.None)
                            {
                                DropToSuccessView();
                            }
                            else
                            {
                                DropToFailView(obj.Error_code);
                            }
                        }
                        break;
                    // The type preview reply sent for user imports; a verify request is sent only
                    // after a final message with Error_code None.
                    case (int)RequestCmdType.BackupFileTypePreview:
                        {
                            if (obj.Status == StatusType.Finish)
                            {
                                if (obj.Error_code == ErrorCode.None)
                                {
                                    // NullValueHandling.Ignore skips null JSON values, so those
                                    // properties keep their default values.
                                    var temp = JsonConvert.DeserializeObject<BackupFileTypePreviewReceiveInfo>(obj.Data,
                                        new JsonSerializerSettings()
                                        {
                                            NullValueHandling = NullValueHandling.Ignore
                                        }
                                        );

                                    if (temp == null)
                                    {
                                        return;
                                    }

                                    // Disk and System types both go to the disk verify request and
                                    // Files goes to the file verify request; any other type sends
                                    // nothing.
                                    switch (temp.Backup_type)
                                    {
                                        case WindowsPartitionManager.Models.BackupType.Disk:
                                            OnDiskBackupCheckComplete();
                                            break;

                                        case WindowsPartitionManager.Models.BackupType.Files:
                                            OnFileBackupCheckComplete();
                                            break;

                                        case WindowsPartitionManager.Models.BackupType.System:
                                            OnDiskBackupCheckComplete();
                                            break;
                                    }
                                }
                                else
                                {
                                    DropToFailView(obj.Error_code);
                                }
                            }
                            else
                            {
                                // Any preview message whose status is not Finish ends the
                                // verification as failed with that message's Error_code.
                                DropToFailView(obj.Error_code);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a deserialization failure, ends in the fail view with
                // Failed_Unkonow and is logged.
                DropToFailView(ErrorCode.Failed_Unkonow);
                _logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Reports "Failed_" followed by the enum name of the code, and fills the bar to 100 even
        /// on failure. It also stops listening, so later progress is no longer tracked.
        /// </summary>
        private void DropToFailView(ErrorCode errorCode)
        {
            GAHelper.SendGAReport(GACategory.Backup_Check_Complete_Dialog,
                                 GAction.EndVerify,
                                 string.Format("Failed_{0}", errorCode));
            IsVerifying = false;
            ViewType = BackupCheckCompleteType.BackupCheckSelfFailed;
            this.Progress = 100;
            StopListenProcess();
        }

        /// <summary>
        /// Success ending; the report label comes out as "Success_None".
        /// </summary>
        private void DropToSuccessView()
        {
            GAHelper.SendGAReport(GACategory.Backup_Check_Complete_Dialog,
                                 GAction.EndVerify,
                                 string.Format("Success_{0}", ErrorCode.None));
            IsVerifying = false;
            ViewType = BackupCheckCompleteType.BackupCheckSuccess;
            this.Progress = 100;
            StopListenProcess();
        }

        /// <summary>
        /// 发送获取备份文件类型命令
        /// </summary>
        /// <param name="backup_file_path">备份文件路径</param>
        /// <param name="isSyncExecute">是否同步执行命令</param>
        private void StartExecuteGetBackupFileType(string backup_file_path, bool isSyncExecute = true)
        {
            var sendInfo = new BackupFileTypePreviewSendInfo()
            {
                Backup_file_path = backup_file_path
            };

            var data = SerializableHelper.SerializeJsonCaseName(sendInfo);
            var sendMsg = new BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo>()
            {
                Request_cmd = (int)RequestCmdType.BackupFileTypePreview,
                Control_cmd = ControlCmdType.Start,
                Module_id = ModuleIdType.BackUpAndRestore,
                Has_data = true,
                Data_size = System.Text.Encoding.Default.GetByteCount(data),
                Data = sendInfo
            };
            // On the synchronous path, a failed start switches to the fail view at once and
            // returns.
            if (isSyncExecute)
            {
                _logger.Info("Execute Get Backup File Type：Normal");
                if (!NamePipeBaseLibrary.Instance.Start(sendMsg))
                {
                    DropToFailView(ErrorCode.Failed_Unkonow);
                    return;
                }
            }
            else
            {
                _logger.Info("Execute Get Backup File Type：Task");
                // On the Task path, a failed start calls DropToFailView on a thread-pool thread,
                // so property changes are raised from there.
                System.Threading.Tasks.Task.Run(() =>
                {
                    if (!NamePipeBaseLibrary.Instance.Start(sendMsg))
                    {
                        DropToFailView(ErrorCode.Failed_Unkonow);
                    }
                });
            }

        }

        /// <summary>
        /// 备份校验完成，验证磁盘备份正确性  完成
        /// </summary>
        private void OnDiskBackupCheckComplete()
        {
            var sendInfo = new BackUpVerifyPipeMsgSendInfo()
            {
                Backup_file_path = SelectSuccessDocument.BackupFile_Path,
            };

            var data = SerializableHelper.SerializeJsonCaseName(sendInfo);
            var sendMsg = new BaseLibCommunicationSendInfo<BackUpVerifyPipeMsgSendInfo>()
            {
                Request_cmd = (int)RequestCmdType.DiskBackupVerify,
                Control_cmd = ControlCmdType.Start,
                Module_id = ModuleIdType.BackUpAndRestore,
                Has_data = true,
                Data_size = System.Text.Encoding.Default.GetByteCount(data),
                Data = sendInfo
            };
            if (!NamePipeBaseLibrary.Instance.Start(sendMsg))
            {
                DropToFailView(ErrorCode.Failed_Unkonow);
            }
        }

        /// <summary>
        /// 备份校验完成，验证文件备份正确性  完成
        /// </summary>
        private void OnFileBackupCheckComplete()
        {
            var sendInfo = new BackUpVerifyPipeMsgSendInfo()
            {
                Backup_file_path = SelectSuccessDocument.BackupFile_Path,
            };
            var data = SerializableHelper.SerializeJsonCaseName(sendInfo);
            var sendMsg = new BaseLibCommunicationSendInfo<BackUpVerifyPipeMsgSendInfo>()
            {
                Request_cmd = (int)RequestCmdType.FileBackupVerify,
                Control_cmd = ControlCmdType.Start,
                Module_id = ModuleIdType.BackUpAndRestore,
                Has_data = true,
                Data_size = System.Text.Encoding.Default.GetByteCount(data),
                Data = sendInfo
            };
            if (!NamePipeBaseLibrary.Instance.Start(sendMsg))
            {
                DropToFailView(ErrorCode.Failed_Unkonow);
            }
        }

        /// <summary>
        /// Values that are not a BackupSuccessDocument leave the selection unchanged.
        /// </summary>
        private void OnSelectSuccessDocument(object obj)
        {
            if (obj is BackupSuccessDocument)
            {
                SelectSuccessDocument = (BackupSuccessDocument)obj;
            }
        }

        /// <summary>
        /// Only document nodes can be selected. Picking one closes the drop-down and resets
        /// ViewType to None so a past result is cleared; any other node marks the event Handled.
        /// </summary>
        private void OnTreeViewSelectChange(RoutedPropertyChangedEventArgs<object> obj)
        {
            if (obj.NewValue is BackupSuccessDocument)
            {
                IsDropDown = false;
                SelectSuccessDocument = (BackupSuccessDocument)obj.NewValue;
                ViewType = BackupCheckCompleteType.None;
            }
            else
            {
                obj.Handled = true;
            }
        }
    }
}
