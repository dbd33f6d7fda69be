/*
 * Runs the data-backup main page. It keeps the task list panel (expanded, enabled, and which
 * configuration view is shown) in step with the singleton BackupTaskManager. It turns button and
 * list commands into task changes, dialogs, analytics reports and Messenger messages to the
 * per-type configuration pages. Importing a .bk file happens in two steps: the user picks a file,
 * and a type-preview request goes out through NamePipeBaseLibrary. BackupTypeMessage then reads
 * the reply from the ModuleIdType.BackUpAndRestore token and either opens the restore dialog or
 * shows a not-this-app error. A task left unconfigured counts as pending, and importing, restoring
 * or adding asks the user before discarding or replacing it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using System.Windows.Controls;
using WindowsPartitionManager.Managers;
using Newtonsoft.Json;

namespace WindowsPartitionManager.ViewModels
{
    /// <summary>
    /// 数据备份
    /// </summary>
    public class BackupMainPageVM : BackupPageVMBase
    {
        /// <summary>
        /// Set only when a type button adds a brand-new task. While it is true, the next
        /// SelectedChanged call returns without changing the view, and SelectedChanged's finally
        /// block resets it, so it suppresses at most one call.
        /// </summary>
        private bool _isBackupTypeBtnAdd = false;
        /// <summary>
        /// True while a backup-file type preview is outstanding; the comment where
        /// ShowDialogChooseBackupFileImpart sets it lists every place that clears it.
        /// </summary>
        private bool _isBackupTypeParsing = false;
        /// <summary>
        /// Selects which configuration view the page shows; None is the starting view with the type
        /// buttons.
        /// </summary>
        private BackupFuctionViewType _backupFuctionType = BackupFuctionViewType.None;
        public BackupFuctionViewType BackupFuctionType
        {
            get { return _backupFuctionType; }
            set
            {
                // Equal values are skipped, so routing again to the view already shown raises no
                // change notification.
                if (_backupFuctionType != value)
                {
                    _backupFuctionType = value;
                    RaisePropertyChanged(nameof(BackupFuctionType));
                }

            }
        }

        /// <summary>
        /// Whether the task list is expanded; it is set to true whenever a task exists or is added,
        /// and to false on load when the list is empty.
        /// </summary>
        private bool _isExpanded = false;
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                // Unlike BackupFuctionType, this setter raises PropertyChanged even when the value
                // does not change.
                _isExpanded = value;
                RaisePropertyChanged(nameof(IsExpanded));

            }
        }

        /// <summary>
        /// Whether task list operations are allowed; it is switched by
        /// BackupTaskListDisableOrStartOperate messages and set to true on load.
        /// </summary>
        private bool _isEnabled = false;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));

            }
        }

        #region COMMAND
        /// <summary>
        /// Each get builds a new DelegateCommand around a private handler. The parameterless
        /// ExecuteAddBackupTask binds to the AddBackupTask overload without a task type, which is
        /// the "new task" button path.
        /// </summary>
        public DelegateCommand ExecuteAddBackupTask { get => new DelegateCommand(AddBackupTask); }
        public DelegateCommand ExecuteImpartBackupFile { get => new DelegateCommand(ImpartBackupFile); }
        public DelegateCommand ExecuteRestoreBackup { get => new DelegateCommand(RestoreBackup); }
        /// <summary>
        /// These commands take the view's command parameter. StartConfigureBackupTask receives a
        /// type name that is compared as a string; the others expect a BackupTaskData and ignore
        /// anything else, except SelectedChanged, which treats null as "no selection".
        /// </summary>
        public DelegateCommand<object> ExecuteStartConfigureBackupTask { get => new DelegateCommand<object>(StartConfigureBackupTask); }
        public DelegateCommand<object> ExecuteSelectedChanged { get => new DelegateCommand<object>(SelectedChanged); }
        public DelegateCommand<object> ExecuteStartBackupCommand { get => new DelegateCommand<object>(StartBackupCommand); }
        public DelegateCommand<object> ExecuteStartRestoreBackupCommand { get => new DelegateCommand<object>(StartRestoreBackupCommand); }
        public DelegateCommand<object> ExecuteDeleteBackupTaskCommand { get => new DelegateCommand<object>(DeleteBackupTaskCommand); }
        #endregion

        /// <summary>
        /// The list state is rebuilt before the subscriptions are made, so the first selection and
        /// routing use the manager's current tasks.
        /// </summary>
        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();
            BackTaskListBoxLoaded();

            // The configuration page sends BackupConfigurePageToMain when it returns here, and the
            // view goes back to the starting buttons.
            Messenger.Default.Register<MsgType>(this, MsgType.BackupConfigurePageToMain, (type) =>
            {
                OnDataBackupMenu();
            }, true);
            // Same tokens and handlers as the constructor registers; these run each time the page
            // loads.
            Messenger.Default.Register<bool>(this, MsgType.BackupTaskListDisableOrStartOperate, (state) =>
            {
                DisableOrStartOperate(state);
            }, true);
            Messenger.Default.Register<MsgType>(this, MsgType.ShowBackupISnotThisAppBackupDialog, (state) =>
            {
                ShowNotThisAppBackupMsg();
            }, true);
            Messenger.Default.Register<MsgType>(this, MsgType.ImpartBackupShowRestoreBackupDialog, (state) =>
            {
                ImpartBackupGotoRestore();//impartbackup进入弹还原框
            }, true);
        }

        protected override void OnPageUnLoaded()
        {
            base.OnPageUnLoaded();
        }

        /// <summary>
        /// Tears down an outstanding type preview the same way BackupTypeMessage does on an error
        /// reply. It stops listening, drops the reply subscription, shows the not-this-app error
        /// and clears the parsing flag so a new import can start.
        /// </summary>
        protected override void CancelCurrOperate()
        {
            base.CancelCurrOperate();
            StopListenProcess();
            _logger.Info("Core Exe Error");
            Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore);
            // The MsgType value is both the message and the token, so it reaches the
            // ShowBackupISnotThisAppBackupDialog handler registered on this page, which calls
            // ShowNotThisAppBackupMsg.
            Messenger.Default.Send(MsgType.ShowBackupISnotThisAppBackupDialog, MsgType.ShowBackupISnotThisAppBackupDialog);
            _isBackupTypeParsing = false;
        }

        /// <summary>
        /// The file picked for import, or empty when the picker was cancelled. It must keep its
        /// value until ImpartBackupGotoRestore passes it to the restore dialog, and it is also sent
        /// in the import analytics report.
        /// </summary>
        private string _impartBackupFilePath = string.Empty;
        /// <summary>
        /// ctor.
        /// </summary>
        public BackupMainPageVM() : base()
        {
            //Operate                
            Messenger.Default.Register<bool>(this, MsgType.BackupTaskListDisableOrStartOperate, (state) =>
            {
                DisableOrStartOperate(state);
            }, true);
            // The constructor subscribes to the list-enable, not-this-app and import-to-restore
            // messages; the BackupConfigurePageToMain subscription is only made in OnPageLoaded.
            Messenger.Default.Register<MsgType>(this, MsgType.ShowBackupISnotThisAppBackupDialog, (state) =>
            {
                ShowNotThisAppBackupMsg();
            }, true);
            Messenger.Default.Register<MsgType>(this, MsgType.ImpartBackupShowRestoreBackupDialog, (state) =>
            {
                ImpartBackupGotoRestore();//impartbackup进入弹还原框
            }, true);


        }

        /// <summary>
        /// True enables the task list operations and false disables them.
        /// </summary>
        private void DisableOrStartOperate(bool isNotDisable)
        {
            IsEnabled = isNotDisable;
        }

        private void OnDataBackupMenu()
        {
            BackupFuctionType = BackupFuctionViewType.None;
        }

        /// <summary>
        /// 备份任务集合
        /// </summary>
        private void BackTaskListBoxLoaded()
        {
            // The list is always enabled on load. With at least one task, the list expands, the
            // manager selects its first task, and the view is routed by that task's type. The task
            // id is sent on the matching Ascertain token so that type's page can take it. An empty
            // list collapses the panel and leaves BackupFuctionType unchanged.
            IsEnabled = true;
            if (BackupTaskManager.Instance.BackupTasks.Count() > 0)
            {
                IsExpanded = true;
                // A null or empty id means nothing could be selected, so no view routing happens.
                string id = BackupTaskManager.Instance.SetFirstBackTaksIsSelect();
                if (!string.IsNullOrEmpty(id))
                {
                    BackupTaskType firstTaskType = BackupTaskManager.Instance.GetIsSelectedBackupTaskType(id);

                    // UserImpartBackup, a task imported straight from a backup file, leaves the
                    // current view unchanged.
                    switch (firstTaskType)
                    {
                        case BackupTaskType.None:
                            BackupFuctionType = BackupFuctionViewType.None;
                            break;
                        case BackupTaskType.SystemBackup:
                            BackupFuctionType = BackupFuctionViewType.BackupSystem;
                            Messenger.Default.Send(id, MsgType.BackupMainPageToSystemBackupAscertain);
                            break;
                        case BackupTaskType.FilesBackup:
                            BackupFuctionType = BackupFuctionViewType.BackupFiles;
                            Messenger.Default.Send(id, MsgType.BackupMainPageToFilesBackupAscertain);
                            break;
                        case BackupTaskType.DiskOrPartitionBackup:
                            BackupFuctionType = BackupFuctionViewType.BackupDiskOrPartition;
                            Messenger.Default.Send(id, MsgType.BackupMainPageToDiskOrPartitionBackupAscertain);
                            break;
                        case BackupTaskType.UserImpartBackup:
                            break;
                    }
                }
            }
            else
            {
                IsExpanded = false;
            }
        }

        /// <summary>
        /// 开始创建任务
        /// </summary>
        /// <param name="backup_type">任务类型</param>
        private void StartConfigureBackupTask(object backup_type)
        {
            // On the first backup run only, the chosen button is reported once and the flag is
            // cleared. For example, "BackupSystem" reports "OSBackup", and any unrecognised
            // parameter reports "Null".
            if (AppConfigHelper.Instance.IsFirstExcutingBackUp == true)
            {
                string select = "Null";
                switch (backup_type.ToString())
                {
                    case "BackupFiles":
                        select = "FileBackup";
                        break;
                    case "BackupSystem":
                        select = "OSBackup";
                        break;
                    case "BackupDiskOrPartition":
                        select = "PartBackup";
                        break;
                }
                GAHelper.SendGAReport(GACategory.FirstRun, GAction.FirstRunBackupSelect, select);
                AppConfigHelper.Instance.IsFirstExcutingBackUp = false;
            }

            // Each branch reports the type, switches the view, then lets AddBackupTask either
            // retype the pending task or add a new one. The selected id is read afterwards; in the
            // pending case it is the task that was just retyped. It goes to that type's page on
            // the non-Ascertain token, and nothing is sent when the id is empty.
            if (backup_type.ToString() == "BackupFiles")
            {
                GAHelper.SendGAReport(GACategory.DataBackup, GAction.TypeOfBackup, "File");
                BackupFuctionType = BackupFuctionViewType.BackupFiles;
                AddBackupTask(BackupTaskType.FilesBackup);

                string id = BackupTaskManager.Instance.GetIsSelectedBackupTaskID();
                if (!string.IsNullOrEmpty(id))
                {
                    Messenger.Default.Send(id, MsgType.BackupMainPageToFilesBackup);
                }
            }
            else if (backup_type.ToString() == "BackupSystem")
            {
                GAHelper.SendGAReport(GACategory.DataBackup, GAction.TypeOfBackup, "OS");
                BackupFuctionType = BackupFuctionViewType.BackupSystem;
                AddBackupTask(BackupTaskType.SystemBackup);

                string id = BackupTaskManager.Instance.GetIsSelectedBackupTaskID();
                if (!string.IsNullOrEmpty(id))
                {
                    Messenger.Default.Send(id, MsgType.BackupMainPageToSystemBackup);
                }
            }
            else if (backup_type.ToString() == "BackupDiskOrPartition")
            {
                GAHelper.SendGAReport(GACategory.DataBackup, GAction.TypeOfBackup, "Partition");
                BackupFuctionType = BackupFuctionViewType.BackupDiskOrPartition;
                AddBackupTask(BackupTaskType.DiskOrPartitionBackup);

                string id = BackupTaskManager.Instance.GetIsSelectedBackupTaskID();
                if (!string.IsNullOrEmpty(id))
                {
                    Messenger.Default.Send(id, MsgType.BackupMainPageToDiskOrPartitionBackup);
                }
            }
        }


        /// <summary>
        ///增加任务
        /// </summary>
        private void AddBackupTask()
        {
            // A pending unconfigured task makes the user confirm before a new blank task is added.
            // Cancelling changes nothing. Without a pending task, a blank None task is added at
            // once and the view returns to the start.
            if (BackupTaskManager.Instance.HasNotConfigureBackupTaskData())
            {
                // The pending task is taken to be the selected one, so its type comes from the
                // selected id.
                var third = BackupTaskManager.Instance.GetIsSelectedBackupTaskType(BackupTaskManager.Instance.GetIsSelectedBackupTaskID());

                // Maps the pending type to a report label; for example, a pending SystemBackup
                // reports "OS". None and UserImpartBackup keep "None".
                string returnBackupType = "None";
                switch (third)
                {
                    case BackupTaskType.FilesBackup:
                        returnBackupType = "File";
                        break;
                    case BackupTaskType.SystemBackup:
                        returnBackupType = "OS";
                        break;
                    case BackupTaskType.DiskOrPartitionBackup:
                        returnBackupType = "Partition";
                        break;
                    case BackupTaskType.None:
                        break;
                    case BackupTaskType.UserImpartBackup:
                        break;
                }

                GAHelper.SendGAReport(GACategory.ReturnToBackup, GAction.WillReturnBackupType, returnBackupType);
                // The new blank task is only added when ShowDialog returns true for the confirm
                // button.
                if (DialogHelper.ShowDialog(LanguageHelper.GetString("Backup_NotComplateConfiduraNewCreate_DialogContetText"), LanguageHelper.GetString("Backup_Confirm_Btn"), LanguageHelper.GetString("Backup_Cacnel_Btn"), MessageIcon.None, false))
                {
                    BackupTaskManager.Instance.AddNewBackupTask(BackupTaskType.None);

                    // Label1 carries the pending task's type and Label2 records that the user
                    // chose a new backup over returning to it.
                    Dictionary<string, string> result = new Dictionary<string, string>()
                    {
                    { "Label1",$"{returnBackupType}" },
                    { "Label2",$"NewBackup" },
                    };
                    GAHelper.SendMultiGAReport(GACategory.BeforeBackup, GAction.ReturnBackupType, result);

                    BackupFuctionType = BackupFuctionViewType.None;
                }
            }
            else
            {
                BackupTaskManager.Instance.AddNewBackupTask(BackupTaskType.None);
                BackupFuctionType = BackupFuctionViewType.None;
            }
        }

        /// <summary>
        /// 导入备份文件
        /// </summary>
        private void ImpartBackupFile()
        {
            try
            {
                // While a type preview is outstanding, further import clicks do nothing.
                if (_isBackupTypeParsing)
                    return;

                // A pending task must be given up before importing. On the Exit choice it is
                // removed and the other tasks are re-enabled, then the picker opens. Declining
                // abandons the import.
                if (BackupTaskManager.Instance.HasNotConfigureBackupTaskData())
                {
                    if (DialogHelper.ShowDialog(LanguageHelper.GetString("Backup_NotComplateConfiduraLeave_DialogContetText"),
                        LanguageHelper.GetString("Backup_Exit_Btn"), LanguageHelper.GetString("Backup_Cacnel_Btn"), MessageIcon.None, false))
                    {
                        BackupTaskManager.Instance.RemoveNotConfigureBackupTask();
                        BackupTaskManager.Instance.EnableAllBackupTask();

                        ShowDialogChooseBackupFileImpart();
                    }
                }
                else
                {
                    ShowDialogChooseBackupFileImpart();
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and not rethrown, so the command never fails in the
                // view.
                LoggerHelper.Log.Error(ex);
            }
        }

        /// <summary>
        /// 弹出选择备份文件对话框
        /// </summary>
        private void ShowDialogChooseBackupFileImpart()
        {
            // Cleared first, so a cancelled picker leaves it empty and the import stops below.
            _impartBackupFilePath = string.Empty;
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                ofd.Multiselect = false;
                ofd.CheckFileExists = true;
                ofd.CheckPathExists = true;
                // Only .bk files are listed, and Multiselect is off, so FileName is the single
                // chosen path.
                ofd.Filter = "BK(*.bk)|*.bk";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    _impartBackupFilePath = ofd.FileName;
                }
                else
                {
                    _impartBackupFilePath = string.Empty;
                }
            }

            if (!string.IsNullOrEmpty(_impartBackupFilePath))
            {
                // Paths of 260 characters or more get a tip and no request is sent; for example, a
                // 259-character path goes on.
                if (_impartBackupFilePath.Length >= 260)
                {
                    DialogHelper.ShowDialog(LanguageHelper.GetString("Backup_BackupPathTooLong_TipDialogText"), LanguageHelper.GetString("Backup_Ok_Btn"));
                    return;
                }


                //注册监听
                Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore, (obj) =>
                {
                    BackupTypeMessage(obj);
                }, true);


                // The reply subscription above is made before Start runs below, so the answer
                // cannot arrive with no listener. BackupTypeMessage then filters it by request
                // command and status.
                BackupFileTypePreviewSendInfo previewPath = new BackupFileTypePreviewSendInfo
                {
                    Backup_file_path = _impartBackupFilePath
                };
                // This JSON is only used to work out Data_size as its byte count in
                // Encoding.Default; the request carries the object itself in Data.
                string sendBsnInfoStr = SerializableHelper.SerializeJsonCaseName(previewPath);
                // Set before the request is sent. While it is true, ImpartBackupFile returns at
                // once, so a second import cannot start another preview. It is cleared by an error
                // reply, by a None, Disk, Files or System reply, by an exception in BackupTypeMessage,
                // and in CancelCurrOperate.
                _isBackupTypeParsing = true;

                BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo> sendImpartInfo = new BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo>()
                {
                    Request_cmd = (int)RequestCmdType.BackupFileTypePreview,
                    Control_cmd = ControlCmdType.Start,
                    Module_id = ModuleIdType.BackUpAndRestore,
                    Has_data = true,
                    Data_size = Encoding.Default.GetByteCount(sendBsnInfoStr),
                    Data = previewPath
                };
                // Sends the preview request. The answer is expected as a
                // BaseLibCommunicationInfo<string> on the BackUpAndRestore token registered above.
                NamePipeBaseLibrary.Instance.Start(sendImpartInfo);

                // The listening started here is ended by StopListenProcess in BackupTypeMessage or
                // CancelCurrOperate.
                StartListenProcess(3000);
            }
        }

        /// <summary>
        /// 增加备份任务
        /// </summary>
        private void AddBackupTask(BackupTaskType taskType)
        {
            // Typing a task always expands the list and records when a type was chosen before the
            // configuration time is reported. A pending task is retyped and renamed in place, so
            // no second unconfigured task appears. Without one, a new task of that type is added.
            if (!IsExpanded)
                IsExpanded = true;

            GAUserBackUpOperation.SelectBackUpTypeTime = DateTime.Now;

            GAUserBackUpOperation.SendConfigTime();
            if (BackupTaskManager.Instance.HasNotConfigureBackupTaskData())
            {
                string notConfigId = BackupTaskManager.Instance.GetIsSelectedBackupTaskID();
                // An empty selected id leaves the pending task untouched.
                if (!string.IsNullOrEmpty(notConfigId))
                {
                    BackupTaskManager.Instance.UpdateBackupTaskData(notConfigId, (bt) =>
                    {
                        bt.BackupTask_Type = taskType;
                    });
                    BackupTaskManager.Instance.UpdateBackupTaskName(notConfigId, taskType);
                }
            }
            else
            {
                // Set before the task is added, so a SelectedChanged call caused by the new task
                // does not re-route the view that StartConfigureBackupTask has already chosen.
                _isBackupTypeBtnAdd = true;
                BackupTaskManager.Instance.AddNewBackupTask(taskType);
            }
        }

        /// <summary>
        /// 还原备份
        /// </summary>
        private void RestoreBackup()
        {
            // Reports entry to restore from the home buttons, and also a first-run restore click
            // when there are no tasks. After the same pending-task check as import, it opens the
            // restore dialog in Default mode.
            GAHelper.SendGAReport(GACategory.BackupRestore, GAction.IntoRestore, "Home");

            // `?.Any() == true` is false for both a null and an empty list, so a null list also
            // counts as having no tasks.
            if (!(BackupTaskManager.Instance.BackupTasks?.Any() == true))
            {
                GAHelper.SendGAReport(GACategory.FirstRun, GAction.FirstClickRestore, "Null");
            }

            if (BackupTaskManager.Instance.HasNotConfigureBackupTaskData())
            {
                // Here the dialog buttons are Exit and Ok. Only a true result discards the pending
                // task and opens the restore dialog; otherwise nothing happens.
                if (DialogHelper.ShowDialog(LanguageHelper.GetString("Backup_NotComplateConfiduraLeave_DialogContetText"),
                    LanguageHelper.GetString("Backup_Exit_Btn"), LanguageHelper.GetString("Backup_Ok_Btn"), MessageIcon.None, false))
                {
                    BackupTaskManager.Instance.RemoveNotConfigureBackupTask();
                    BackupTaskManager.Instance.EnableAllBackupTask();
                    DialogHelper.ShowBackupRestoreImpartDialog(BackupRestoreInvokeType.Default);
                }
            }
            else
            {
                DialogHelper.ShowBackupRestoreImpartDialog(BackupRestoreInvokeType.Default);
            }
        }

        /// <summary>
        /// 选项卡改变
        /// </summary>
        /// <param name="backuptask">任务</param>
        private void SelectedChanged(object backuptask)
        {
            try
            {
                if (_isBackupTypeBtnAdd)
                    return;

                // A null selection returns to the starting view. A non-null item that is not a
                // BackupTaskData changes nothing.
                if (backuptask!=null)
                {
                    // 打开任务
                    if (backuptask is BackupTaskData BackTaskData)
                    {
                        // The type is looked up in the manager by the item's guid rather than read
                        // from the item, so the manager's record decides the view.
                        switch (BackupTaskManager.Instance.GetIsSelectedBackupTaskType(BackTaskData.BackupTask_Guid))
                        {
                            //表明该任务类型是备份文件直接导入
                            case BackupTaskType.UserImpartBackup:
                                break;
                            case BackupTaskType.None:
                                BackupFuctionType = BackupFuctionViewType.None;
                                break;
                            case BackupTaskType.SystemBackup:
                                BackupFuctionType = BackupFuctionViewType.BackupSystem;
                                Messenger.Default.Send(BackTaskData.BackupTask_Guid, MsgType.BackupMainPageToSystemBackupAscertain);
                                break;
                            case BackupTaskType.FilesBackup:
                                BackupFuctionType = BackupFuctionViewType.BackupFiles;
                                Messenger.Default.Send(BackTaskData.BackupTask_Guid, MsgType.BackupMainPageToFilesBackupAscertain);
                                break;
                            case BackupTaskType.DiskOrPartitionBackup:
                                BackupFuctionType = BackupFuctionViewType.BackupDiskOrPartition;
                                Messenger.Default.Send(BackTaskData.BackupTask_Guid, MsgType.BackupMainPageToDiskOrPartitionBackupAscertain);
                                break;
                        }

                    }
                }
                else
                {
                    // 回到begin
                    BackupFuctionType = BackupFuctionViewType.None;
                }
            }
            catch
            {
            }
            finally
            {
                // Runs on the early return, after routing and after a swallowed exception, so the
                // flag from AddBackupTask never outlives one selection change.
                _isBackupTypeBtnAdd = false;
            }
        }

        /// <summary>
        /// 开始备份
        /// </summary>
        /// <param name="backuptask">任务</param>
        private void StartBackupCommand(object backuptask)
        {
            // Unlike selection, this routes by the item's own BackupTask_Type field and sends the
            // guid on the Backingup tokens instead of the Ascertain ones. UserImpartBackup changes
            // nothing.
            if (backuptask is BackupTaskData BackTaskData)
            {

                switch (BackTaskData.BackupTask_Type)
                {
                    //表明该任务类型是备份文件直接导入
                    case BackupTaskType.UserImpartBackup:
                        break;
                    case BackupTaskType.None:
                        BackupFuctionType = BackupFuctionViewType.None;
                        break;
                    case BackupTaskType.SystemBackup:
                        BackupFuctionType = BackupFuctionViewType.BackupSystem;
                        Messenger.Default.Send(BackTaskData.BackupTask_Guid, MsgType.BackupMainPageToSystemBackingup);
                        break;
                    case BackupTaskType.FilesBackup:
                        BackupFuctionType = BackupFuctionViewType.BackupFiles;
                        Messenger.Default.Send(BackTaskData.BackupTask_Guid, MsgType.BackupMainPageToFilesBackingup);
                        break;
                    case BackupTaskType.DiskOrPartitionBackup:
                        BackupFuctionType = BackupFuctionViewType.BackupDiskOrPartition;
                        Messenger.Default.Send(BackTaskData.BackupTask_Guid, MsgType.BackupMainPageToDiskOrPartitionBackingup);
                        break;
                }
            }
        }

        /// <summary>
        /// 开始还原备份
        /// </summary>
        /// <param name="backuptask"></param>
        private void StartRestoreBackupCommand(object backuptask)
        {
            // Restore from a task item is reported as "Right" and opens the restore dialog in
            // RestoreBackup mode for that task's guid.
            if (backuptask is BackupTaskData BackTaskData)
            {
                GAHelper.SendGAReport(GACategory.BackupRestore, GAction.IntoRestore, "Right");
                DialogHelper.ShowBackupRestoreImpartDialog(BackupRestoreInvokeType.RestoreBackup, BackTaskData.BackupTask_Guid);
            }
        }

        /// <summary>
        /// 删除备份任务
        /// </summary>
        /// <param name="backuptask"></param>
        private void DeleteBackupTaskCommand(object backuptask)
        {
            if (backuptask is BackupTaskData BackTaskData)
            {
                // The count is read after the delete dialog call returns, and the view goes back
                // to the starting buttons only when no tasks remain.
                DialogHelper.ShowBackupTaskDeleteTipDialog(BackTaskData.BackupTask_Guid, LanguageHelper.GetString("Backup_RightDeleteBackupTask_TipDialogText"));

                if (BackupTaskManager.Instance.BackupTasks.Count() == 0)
                {
                    BackupFuctionType = BackupFuctionViewType.None;
                }                
            }
        }

        /// <summary>
        /// 导入备份文件进去还原备份框
        /// </summary>
        private void ImpartBackupGotoRestore()
        {
            // Reached through the ImpartBackupShowRestoreBackupDialog message that
            // BackupTypeMessage sends for Disk, Files and System replies. It passes the path saved
            // by the file picker.
            DialogHelper.ShowBackupRestoreImpartDialog(BackupRestoreInvokeType.ImpartBackupFile, _impartBackupFilePath);
        }

        private void ShowNotThisAppBackupMsg()
        {
            // Opened with ShowDialogAsync, with one Yes button and the error icon.
            DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_AddFailed_BackupNotThisAppBakcp_DialogText"), LanguageHelper.GetString("Btn_Yes"), null, MessageIcon.Error);
        }

        #region interaction
        /// <summary>
        /// Handles every message on the BackUpAndRestore token while an import is waiting. Only
        /// finished BackupFileTypePreview replies are acted on. An error code tears the import down
        /// and reports "Fail". A success reply's Data JSON is parsed, and once it yields an object,
        /// listening stops, "Succ" is reported with the type and path, and the type decides the
        /// next dialog.
        /// </summary>
        private void BackupTypeMessage(BaseLibCommunicationInfo<string> obj)
        {
            /*此函数从导入备份文件选择文件获取备份类型处返回给从而调进入还原备份流程的函数*/
            /* Backup_type:
             * None 备份文件不是该软件备份
             * Disk 整盘备份
             * Files 文件备份
             * System 系统备份*/

            //在此界面监听BackupFileTypePreview给的指令
            try
            {
                if (obj.Request_cmd != (int)RequestCmdType.BackupFileTypePreview)
                    return;

                // Replies that are not yet Finish are ignored, so the subscription stays until the
                // final reply.
                if (obj.Status != StatusType.Finish)
                    return;

                if (obj.Error_code != ErrorCode.Success)
                {
                    _logger.Info($"Error_code is not None:{obj.Error_code}");
                    StopListenProcess();
                    Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore);
                    Messenger.Default.Send(MsgType.ShowBackupISnotThisAppBackupDialog, MsgType.ShowBackupISnotThisAppBackupDialog);
                    _isBackupTypeParsing = false;
                    GAUserBackUpOperation.SendClickImportInRestore("Fail", "Home", "Null", "Null");
                }
                else
                {
                    // NullValueHandling.Ignore leaves a property at its default when the JSON
                    // holds null, instead of assigning null to it.
                    BackupFileTypePreviewReceiveInfo receiveInfo = JsonConvert.DeserializeObject<BackupFileTypePreviewReceiveInfo>(obj.Data, new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore,
                    });
                    // When Data parses to null, nothing is stopped or cleared here and the
                    // subscription stays in place.
                    if (receiveInfo != null)
                    {
                        StopListenProcess();

                        GAUserBackUpOperation.SendClickImportInRestore("Succ", "Home", $"{receiveInfo.Backup_type}", _impartBackupFilePath);


                        // Disk, Files and System lead to the same result, the restore dialog
                        // through ImpartBackupShowRestoreBackupDialog. None means the file is not
                        // one of this application's backups and shows the error instead. Each of
                        // these cases unregisters first, so later replies are not handled again.
                        switch (receiveInfo.Backup_type)
                        {
                            case BackupType.None:
                                Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore);
                                Messenger.Default.Send(MsgType.ShowBackupISnotThisAppBackupDialog, MsgType.ShowBackupISnotThisAppBackupDialog);
                                _isBackupTypeParsing = false;
                                break;
                            case BackupType.Disk:
                                //发送消息给备份主界面弹框
                                Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore);
                                Messenger.Default.Send(MsgType.ImpartBackupShowRestoreBackupDialog, MsgType.ImpartBackupShowRestoreBackupDialog);
                                _isBackupTypeParsing = false;
                                break;
                            case BackupType.Files:

                                _isBackupTypeParsing = false;
                                Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore);
                                Messenger.Default.Send(MsgType.ImpartBackupShowRestoreBackupDialog, MsgType.ImpartBackupShowRestoreBackupDialog);
                                break;
                            case BackupType.System:

                                Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore);
                                Messenger.Default.Send(MsgType.ImpartBackupShowRestoreBackupDialog, MsgType.ImpartBackupShowRestoreBackupDialog);
                                _isBackupTypeParsing = false;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Clearing the flag lets the user start another import after a failed parse or
                // handler error.
                _isBackupTypeParsing = false;
                _logger.Error(ex, ex.Message);
            }
        }
        #endregion

       
        /// <summary>
        /// 返回主界面
        /// </summary>
        /// <param name="operateType"></param>
        protected override void OnBackToMain(OperateType operateType)
        {
            // Going back to any operation other than DataBackup discards a pending unconfigured
            // task, re-enables the remaining tasks and sets NamedPipeClient's IsExcuting to false.
            // Returning to DataBackup keeps the pending task.
            base.OnBackToMain(operateType);
            if (operateType != OperateType.DataBackup)
            {
                if (BackupTaskManager.Instance.HasNotConfigureBackupTaskData())
                {
                    BackupTaskManager.Instance.RemoveNotConfigureBackupTask();
                    BackupTaskManager.Instance.EnableAllBackupTask();
                    NamedPipeClient.Instance.IsExcuting = false;
                }
            }
        }
    }
}
