/*
 * Backs a dialog that lists backup tasks and each task's successful backup files, and lets the
 * user import a .bk file, delete, restore, open the folder of, or relocate a missing backup file.
 * Task data comes from BackupTaskManager, with an extra "all" entry added at the top; the selected
 * task GUID decides which documents fill BackupSuccessDocumentList. Importing and relocating both
 * pick a file, send a type-preview request with code 20 through NamePipeBaseLibrary, and handle
 * the reply in BackupRestoreMessage, which the constructor registers with the Messenger. The
 * picked path, the _isImpartBackupFiles and _isBackupTypeParsing flags, and
 * _currentOperateSuccessBackup carry state from the request to its reply. The Messenger
 * registration is removed when the page unloads.
 */
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Managers;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Dialogs
{
    public class BackupTaskManageVM : PageVMBase
    {
        /// <summary>
        /// Raised just before the restore dialog is opened, so the host can close this dialog
        /// first.
        /// </summary>
        public event EventHandler CloseRequested;


        /// <summary>
        /// A new GUID for each instance that marks the synthetic "all tasks" entry.
        /// UpdateBackupSuccessDocumentList compares the selection against it to decide whether to
        /// merge every task's documents.
        /// </summary>
        private string _allBackupTaskGuid = string.Empty;
        /// <summary>
        /// The setter raises a change notification only when a different list reference is
        /// assigned. In-place Insert and Add calls on the existing list do not raise one.
        /// </summary>
        public List<BackupTaskData> BackupTaskNameList
        {
            get => _backupTaskNameList;
            set
            {
                if (_backupTaskNameList != value)
                {
                    _backupTaskNameList = value;
                    RaisePropertyChanged(nameof(BackupTaskNameList));
                }
            }
        }

        /// <summary>
        /// UpdateBackupSuccessDocumentList always assigns a new list, so every refresh passes the
        /// reference check and notifies the view.
        /// </summary>
        public List<BackupSuccessDocument> BackupSuccessDocumentList
        {
            get => _backupSuccessDocumentList;
            set
            {
                if (_backupSuccessDocumentList != value)
                {
                    _backupSuccessDocumentList = value;
                    RaisePropertyChanged(nameof(BackupSuccessDocumentList));
                }
            }
        }

        /// <summary>
        /// Holds the BackupTask_Guid of the selected entry. Assigning a different value rebuilds
        /// the document list. Assigning the current value does nothing, including no refresh.
        /// </summary>
        public string SelectBackupValue
        {
            get => _selectBackupValue;
            set
            {
                if (_selectBackupValue != value)
                {
                    _selectBackupValue = value;

                    // The analytics report is sent only for a non-null selection.
                    if (value != null)
                        GAHelper.SendGAReport(GACategory.Page_BackupManage, GAction.ChangeBackup, "Null");

                    RaisePropertyChanged(nameof(SelectBackupValue));
                    // Runs after the notification, so the selection is already stored when the
                    // document list is rebuilt from it.
                    UpdateBackupSuccessDocumentList();
                }
            }
        }

        /// <summary>
        /// Written by both file pickers and read later by the reply handler, so it must still hold
        /// the picked path when the pipe reply arrives.
        /// </summary>
        private string _impartBackupFilePath = string.Empty;
        private List<BackupTaskData> _backupTaskNameList = new List<BackupTaskData>();
        private List<BackupSuccessDocument> _backupSuccessDocumentList = new List<BackupSuccessDocument>();

        /// <summary>
        /// The Messenger registration comes before initialisation. It only receives messages sent
        /// with the ModuleIdType.BackUpAndRestore token.
        /// </summary>
        public BackupTaskManageVM(string backtask_guid)
        {
            Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore, obj =>
            {
                BackupRestoreMessage(obj);
            }, true);
            BackupTaskManageInit(backtask_guid);
        }



        /// <summary>
        /// Builds the task list with the "all" entry first, then picks the initial selection. Any
        /// exception is logged and the dialog keeps whatever was loaded up to that point.
        /// </summary>
        private void BackupTaskManageInit(string backtask_guid)
        {
            try
            {
                // ToList makes a separate list, so inserting the "all" entry does not change the
                // manager's own collection.
                BackupTaskNameList = BackupTaskManager.Instance.BackupTasks.ToList();
                _allBackupTaskGuid = Guid.NewGuid().ToString();
                BackupTaskData addALLBackupTaskItem = new BackupTaskData()
                {
                    BackupTask_Guid = _allBackupTaskGuid,
                    BackupTask_Name = LanguageHelper.GetString("Backup_All_Text"),
                    BackupTask_Type = BackupTaskType.None
                };
                // Index 0 puts "all" at the top. The property was just assigned, so the view
                // already received the reference that this insert modifies.
                BackupTaskNameList.Insert(0, addALLBackupTaskItem);

                // Falls back to "all" when the requested GUID is empty or not in the list. For
                // example, a deleted task's GUID opens the dialog on the merged view.
                if (!string.IsNullOrEmpty(backtask_guid) && BackupTaskNameList.FirstOrDefault(e => e.BackupTask_Guid == backtask_guid) != null)
                    SelectBackupValue = backtask_guid;
                else
                    SelectBackupValue = addALLBackupTaskItem.BackupTask_Guid;
            }
            catch (Exception ex)
            {
                _logger.Info("BackupTaskManageInit Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Called after an import creates a task. An unlisted task is fetched from the manager and
        /// appended. A listed one has its document collection replaced with the manager's current
        /// one. The task is then selected.
        /// </summary>
        private void AddBackupTaskManageDate(string backtask_guid)
        {
            try
            {
                if (BackupTaskNameList.FirstOrDefault(e => e.BackupTask_Guid == backtask_guid) == null)
                {
                    BackupTaskData backupTask = BackupTaskManager.Instance.GetBackupTaskDataIsID(backtask_guid);
                    if (backupTask != null)
                        BackupTaskNameList.Add(backupTask);
                }
                else
                {
                    BackupTaskData backupTask = BackupTaskManager.Instance.GetBackupTaskDataIsID(backtask_guid);
                    if (backupTask != null)
                        BackupTaskNameList.FirstOrDefault(e => e.BackupTask_Guid == backtask_guid).BackupSuccessDocuments = backupTask.BackupSuccessDocuments;
                }

                // The selection changes only when the task is in the list, whether it was appended
                // above or already there.
                if (BackupTaskNameList.FirstOrDefault(e => e.BackupTask_Guid == backtask_guid) != null)
                    SelectBackupValue = backtask_guid;
                // Called explicitly because the SelectBackupValue setter skips its refresh when
                // the GUID was already selected.
                UpdateBackupSuccessDocumentList();
            }
            catch (Exception ex)
            {
                _logger.Info("UpdateBackupTaskManageDate Error:" + ex.Message);
            }
        }


        /// <summary>
        /// Removes the document from its in-memory task, refreshes the view, and writes a deletion
        /// log entry. It does not touch the manager's store; callers remove the record there first.
        /// </summary>
        private void RemoveBackupTaskManageDate(BackupSuccessDocument successDocument)
        {
            try
            {
                BackupTaskData task = BackupTaskNameList.FirstOrDefault(e => e.BackupTask_Guid == successDocument.BackupTask_Guid);
                if (task != null)
                    task.BackupSuccessDocuments.Remove(successDocument);

                UpdateBackupSuccessDocumentList();

                // The log records size 0 when the file no longer exists on disk.
                long fileSize = 0;
                if (File.Exists(successDocument.BackupFile_Path))
                {
                    FileInfo fileInfo = new FileInfo(successDocument.BackupFile_Path);
                    fileSize = fileInfo.Length;
                }
                BackUpLogManager.Instance.AddDeleteBackupFileLog(successDocument.BackupTask_Guid, successDocument.BackupFile_Path, fileSize);
            }
            catch (Exception ex)
            {
                _logger.Info("RemoveBackupTaskManageDate Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Finds the document by Backup_Guid inside its owning task and sets its path, then
        /// refreshes the view. If either lookup fails, only the refresh happens.
        /// </summary>
        private void UpdateBackupTaskManageDate(BackupSuccessDocument successDocument, string backup_file_path)
        {
            try
            {
                BackupTaskData task = BackupTaskNameList.FirstOrDefault(e => e.BackupTask_Guid == successDocument.BackupTask_Guid);
                if (task != null)
                {
                    BackupSuccessDocument document = task.BackupSuccessDocuments.FirstOrDefault(a => a.Backup_Guid == successDocument.Backup_Guid);
                    if (document != null)
                    {
                        document.BackupFile_Path = backup_file_path;
                    }
                }
                UpdateBackupSuccessDocumentList();
            }
            catch (Exception ex)
            {
                _logger.Info("UpdateBackupTaskManageDate Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the visible documents from the current selection. It is called from the
        /// selection setter and after every add, remove or path change.
        /// </summary>
        private void UpdateBackupSuccessDocumentList()
        {
            if (SelectBackupValue == _allBackupTaskGuid)
            {
                List<BackupSuccessDocument> list = new List<BackupSuccessDocument>();
                // The "all" case concatenates the documents of every entry in the list.
                foreach (BackupTaskData task in BackupTaskNameList)
                {
                    list.AddRange(task.BackupSuccessDocuments);
                }
                // Newest first. For example, documents from two tasks finished at 10:00 and 09:00
                // are shown as 10:00 then 09:00, whichever task they came from.
                list = list.OrderByDescending(e => e.Backup_Success_Time).ToList();
                BackupSuccessDocumentList = list.ToList();
            }
            else
            {
                // A specific task's documents are copied in stored order. A selection that matches
                // no task gives an empty list.
                BackupTaskData task = BackupTaskNameList.FirstOrDefault(e => e.BackupTask_Guid == SelectBackupValue);
                if (task != null)
                    BackupSuccessDocumentList = task.BackupSuccessDocuments.ToList();
                else
                    BackupSuccessDocumentList = new List<BackupSuccessDocument>();
            }
        }

        /// <summary>
        /// Each read of a command property creates a new DelegateCommand around the handler.
        /// </summary>
        public DelegateCommand ExecuteBackupImpart
        {
            get
            {
                return new DelegateCommand(BackupImpart);
            }
        }

        /// <summary>
        /// The binding passes the row's BackupSuccessDocument as the command parameter. Anything
        /// else is ignored by the handler's cast.
        /// </summary>
        public DelegateCommand<object> ExecuteUpdateSuccessBackupFilePath
        {
            get
            {
                return new DelegateCommand<object>(ClickSuccessBackupFilePath);
            }
        }
        public DelegateCommand<object> ExecuteRestoreBackupFile
        {
            get
            {
                return new DelegateCommand<object>(RestoreBackupFile);
            }
        }

        public DelegateCommand ExecuteReturnToRestore
        {
            get
            {
                return new DelegateCommand(ReturnToRestore);
            }
        }

        public DelegateCommand<object> ExecuteDeleteSuccessBackupDocument
        {
            get
            {
                return new DelegateCommand<object>(DeleteSuccessBackupDocument);
            }
        }


        /// <summary>
        /// Unregisters so pipe replies for this module stop reaching this view model after the page
        /// is unloaded.
        /// </summary>
        protected override void OnPageUnLoaded()
        {
            base.OnPageUnLoaded();
            Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore);
        }

        /// <summary>
        /// True when the pending reply belongs to a new import, false when it belongs to relocating
        /// a missing file.
        /// </summary>
        private bool _isImpartBackupFiles = false;
        /// <summary>
        /// Set while a type-preview request is outstanding. Import, restore and open-folder return
        /// early while it is true. It is cleared in BackupRestoreMessage.
        /// </summary>
        private bool _isBackupTypeParsing = false;
        /// <summary>
        /// Backing field for SelectBackupValue; null until initialisation selects an entry.
        /// </summary>
        private string _selectBackupValue;

        /// <summary>
        /// 导入备份文件
        /// </summary>
        private void BackupImpart()
        {
            // Ignores a second import while a previous file is still being checked.
            if (_isBackupTypeParsing)
                return;

            // Cleared first so a cancelled dialog cannot leave the previous path in place.
            _impartBackupFilePath = String.Empty;
            using (OpenFileDialog fileDialog = new OpenFileDialog())
            {
                fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                fileDialog.Multiselect = false;
                fileDialog.CheckFileExists = true;
                fileDialog.CheckPathExists = true;
                fileDialog.Filter = "BK(*.bk)|*.bk";
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    _impartBackupFilePath = fileDialog.FileName;
                }
                else
                {
                    _impartBackupFilePath = String.Empty;
                }
            }

            if (string.IsNullOrEmpty(_impartBackupFilePath))
                return;

            // Paths of 260 characters or more are refused with a warning, and no request is sent.
            if (_impartBackupFilePath.Length >= 260)
            {
                DialogHelper.ShowDialog(LanguageHelper.GetString("Backup_BackupPathTooLong_TipDialogText"), LanguageHelper.GetString("Backup_Ok_Btn"), null, MessageIcon.Warn, isCloseOnClickingOK: true);
                return;
            }
            // Set before sending so the reply handler treats the result as a new import.
            _isImpartBackupFiles = true;

            // Sends synchronously, using the default.
            StartExecuteGetBackupFileType(_impartBackupFilePath);
        }

        /// <summary>
        /// 返回到恢复窗口
        /// </summary>
        private void ReturnToRestore()
        {
            // Closes this dialog first, then opens the restore dialog in its default mode with no
            // preselected backup.
            CloseRequested?.Invoke(this, EventArgs.Empty);

            DialogHelper.ShowBackupRestoreImpartDialog(BackupRestoreInvokeType.Default, null);
        }

        /// <summary>
        /// 删除这个备份文件
        /// </summary>
        private void DeleteSuccessBackupDocument(object obj)
        {
            BackupSuccessDocument successBackup = obj as BackupSuccessDocument;
            if (successBackup != null)
            {
                // The store record is removed before the in-memory list and the log are updated,
                // and only after the user confirms.
                if (DialogHelper.ShowBackupTaskDeleteTipDialog(successBackup.Backup_Guid, LanguageHelper.GetString("Backup_ConfirmDelete_BackupTask_Dialog_Text"), true))
                {
                    BackupTaskManager.Instance.RemoveBackupSuccessDocument(successBackup.Backup_Guid);
                    RemoveBackupTaskManageDate(successBackup);
                }
            }
        }

        /// <summary>
        /// 恢复备份文件
        /// </summary>
        /// <param name="obj"></param>
        private void RestoreBackupFile(object obj)
        {
            // Restoring is blocked while a type check is pending.
            if (_isBackupTypeParsing)
                return;

            BackupSuccessDocument successBackup = obj as BackupSuccessDocument;
            if (successBackup != null)
            {
                if (File.Exists(successBackup.BackupFile_Path))
                {
                    // When the file exists, this dialog closes and the restore dialog opens in
                    // ManageToRestore mode for this backup's GUID.
                    CloseRequested?.Invoke(this, EventArgs.Empty);

                    DialogHelper.ShowBackupRestoreImpartDialog(BackupRestoreInvokeType.ManageToRestore, successBackup.Backup_Guid);
                }
                else
                {
                    // Reports the drive root of the missing path, or an empty string when no root
                    // is returned, and then offers relocation.
                    GAHelper.SendGAReport(GACategory.Page_BackupManage, GAction.BackupNoExist, PathHelper.GetPathRoot(successBackup.BackupFile_Path) ?? "");
                    SuccessBackupFileNotExistsInteract(successBackup);
                }
            }
        }

        /// <summary>
        /// 打开备份文件目录
        /// </summary>
        /// <param name="obj"></param>
        private void ClickSuccessBackupFilePath(object obj)
        {
            // Opening the folder is blocked while a type check is pending.
            if (_isBackupTypeParsing)
                return;

            BackupSuccessDocument successBackup = obj as BackupSuccessDocument;
            if (successBackup != null)
            {
                if (File.Exists(successBackup.BackupFile_Path))
                {
                    // Explorer opens the folder that contains the backup file, not the file
                    // itself.
                    string directoryPath = Path.GetDirectoryName(successBackup.BackupFile_Path);
                    ProcessStartInfo psi = new ProcessStartInfo()
                    {
                        FileName = "explorer.exe",
                        Arguments = directoryPath,
                        UseShellExecute = true
                    };
                    try
                    {
                        Process.Start(psi);
                    }
                    catch (Exception ex)
                    {
                        // A failed process start is only logged, and no message is shown.
                        _logger.Info("Open directoryPath Error:" + ex.Message);
                    }
                }
                else
                {
                    // A missing file leads to the same relocate-or-remove prompt used by restore.
                    SuccessBackupFileNotExistsInteract(successBackup);
                }
            }
        }
        /// <summary>
        /// 出现备份文件不存在的时候交互
        /// </summary>
        private void SuccessBackupFileNotExistsInteract(BackupSuccessDocument successDocument)
        {
            if (DialogHelper.ShowDialog(LanguageHelper.GetString("Backup_SuccessBackupPathNotExists_ExplainDialog_Text"), LanguageHelper.GetString("Backup_Yes_Text"), LanguageHelper.GetString("Backup_No_Text")))
            {

                _impartBackupFilePath = String.Empty;
                // Cleared so a stale document from an earlier relocation cannot be used if this
                // attempt stops early.
                _currentOperateSuccessBackup = null;
                using (OpenFileDialog fileDialog = new OpenFileDialog())
                {
                    fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    fileDialog.Multiselect = false;
                    fileDialog.CheckFileExists = true;
                    fileDialog.CheckPathExists = true;
                    fileDialog.Filter = "BK(*.bk)|*.bk";
                    if (fileDialog.ShowDialog() == DialogResult.OK)
                    {
                        _impartBackupFilePath = fileDialog.FileName;
                    }
                    else
                    {
                        _impartBackupFilePath = String.Empty;
                    }
                }
                if (string.IsNullOrEmpty(_impartBackupFilePath))
                {
                    // A cancelled picker is treated like answering No, so the record is dropped.
                    BackupTaskManager.Instance.RemoveBackupSuccessDocument(successDocument.Backup_Guid);
                    RemoveBackupTaskManageDate(successDocument);
                    return;
                }

                // The record is kept here; only the warning is shown.
                if (_impartBackupFilePath.Length >= 260)
                {
                    DialogHelper.ShowDialog(LanguageHelper.GetString("Backup_BackupPathTooLong_TipDialogText"), LanguageHelper.GetString("Backup_Ok_Btn"), null, MessageIcon.Warn, isCloseOnClickingOK: true);
                    return;
                }

                // Flag and target document are both set before sending, so the reply handler takes
                // the relocation branch with this record.
                _isImpartBackupFiles = false;
                _currentOperateSuccessBackup = successDocument;
                StartExecuteGetBackupFileType(_impartBackupFilePath);
            }
            else
            {
                BackupTaskManager.Instance.RemoveBackupSuccessDocument(successDocument.Backup_Guid);
                RemoveBackupTaskManageDate(successDocument);
            }
        }

        /// <summary>
        /// 开始扫描获取
        /// </summary>
        private void StartExecuteGetBackupFileType(string backup_file_path, bool isSyncExecute = true)
        {
            BackupFileTypePreviewSendInfo info = new BackupFileTypePreviewSendInfo
            {
                Backup_file_path = backup_file_path
            };
            string infoStr = SerializableHelper.SerializeJsonCaseName(info);
            _isBackupTypeParsing = true;
            BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo> baseLibCommunicationSendInfo = new BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo>
            {
                Request_cmd = 20,
                Control_cmd = ControlCmdType.Start,
                Module_id = ModuleIdType.BackUpAndRestore,
                Has_data = true,
                Data_size = System.Text.Encoding.Default.GetByteCount(infoStr),
                Data = info
            };

            if (isSyncExecute)
                NamePipeBaseLibrary.Instance.Start(baseLibCommunicationSendInfo);
            else
                Task.Run(() =>
                {
                    NamePipeBaseLibrary.Instance.Start(baseLibCommunicationSendInfo);
                });
        }

        /// <summary>
        /// Set only by the relocation path; it is the record whose file path the reply may replace.
        /// </summary>
        private BackupSuccessDocument _currentOperateSuccessBackup;

        /// <summary>
        /// Handles pipe messages for the backup module. Only request code 20 with Finish status is
        /// processed, and other messages return without changing state. A success reply is handled
        /// as an import or a relocation depending on _isImpartBackupFiles. An error reply clears
        /// both flags and tells the user the file is not a backup this app can use.
        /// </summary>
        private void BackupRestoreMessage(BaseLibCommunicationInfo<string> obj)
        {
            try
            {
                if (obj.Request_cmd == 20)
                {
                    if (obj.Status != StatusType.Finish)
                    {
                        return;
                    }
                    if (obj.Error_code == ErrorCode.Success)
                    {
                        // Null JSON fields are skipped during deserialization, so properties
                        // missing from the reply keep their defaults.
                        BackupFileTypePreviewReceiveInfo receiveInfo = JsonConvert.DeserializeObject<BackupFileTypePreviewReceiveInfo>(obj.Data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                        if (receiveInfo == null)
                        {
                            return;
                        }

                        // Import path: a Files, System or Disk backup becomes a new
                        // UserImpartBackup task with one success document at the picked path. That
                        // task is then added to the list and selected.
                        if (_isImpartBackupFiles)
                        {
                            GAUserBackUpOperation.SendClickImportInRestore("Succ", "Manage", String.Format("{0}", receiveInfo.Backup_type), _impartBackupFilePath);

                            switch (receiveInfo.Backup_type)
                            {
                                case BackupType.Files:
                                case BackupType.System:
                                case BackupType.Disk:
                                    // Runs on the UI thread because it changes the lists the view
                                    // is bound to.
                                    DispatcherHelper.SyncRunOnUI(() =>
                                    {
                                        try
                                        {
                                            string new_backup_guid = BackupTaskManager.Instance.AddNewBackupTask(BackupTaskType.UserImpartBackup);
                                            BackupTaskManager.Instance.AddBackupSuccessDocument(new_backup_guid, _impartBackupFilePath, "");
                                            AddBackupTaskManageDate(new_backup_guid);
                                        }
                                        catch (Exception ex)
                                        {
                                            _logger.Error(ex, ex.Message);
                                        }
                                    });
                                    break;
                                // Any other backup type adds nothing. The flags are still cleared
                                // below.
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            // A relocation reply with no target document just clears both flags.
                            if (_currentOperateSuccessBackup == null)
                            {
                                _isImpartBackupFiles = false;
                                _isBackupTypeParsing = false;
                                return;
                            }
                            // The task type of the record being relocated decides which file types
                            // are accepted. Its localized label is used in the mismatch warning.
                            BackupTaskType isSelectedBackupTaskType = BackupTaskManager.Instance.GetIsSelectedBackupTaskType(_currentOperateSuccessBackup.BackupTask_Guid);
                            string backupTaskType = "";
                            switch (isSelectedBackupTaskType)
                            {
                                case BackupTaskType.FilesBackup:
                                    backupTaskType = LanguageHelper.GetString("Backup_MainPage_FilesBackup_Text");
                                    break;
                                case BackupTaskType.SystemBackup:
                                    backupTaskType = LanguageHelper.GetString("Backup_MainPage_SystemBackup_Text");
                                    break;
                                case BackupTaskType.DiskOrPartitionBackup:
                                    backupTaskType = LanguageHelper.GetString("Backup_MainPage_DiskPartitionBackup_Btn");
                                    break;
                                default:
                                    backupTaskType = LanguageHelper.GetString("Backup_Backup_Text");
                                    break;
                            }
                            // A user-imported task accepts a file of any of the three types and
                            // just takes the new path. A task whose type differs from the file's
                            // type gets a warning naming the task type and stays unchanged. A
                            // matching type goes on to the GUID check. For example, a System
                            // backup picked for a FilesBackup record shows the warning with the
                            // files-backup label.
                            switch (receiveInfo.Backup_type)
                            {
                                case BackupType.Files:
                                    if (isSelectedBackupTaskType == BackupTaskType.UserImpartBackup)
                                    {
                                        DispatcherHelper.SyncRunOnUI(() =>
                                        {
                                            // The store is updated first, then the in-memory copy
                                            // and the view, so both hold the same path.
                                            BackupTaskManager.Instance.UpdateBackupSuccessDocument(_currentOperateSuccessBackup?.Backup_Guid, (bs) =>
                                            {
                                                bs.BackupFile_Path = _impartBackupFilePath;
                                            });
                                            UpdateBackupTaskManageDate(_currentOperateSuccessBackup, _impartBackupFilePath);
                                        });
                                    }
                                    else if (isSelectedBackupTaskType != BackupTaskType.FilesBackup)
                                    {
                                        DialogHelper.ShowDialogAsync(String.Format(LanguageHelper.GetString("BackupManager_ReplaceFliePathError_TipDialogText"), backupTaskType), LanguageHelper.GetString("Backup_Ok_Btn"), null, MessageIcon.Warn);
                                    }
                                    else
                                    {
                                        CheckUpdateSuccessBackupFilePath(_currentOperateSuccessBackup, receiveInfo.Backup_guid);
                                    }
                                    break;
                                case BackupType.System:
                                    if (isSelectedBackupTaskType == BackupTaskType.UserImpartBackup)
                                    {
                                        DispatcherHelper.SyncRunOnUI(() =>
                                        {
                                            BackupTaskManager.Instance.UpdateBackupSuccessDocument(_currentOperateSuccessBackup?.Backup_Guid, (bs) =>
                                            {
                                                bs.BackupFile_Path = _impartBackupFilePath;
                                            });
                                            UpdateBackupTaskManageDate(_currentOperateSuccessBackup, _impartBackupFilePath);
                                        });
                                    }
                                    else if (isSelectedBackupTaskType != BackupTaskType.SystemBackup)
                                    {
                                        DialogHelper.ShowDialogAsync(String.Format(LanguageHelper.GetString("BackupManager_ReplaceFliePathError_TipDialogText"), backupTaskType), LanguageHelper.GetString("Backup_Ok_Btn"), null, MessageIcon.Warn);
                                    }
                                    else
                                    {
                                        CheckUpdateSuccessBackupFilePath(_currentOperateSuccessBackup, receiveInfo.Backup_guid);
                                    }
                                    break;
                                case BackupType.Disk:
                                    if (isSelectedBackupTaskType == BackupTaskType.UserImpartBackup)
                                    {
                                        DispatcherHelper.SyncRunOnUI(() =>
                                        {
                                            BackupTaskManager.Instance.UpdateBackupSuccessDocument(_currentOperateSuccessBackup?.Backup_Guid, (bs) =>
                                            {
                                                bs.BackupFile_Path = _impartBackupFilePath;
                                            });
                                            UpdateBackupTaskManageDate(_currentOperateSuccessBackup, _impartBackupFilePath);
                                        });
                                    }
                                    else if (isSelectedBackupTaskType != BackupTaskType.DiskOrPartitionBackup)
                                    {
                                        DialogHelper.ShowDialogAsync(String.Format(LanguageHelper.GetString("BackupManager_ReplaceFliePathError_TipDialogText"), backupTaskType), LanguageHelper.GetString("Backup_Ok_Btn"), null, MessageIcon.Warn);
                                    }
                                    else
                                    {
                                        CheckUpdateSuccessBackupFilePath(_currentOperateSuccessBackup, receiveInfo.Backup_guid);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        // Both flags are cleared after every success reply, whichever branch ran.
                        _isImpartBackupFiles = false;
                        _isBackupTypeParsing = false;
                    }
                    else
                    {
                        _isImpartBackupFiles = false;
                        _isBackupTypeParsing = false;
                        // On an error reply, a failure report is sent with placeholder values.
                        GAUserBackUpOperation.SendClickImportInRestore("Fail", "Manage", "Null", "Null");
                        DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_AddFailed_BackupNotThisAppBakcp_DialogText"), LanguageHelper.GetString("Backup_Ok_Btn"), null, MessageIcon.Warn);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception clears only the parsing flag and is logged.
                _isBackupTypeParsing = false;
                _logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// 选择当前成功的备份不是导入文件的时候，检测备份任务改变备份文件路径
        /// </summary>
        /// <param name="successBackup"></param>
        /// <param name="new_backup_guid"></param>
        private void CheckUpdateSuccessBackupFilePath(BackupSuccessDocument successBackup, string new_backup_guid)
        {
            try
            {
                _logger.Info("new:" + new_backup_guid + ",old:" + successBackup?.Backup_Guid);
                if (!string.IsNullOrEmpty(successBackup?.Backup_Guid) && !string.IsNullOrEmpty(new_backup_guid) )
                {
                    if ( new_backup_guid == successBackup?.Backup_Guid)
                    {
                        // Only the file names are compared; the folders may differ.
                        if (Path.GetFileName(_impartBackupFilePath) != Path.GetFileName(successBackup?.BackupFile_Path))
                        {
                            string oldPath = _impartBackupFilePath;
                            // Keeps the picked folder but reuses the record's original file name.
                            string newPath = Path.Combine(Path.GetDirectoryName(_impartBackupFilePath), Path.GetFileName(successBackup?.BackupFile_Path));
                            try
                            {
                                File.Move(oldPath, newPath);
                                // If the renamed file ends up at the exact stored path, the record
                                // already points there, so no update is made.
                                if (newPath != successBackup?.BackupFile_Path)
                                {
                                    _logger.Info("New_Path And Old_Path Not Same");
                                    DispatcherHelper.SyncRunOnUI(() =>
                                    {
                                        BackupTaskManager.Instance.UpdateBackupSuccessDocument(successBackup?.Backup_Guid, (bs) =>
                                        {
                                            bs.BackupFile_Path = newPath;
                                        });
                                        UpdateBackupTaskManageDate(successBackup, newPath);
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed move, for example because the target name already
                                // exists, is only logged and the record keeps its old path.
                                _logger.Info("File Move Error:" + ex.Message);

                            }
                        }
                        else
                        {
                            // Same file name: the picked path is stored as it is, without
                            // renaming.
                            DispatcherHelper.SyncRunOnUI(() =>
                            {
                                BackupTaskManager.Instance.UpdateBackupSuccessDocument(successBackup?.Backup_Guid, (bs) =>
                                {
                                    bs.BackupFile_Path = _impartBackupFilePath;
                                });
                                UpdateBackupTaskManageDate(successBackup, _impartBackupFilePath);
                            });

                        }
                    }
                    else
                    {
                        // A different GUID means the picked file belongs to another backup, so the
                        // missing record is removed from the store and the list.
                        DispatcherHelper.SyncRunOnUI(() =>
                        {
                            BackupTaskManager.Instance.RemoveBackupSuccessDocument(successBackup?.Backup_Guid);
                            RemoveBackupTaskManageDate(successBackup);
                        });
                        DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_AddFailed_BackupNotThisAppBakcp_DialogText"), LanguageHelper.GetString("Backup_Ok_Btn"), null, MessageIcon.Warn);

                    }

                }
                else
                {
                    // An empty GUID on either side is handled like a mismatch.
                    DispatcherHelper.SyncRunOnUI(() =>
                    {
                        BackupTaskManager.Instance.RemoveBackupSuccessDocument(successBackup?.Backup_Guid);
                        RemoveBackupTaskManageDate(successBackup);
                    });
                    DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_AddFailed_BackupNotThisAppBakcp_DialogText"), LanguageHelper.GetString("Backup_Ok_Btn"), null, MessageIcon.Warn);

                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex, ex.Message);
            }
        }

    }
}
