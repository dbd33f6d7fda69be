/*
 * Fills the restore view model's list of backup documents from BackupTaskManager, starts previews
 * of a chosen backup file and handles the messages a backend process sends back through a pipe.
 * DataInit and UpdateData gather the success documents of the tasks, sort them newest first and
 * set SelectBackupValue. BackupFilePreview asks for the file's backup type; the reply arrives in
 * BackupRestoreMessage under command 20. That reply either registers an imported file as a new
 * task or starts a disk, files or system preview, whose replies and later restore progress arrive
 * under their own command numbers. The _isImpartBackupFiles flag decides which of the two meanings
 * a type reply has, and StopListenProcess is called once a command finishes or fails.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TS.MvvmLight.Threading;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Managers;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Dialogs
{
    public partial class BackupRestoreImpartVM : BackupPageVMBase
    {
        #region Init Data 

        #region Data Init

        /// <summary>
        /// Resets the view state and records the invoke type before filling the list. What
        /// parameter holds depends on the case: a backup file path for ImpartBackupFile, a task
        /// guid for RestoreBackup, a document guid for ManageToRestore; Default does not read it.
        /// </summary>
        private void DataInit(BackupRestoreInvokeType restoreInvokeType, string parameter = null)
        {
            List<BackupTaskData> backupTaskDatas = new List<BackupTaskData>();

            List<BackupSuccessDocument> initBackupSuccessDocuments = new List<BackupSuccessDocument>();
            IsEnabledManage = false;
            IsNotBackupParsing = true;
            ProcessViewType = BackupRestoreProcessViewType.BackupPreview;
            PreviewViewType = BackupRestorePreviewViewType.None;
            _backupRestoreInvokeType = restoreInvokeType;
            _logger.Info($"Restore Data Init Invoke Type：{restoreInvokeType},parameter：{parameter}");

            switch (restoreInvokeType)
            {
                // Merges the documents of every task, sorts them by Backup_Success_Time descending
                // and selects the first. For example, documents from 10:00 and 12:00 give the
                // 12:00 one as the selection. With no documents, BackupSuccessDocuments and
                // SelectBackupValue keep whatever they held before.
                case BackupRestoreInvokeType.Default:
                    backupTaskDatas = BackupTaskManager.Instance.BackupTasks.ToList();
                    
                    foreach (var oneTask in backupTaskDatas)
                    {
                        initBackupSuccessDocuments.AddRange(oneTask.BackupSuccessDocuments.ToList());
                    }
                    if (initBackupSuccessDocuments.Count() > 0)
                    {
                        BackupSuccessDocuments = initBackupSuccessDocuments.OrderByDescending(e => e.Backup_Success_Time).ToList();
                        var firstValue = BackupSuccessDocuments.FirstOrDefault();
                        SelectBackupValue = firstValue.Backup_Guid;
                    }
                    break;
                case BackupRestoreInvokeType.ImpartBackupFile:
                    // Inside the delegate passed to DispatcherHelper.SyncRunOnUI, the file given
                    // in parameter is added as the document of a new UserImpartBackup task. The
                    // list is then rebuilt from all tasks, and the selection is the document just
                    // added, not the newest one.
                    DispatcherHelper.SyncRunOnUI(()=> 
                    {
                        var backupTaskGuid = BackupTaskManager.Instance.AddNewBackupTask(BackupTaskType.UserImpartBackup);
                        var backupSuccessDocumentGuid = BackupTaskManager.Instance.AddBackupSuccessDocument(backupTaskGuid, parameter);
                        backupTaskDatas = BackupTaskManager.Instance.BackupTasks.ToList();
                        foreach (var oneTask in backupTaskDatas)
                        {
                            initBackupSuccessDocuments.AddRange(oneTask.BackupSuccessDocuments.ToList());
                        }
                        if (initBackupSuccessDocuments.Count() > 0)
                        {
                            BackupSuccessDocuments = initBackupSuccessDocuments.OrderByDescending(e => e.Backup_Success_Time).ToList();
                            SelectBackupValue = backupSuccessDocumentGuid;
                        }
                    });
                    
                    break;
                // Here parameter is a task guid, which is kept in _restoreBackupTaskGuid. Only
                // that task's documents are listed, and the newest is selected.
                case BackupRestoreInvokeType.RestoreBackup:
                    _restoreBackupTaskGuid = parameter;
                    backupTaskDatas = BackupTaskManager.Instance.BackupTasks.Where(e => e.BackupTask_Guid == parameter).ToList();
                    foreach (var oneTask in backupTaskDatas)
                    {
                        initBackupSuccessDocuments.AddRange(oneTask.BackupSuccessDocuments.ToList());
                    }
                    if (initBackupSuccessDocuments.Count() > 0)
                    {
                        BackupSuccessDocuments = initBackupSuccessDocuments.OrderByDescending(e => e.Backup_Success_Time).ToList();
                        var firstValue = BackupSuccessDocuments.FirstOrDefault();
                        SelectBackupValue = firstValue.Backup_Guid;
                    }
                    else
                    {
                        // Reached when no task matches the guid or the matching task has no
                        // documents; the list is left unchanged.
                        LoggerHelper.Log.Info($"DataInit is Error {parameter} Task is not Exists");
                    }
                    break;
                // Lists the documents of all tasks as Default does, but selects the document guid
                // passed in parameter as it is, without checking that it is in the list.
                case BackupRestoreInvokeType.ManageToRestore:
                    backupTaskDatas = BackupTaskManager.Instance.BackupTasks.ToList();

                    foreach (var oneTask in backupTaskDatas)
                    {
                        initBackupSuccessDocuments.AddRange(oneTask.BackupSuccessDocuments.ToList());
                    }
                    if (initBackupSuccessDocuments.Count() > 0)
                    {
                        BackupSuccessDocuments = initBackupSuccessDocuments.OrderByDescending(e => e.Backup_Success_Time).ToList();
                        SelectBackupValue = parameter;
                    }

                    break;
            }
           

        }

        /// <summary>
        /// Rebuilds the document list the same way as the Default case, but leaves ProcessViewType
        /// and the invoke type alone. The message handler calls it with the guid returned by
        /// AddBackupSuccessDocument, so the value selected is a document guid even though the
        /// parameter name says task id.
        /// </summary>
        private void UpdateData(string select_backuptask_id)
        {
            _logger.Info("Update Restore Checkbox Data");
            var backupTaskDatas = new List<BackupTaskData>();

            List<BackupSuccessDocument> initBackupSuccessDocuments = new List<BackupSuccessDocument>();
            IsEnabledManage = false;
            IsNotBackupParsing = true;
            PreviewViewType = BackupRestorePreviewViewType.None;
            backupTaskDatas = BackupTaskManager.Instance.BackupTasks.ToList();

            foreach (var oneTask in backupTaskDatas)
            {
                initBackupSuccessDocuments.AddRange(oneTask.BackupSuccessDocuments.ToList());
            }
            if (initBackupSuccessDocuments.Count() > 0)
            {
                BackupSuccessDocuments = initBackupSuccessDocuments.OrderByDescending(e => e.Backup_Success_Time).ToList();
                SelectBackupValue = select_backuptask_id;
            }

        }

        /// <summary>
        /// Clears SelectItemPath and looks up the document. A missing document, or an empty or
        /// non-existent file path, ends in the BackupFileNotExists view. Otherwise the view shows
        /// parsing, and the backend is asked for the file's backup type, which comes back as
        /// command 20.
        /// </summary>
        private void BackupFilePreview(string backup_guid)
        {
            _logger.Info("File Preview:" + backup_guid);
            SelectItemPath = "";
            var backupSuccessDocument = BackupTaskManager.Instance.GetBackupSuccessDocument(backup_guid);
            if (backupSuccessDocument == null)
            {
                PreviewViewType = BackupRestorePreviewViewType.BackupFileNotExists;
                _logger.Info("BackupFilePreview Not Get Data, bakcup guid:" + backup_guid);
                return;
            }
            else
            {
                if (string.IsNullOrEmpty(backupSuccessDocument.BackupFile_Path) || !File.Exists(backupSuccessDocument.BackupFile_Path))
                {
                    _logger.Info("File is null or not exists");
                    PreviewViewType = BackupRestorePreviewViewType.BackupFileNotExists;
                    return;
                }
                else
                {
                    PreviewViewType = BackupRestorePreviewViewType.BackupFileParsing;
                    // Cleared before the request so that the command 20 reply takes the preview
                    // branch rather than the import branch.
                    _isImpartBackupFiles = false;
                    StartExecuteGetBackupFileType(backupSuccessDocument.BackupFile_Path,false);
                }
            }
        }

        #endregion

        #region  Message

        /// <summary>
        /// Dispatches each pipe message on Request_cmd. Each branch filters on Status, Error_code
        /// or Data_type, and messages that match no filter are ignored. Any exception inside is
        /// caught and logged, so a bad payload only ends the handling of that one message.
        /// </summary>
        private void BackupRestoreMessage(BaseLibCommunicationInfo<string> obj)
        {
            try
            {

                switch (obj.Request_cmd)
                {
                    // Command 20 carries the detected backup type. Only Finish messages are acted
                    // on, and Error_code 0 means the file was recognized.
                    case 20:
                        //Message Excuting Pipe Status Info
                        if (obj.Status != StatusType.Finish)
                        {
                            break;
                        }
                        if (obj.Error_code == 0)
                        {

                            var jsonobject = JsonConvert.DeserializeObject<BackupFileTypePreviewReceiveInfo>(obj.Data, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });

                            // An empty or unparsable body leaves the listener running and changes
                            // nothing.
                            if (jsonobject == null)
                            {
                                break;
                            }
                            // Listening is stopped before the import and preview paths split, so
                            // both paths end the type request.
                            StopListenProcess();
                            // Import path: the file is registered as a new task only for the Disk,
                            // Files and System types. For any other type nothing is added and
                            // _isImpartBackupFiles stays set.
                            if (_isImpartBackupFiles)
                            {
                                GAUserBackUpOperation.SendClickImportInRestore("Succ","Restore",$"{jsonobject.Backup_type}", _impartBackupFilePath);
                                switch (jsonobject.Backup_type)
                                {
                                    case BackupType.Disk:
                                    case BackupType.Files:
                                    case BackupType.System:
                                        // The inner delegate adds the task and its document, then
                                        // calls UpdateData with the new document's guid so the
                                        // import becomes the selection. The surrounding try logs
                                        // any exception the inner call raises.
                                        DispatcherHelper.SyncRunOnUI(()=> 
                                        {
                                            try
                                            {
                                                DispatcherHelper.SyncRunOnUI(() =>
                                                {
                                                    var backupTaskGuid = BackupTaskManager.Instance.AddNewBackupTask(BackupTaskType.UserImpartBackup);
                                                    var backupSuccessDocumentGuid = BackupTaskManager.Instance.AddBackupSuccessDocument(backupTaskGuid, _impartBackupFilePath);
                                                    UpdateData(backupSuccessDocumentGuid);
                                                });
                                            }
                                            catch(Exception e)
                                            {
                                                _logger.Error(e, e.Message);
                                            }
                                            
                                        });
                                        // Cleared so that the next command 20 reply is handled as
                                        // a preview.
                                        _isImpartBackupFiles = false;
                                        break;
                                }
                            }
                            else
                            {
                                // Preview path: sets RestoreBackupType, looks up the selected
                                // document again by SelectBackupValue and sends its path to the
                                // matching preview request. The results arrive under
                                // DiskBackupPreview, FilePreview or SystemBackupPreview.
                                switch (jsonobject.Backup_type)
                                {
                                    case BackupType.Disk:
                                        RestoreBackupType = RestoreBackupFileType.Disk;
                                        var diskSuccessDocument = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
                                        RequestDiskPartBackupPreviewData(diskSuccessDocument.BackupFile_Path);
                                        break;
                                    case BackupType.Files:
                                        RestoreBackupType = RestoreBackupFileType.Files;
                                        var filessSuccessDocument = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
                                        // The files preview is requested with an empty second
                                        // argument.
                                        RequestFilesBackupPreviewData(filessSuccessDocument.BackupFile_Path, "");
                                        break;
                                    case BackupType.System:
                                        RestoreBackupType = RestoreBackupFileType.System;
                                        var systemSuccessDocument = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
                                        RequestSystemBackupPreviewData(systemSuccessDocument.BackupFile_Path);
                                        
                                        break;
                                }
                            }
                            
                        }
                        else
                        {
                            // A nonzero error code stops listening and reports a failure with
                            // placeholder values. An import then shows a warning dialog, while a
                            // preview switches to the BackupFileNotThisAppBackup view.
                            StopListenProcess();
                            GAUserBackUpOperation.SendClickImportInRestore("Fail","Restore", "Null","Null");
                            if (_isImpartBackupFiles)
                            {
                                _isImpartBackupFiles = false;
                                DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_AddFailed_BackupNotThisAppBakcp_DialogText"), LanguageHelper.GetString("Backup_Ok_Btn"), null, MessageIcon.Warn);
                            }
                            else
                            {
                                PreviewViewType = BackupRestorePreviewViewType.BackupFileNotThisAppBackup;
                            }
                            
                        }
                        break;
                    // File preview streams the directory contents as Excuting messages and ends
                    // with a Finish message; other statuses are ignored.
                    case (int)RequestCmdType.FilePreview:
                        //Message Excuting Pipe Status Info
                        if (obj.Status != StatusType.Finish&&obj.Status != StatusType.Excuting)
                        {
                            break;
                        }
                        if (obj.Error_code == 0)
                        {
                            
                            if (obj.Status == StatusType.Excuting)
                            {
                                var jsonobject = JsonConvert.DeserializeObject<FilePreviewPipeMsgReceiveInfo>(obj.Data, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
                                if (jsonobject == null)
                                {
                                    break;
                                }
                                // Each chunk's directories and files are stored under the chunk's
                                // Current_path, or under "Root" when that path is null or empty.
                                var current_key = "Root";
                                if (!string.IsNullOrEmpty(jsonobject.Current_path))
                                {
                                   current_key = jsonobject.Current_path;
                                }
                                // The insert is queued on SqliteDataBaseManager and not awaited,
                                // so this handler returns at once; the lambda holds on to the
                                // parsed chunk until it runs.
                                SqliteDataBaseManager.Instance.EnqueueTask(async () =>
                                {
                                    await SqliteDataBaseManager.Instance.InsertBatchAsync(jsonobject.Childrens.Dirs,jsonobject.Childrens.Files,current_key);
                                });
                                break;
                            }
                            // On Finish, the handler stops listening and tells the database
                            // manager to stop. It then loops without delay on this thread until
                            // IsRunFinish turns true, so the tree is built only after every queued
                            // insert has run. It then shows the files preview and leaves the
                            // method.
                            StopListenProcess();
                            SqliteDataBaseManager.Instance.SuccessStop();
                            var flag = true;
                            while (flag)
                            {
                                if (SqliteDataBaseManager.Instance.IsRunFinish)
                                {
                                    flag = false;
                                    InitTreeView();
                                    PreviewViewType = BackupRestorePreviewViewType.FilesBackupRestorePreview;
                                    return;
                                }
                            }
                            
                        }
                        else
                        {
                            // An error on either status stops listening and marks the file as not
                            // this app's backup.
                            StopListenProcess();
                            PreviewViewType = BackupRestorePreviewViewType.BackupFileNotThisAppBackup;
                        }
                        break;
                    // Files restore: Excuting messages with data type 22 carry progress. A Finish
                    // message stops listening and hands the whole message, whatever its error
                    // code, to FileRestoreExecuteFinish.
                    case (int)RequestCmdType.FilesRestore:


                        if (obj.Data_type == 22 && obj.Status == StatusType.Excuting)
                        {
                            var jsonobject = JsonConvert.DeserializeObject<FileRestorePipeProgressReceiveInfo>(obj.Data, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
                            if (jsonobject != null)
                            {
                                UpdateprogressInfo(jsonobject);
                            }
                            break;
                        }
                        if (obj.Status == StatusType.Finish)
                        {
                            StopListenProcess();
                            FileRestoreExecuteFinish(obj);
                            break;
                        }
                        // Other messages with data type 26 carry a JSON list of
                        // FileBackUpPipeFormatInfo. The list is stored only when it parses to a
                        // non-empty list, so an empty or invalid list keeps the earlier value.
                        switch(obj.Data_type)
                        {
                            case 26:
                                if(!string.IsNullOrEmpty(obj.Data))
                                {
                                    var BackUpPipeFormatInfos = SerializableHelper.DerializeJson<List<FileBackUpPipeFormatInfo>>(obj.Data.ToString());

                                    if (BackUpPipeFormatInfos != null && BackUpPipeFormatInfos.Any())
                                    {
                                        _fileBackUpPipeFormatInfos = BackUpPipeFormatInfos;
                                    }
                                }
                                
                                break;
                        }
                        break;
                    // Disk preview: with Error_code 0, Excuting messages are skipped and only the
                    // Finish message is parsed, with its Disks passed to
                    // DiskPartBackupParsedDataInit. A nonzero code on either status stops
                    // listening and shows the not-this-app view.
                    case (int)RequestCmdType.DiskBackupPreview:
                        //Message Excuting Pipe Status Info

                        if (obj.Status != StatusType.Finish && obj.Status != StatusType.Excuting)
                        {
                            break;
                        }
                        if (obj.Error_code == 0)
                        {
                            if (obj.Status != StatusType.Finish)
                            {
                                break;
                            }
                            StopListenProcess();
                            var jsonobject = JsonConvert.DeserializeObject<DiskPreviewPipeMsgReceiveInfo>(obj.Data, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
                            if (jsonobject == null)
                            {
                                break;
                            }
                            DiskPartBackupParsedDataInit(jsonobject.Disks);
                            break;
                        }
                        else
                        {
                            StopListenProcess();
                            PreviewViewType = BackupRestorePreviewViewType.BackupFileNotThisAppBackup;
                        }
                        break;
                    // Disk restore: Excuting messages with data type 2 update progress, and a
                    // Finish message stops listening and calls DiskPartRestoreExecuteFinish. All
                    // other messages are ignored.
                    case (int)RequestCmdType.DiskRestore:
                        if (obj.Data_type == 2 && obj.Status == StatusType.Excuting)
                        {
                            var jsonobject = JsonConvert.DeserializeObject<DiskRestorePipeProgressReceiveInfo>(obj.Data, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
                            if (jsonobject != null)
                            {
                                UpdateDiskPartprogressInfo(jsonobject);
                            }

                            break;
                        }
                        if (obj.Status == StatusType.Finish)
                        {
                            StopListenProcess();
                            DiskPartRestoreExecuteFinish(obj);
                        }
                        break;
                    // Same shape as the disk preview, using the same DiskPreviewPipeMsgReceiveInfo
                    // payload; the parsed disks go to SyatemBackupParsedDataInit.
                    case (int)RequestCmdType.SystemBackupPreview:
                        if (obj.Status != StatusType.Finish && obj.Status != StatusType.Excuting)
                        {
                            break;
                        }
                        if (obj.Error_code == 0)
                        {
                            if (obj.Status != StatusType.Finish)
                            {
                                break;
                            }
                            StopListenProcess();
                            var jsonobject = JsonConvert.DeserializeObject<DiskPreviewPipeMsgReceiveInfo>(obj.Data, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
                            if (jsonobject == null)
                            {
                                break;
                            }
                            SyatemBackupParsedDataInit(jsonobject.Disks);
                            break;
                        }
                        else
                        {
                            StopListenProcess();
                            PreviewViewType = BackupRestorePreviewViewType.BackupFileNotThisAppBackup;
                        }
                        break;
                    // System restore shares the disk progress handler and ends in
                    // SystemRestoreExecuteFinish.
                    case (int)RequestCmdType.SystemRestore:
                        if (obj.Data_type == 2 && obj.Status == StatusType.Excuting)
                        {
                            var jsonobject = JsonConvert.DeserializeObject<DiskRestorePipeProgressReceiveInfo>(obj.Data, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
                            if (jsonobject != null)
                            {
                                UpdateDiskPartprogressInfo(jsonobject);
                            }
                            break;
                        }
                        if (obj.Status == StatusType.Finish)
                        {
                            StopListenProcess();
                            SystemRestoreExecuteFinish(obj);
                        }
                        break;
                }
            }
            catch(Exception ex)
            {
                _logger.Error(ex, ex.Message);
            }

        }

        /// <summary>
        /// Progress is Current_restore_size divided by Total_restore_size, rounded to two decimals.
        /// For example, 512 of 2048 gives 0.25, and 1000 of 3000 gives 0.33. Because both sides are
        /// cast to double, a zero total produces NaN or infinity rather than an exception.
        /// ConsumedTime is measured from _startTime. Any exception, such as one from a null
        /// argument, is swallowed, and the values keep their last state.
        /// </summary>
        public void UpdateprogressInfo(FileRestorePipeProgressReceiveInfo progressReceiveInfo)
        {
            try
            {
                double progressValue = (double)progressReceiveInfo.Current_restore_size / (double)progressReceiveInfo.Total_restore_size;
                RestoreProgressValue = Math.Round(progressValue, 2);
                ConsumedTime = DateTime.UtcNow - _startTime;
            }
            catch
            {
                
            }
            
        }

        /// <summary>
        /// Same calculation for disk and system restores, using Restore_size over
        /// Restore_total_size; for example, 3 of 4 gives 0.75. The same zero-total and exception
        /// behavior applies.
        /// </summary>
        public void UpdateDiskPartprogressInfo(DiskRestorePipeProgressReceiveInfo progressReceiveInfo)
        {
            try
            {
                double progressValue = (double)progressReceiveInfo.Restore_size / (double)progressReceiveInfo.Restore_total_size;
                RestoreProgressValue = Math.Round(progressValue, 2);
                ConsumedTime = DateTime.UtcNow - _startTime;
            }
            catch
            {
                
            }
            
        }

        #endregion

        #endregion



    }
}
