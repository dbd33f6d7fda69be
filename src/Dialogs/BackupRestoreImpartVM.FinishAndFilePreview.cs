/*
 * Handles the end of file, disk or partition, and system restores, and sends named-pipe requests
 * that identify a backup file's type, load file-backup preview data and start a file restore. Each
 * finish handler runs on the UI thread and branches on a null info or on its Error_code. It writes
 * a success or failure restore log, reports analytics, and then either closes the dialog with a
 * success message or sets ProcessViewType to the failed view. Each request method builds a
 * BaseLibCommunicationSendInfo, resets _checkProcessIsRestore or sets it to true, calls
 * NamePipeBaseLibrary.Instance.Start, and then calls StartListenProcess with a millisecond value.
 * RestoreErrorCode, _restore_Path_Explan, _startTime and SelectBackupValue are shared between the
 * request methods and the finish handlers.
 */
using CommonRegister.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Security.Cryptography;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Managers;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Dialogs
{
    public partial class BackupRestoreImpartVM : BackupPageVMBase
    {
        #region RestorePreProcessToFinish method
        #region File Restore method
        //文件类型备份进行还原
        private void FileRestoreExecuteFinish(BaseLibCommunicationInfo<string> info)
        {
            // The whole handler runs through DispatcherHelper.SyncRunOnUI because it sets bound
            // properties such as ProcessViewType and opens dialogs; any exception thrown inside
            // ends in the catch below and becomes a failed view.
            DispatcherHelper.SyncRunOnUI(() =>
            {
                // The try block also covers JSON deserialization, so a malformed info.Data ends as
                // Failed_Unkonow with the failed view and is not rethrown.
                try
                {
                    //还原完成info.data为备份的文件数量和失败文件路径列表
                    //还原完成info.data为空，提示全部备份成功
                    if (info == null)
                    {
                        // A null info counts as a complete success; the file counts are unknown,
                        // so the log gets "?/?" and an empty failed-path list.
                        _logger.Info("File Restore Finish Data is null");
                        var backinfo = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
                        // When FileRestoreToOldPath is true, the logged target is an empty string;
                        // otherwise it is _restore_Path_Explan, captured when the restore was
                        // started.
                        BackUpLogManager.Instance.AddRestoreBackupFileSuccessLog(backinfo?.BackupTask_Guid, _restoreModeType, FileRestoreToOldPath ? "" : _restore_Path_Explan, "?/?", backinfo?.BackupFile_Path, new List<string>());
                        // The order matters: CloseRequested first, then CloseAllDialog, then the
                        // success dialog. The success dialog is opened after CloseAllDialog, so it
                        // is not among the dialogs being closed.
                        CloseRequested?.Invoke(this, EventArgs.Empty);
                        MessageDialog.CloseAllDialog();
                        DialogHelper.ShowDialogAsync(string.Format(LanguageHelper.GetString("Backup_RestoredSuccessfully_Dialog_ContentText"), backinfo?.Backup_Name), LanguageHelper.GetString("Backup_Confirm_Btn"), null, MessageIcon.Ok);
                        return;
                    }
                    else
                    {
                        _logger.Info(string.Format("File Restore Finish Errorcode:{0}", info.Error_code));
                        if (info.Error_code == ErrorCode.Success)
                        {
                            // This default object is kept when info.Data is null or empty, so the
                            // counts and Failed_file_paths keep FileRestoreFailedFilePath's own
                            // defaults.
                            var jsonBackupFailedPath = new FileRestoreFailedFilePath();
                            if (!string.IsNullOrEmpty(info.Data))
                            {
                                // NullValueHandling.Ignore skips JSON nulls while deserializing,
                                // so a null member in the payload leaves the default from the new
                                // object in place.
                                jsonBackupFailedPath = JsonConvert.DeserializeObject<FileRestoreFailedFilePath>(info.Data, new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore
                                });
                            }

                            var backinfo = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
                            // The ratio string is successes over total; for example,
                            // Total_files_count 10 and Failed_files_count 2 give "8/10".
                            BackUpLogManager.Instance.AddRestoreBackupFileSuccessLog(backinfo?.BackupTask_Guid, _restoreModeType, FileRestoreToOldPath ? "" : _restore_Path_Explan, string.Format("{0}/{1}", jsonBackupFailedPath.Total_files_count - jsonBackupFailedPath.Failed_files_count, jsonBackupFailedPath.Total_files_count), backinfo?.BackupFile_Path, jsonBackupFailedPath.Failed_file_paths);
                            // The elapsed time is rounded up to whole minutes, so 2.1 minutes is
                            // sent as "3"; the disk and system handlers send the unrounded value
                            // instead.
                            GAUserBackUpOperation.SendRestoreFinish("Succ", _fileBackUpPipeFormatInfos, info.Error_code, jsonBackupFailedPath.Failed_files_count, jsonBackupFailedPath.Total_files_count, "File", string.Format("{0}", Math.Ceiling((DateTime.UtcNow - _startTime).TotalMinutes)), backinfo?.BackupFile_Path);

                            // The restore counts as fully successful when either the path list is
                            // null or the failed count is zero; for example, a null list with a
                            // count of 3 still takes this branch.
                            if (jsonBackupFailedPath.Failed_file_paths == null || jsonBackupFailedPath.Failed_files_count == 0)
                            {
                                CloseRequested?.Invoke(this, EventArgs.Empty);
                                MessageDialog.CloseAllDialog();
                                DialogHelper.ShowDialogAsync(string.Format(LanguageHelper.GetString("Backup_RestoredSuccessfully_Dialog_ContentText"), backinfo?.Backup_Name), LanguageHelper.GetString("Backup_Confirm_Btn"), null, MessageIcon.Ok);
                                return;
                            }
                            else
                            {
                                // A partial success also closes the restore dialog first. It then
                                // shows a blocking warning, and when ShowDialog returns true the
                                // backup log manager dialog opens.
                                CloseRequested?.Invoke(this, EventArgs.Empty);
                                MessageDialog.CloseAllDialog();
                                // Unlike the full-success branch, this call uses the synchronous
                                // ShowDialog, because its boolean result decides whether the log
                                // dialog is shown.
                                if (DialogHelper.ShowDialog(LanguageHelper.GetString("Backup_RestoreSuccessPartialData_DialogText"), LanguageHelper.GetString("Backup_ViewDetails_Btn"), LanguageHelper.GetString("Btn_Sure"), MessageIcon.Warning, true))
                                {
                                    DialogHelper.ShowBackupLogManagerDialog();
                                }
                            }
                        }
                        else if (info.Error_code == ErrorCode.Failed_Unkonow)
                        {
                            // The Failed_Unkonow branch still parses the payload, because the
                            // failed-file list and counts go into the failure log and the
                            // analytics report.
                            var jsonBackupFailedPath = new FileRestoreFailedFilePath();
                            if (!string.IsNullOrEmpty(info.Data))
                            {
                                jsonBackupFailedPath = JsonConvert.DeserializeObject<FileRestoreFailedFilePath>(info.Data, new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore
                                });
                            }

                            var backinfo = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);

                            // A more specific code already stored in RestoreErrorCode is kept;
                            // only Success is overwritten with Failed_Unkonow before logging.
                            if (RestoreErrorCode == ErrorCode.Success)
                            {
                                RestoreErrorCode = ErrorCode.Failed_Unkonow;
                            }
                            BackUpLogManager.Instance.AddRestoreBackupFileFailedLog(backinfo?.BackupTask_Guid, backinfo?.BackupFile_Path, RestoreErrorCode, jsonBackupFailedPath.Failed_file_paths);
                            // Failure reports pass an empty format-info list, while the success
                            // report passes _fileBackUpPipeFormatInfos.
                            GAUserBackUpOperation.SendRestoreFinish("Fail", new List<FileBackUpPipeFormatInfo>(), RestoreErrorCode, jsonBackupFailedPath.Failed_files_count, jsonBackupFailedPath.Total_files_count, "File", string.Format("{0}", Math.Ceiling((DateTime.UtcNow - _startTime).TotalMinutes)), backinfo?.BackupFile_Path);
                            // Failed outcomes stay in the restore dialog and switch it to the
                            // failed view instead of closing it.
                            ProcessViewType = BackupRestoreProcessViewType.BackupRestoreFailed;
                        }
                        else if (info.Error_code == ErrorCode.Stop)
                        {
                            var jsonBackupFailedPath = new FileRestoreFailedFilePath();
                            if (!string.IsNullOrEmpty(info.Data))
                            {
                                jsonBackupFailedPath = JsonConvert.DeserializeObject<FileRestoreFailedFilePath>(info.Data, new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore
                                });
                            }

                            var backinfo = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
                            // A stop is logged and reported like a failure, with RestoreErrorCode
                            // forced to Stop and the label "Stop".
                            RestoreErrorCode = ErrorCode.Stop;
                            BackUpLogManager.Instance.AddRestoreBackupFileFailedLog(backinfo?.BackupTask_Guid, backinfo?.BackupFile_Path, RestoreErrorCode, jsonBackupFailedPath.Failed_file_paths);
                            GAUserBackUpOperation.SendRestoreFinish("Stop", new List<FileBackUpPipeFormatInfo>(), RestoreErrorCode, jsonBackupFailedPath.Failed_files_count, jsonBackupFailedPath.Total_files_count, "File", string.Format("{0}", Math.Ceiling((DateTime.UtcNow - _startTime).TotalMinutes)), backinfo?.BackupFile_Path);
                            ProcessViewType = BackupRestoreProcessViewType.BackupRestoreFailed;
                        }
                        else
                        {
                            // Any other code sets only the failed state; no restore log or
                            // analytics report is written for it.
                            RestoreErrorCode = ErrorCode.Failed_Unkonow;
                            ProcessViewType = BackupRestoreProcessViewType.BackupRestoreFailed;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception is reduced to Failed_Unkonow and the failed view, so the
                    // dialog does not stay on the progress view.
                    RestoreErrorCode = ErrorCode.Failed_Unkonow;
                    ProcessViewType = BackupRestoreProcessViewType.BackupRestoreFailed;
                    _logger.Error(e, e.Message);
                }
            });
        }
        #endregion File Restore method

        #region Parition or Disk Restore method
        //磁盘/分区备份恢复完成
        private void DiskPartRestoreExecuteFinish(BaseLibCommunicationInfo<string> info)
        {
            // The disk or partition finish handler first refreshes the disk information and only
            // then updates logs and UI.
            _logger.Info("Disk Part Restore Finish");
            // OnCompleted runs the continuation once the refresh task finishes, including when it
            // faults, because its result is never read; the continuation then moves to the UI
            // thread.
            NameClientDiskEnum.Instance.RefreshDiskInfo().GetAwaiter().OnCompleted(() =>
            {
                // The continuation may run off the UI thread, so the work is marshalled again
                // before properties are set or dialogs are shown.
                DispatcherHelper.SyncRunOnUI(() =>
                {
                    try
                    {
                        //刷新磁盘列表
                        Messenger.Default.Send(MsgType.UpdateDisk, MsgType.UpdateDisk);

                        // As in the file handler, a null info is treated as success with "?/?"
                        // counts and an empty failed list.
                        if (info == null)
                        {
                            _logger.Info("Disk or Part Restore Finish Data is null");
                            var backinfo = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
                            // Disk and partition logs use IsRestoreToSitu and FileRestoreSavePath
                            // for the target, not FileRestoreToOldPath and _restore_Path_Explan.
                            BackUpLogManager.Instance.AddRestoreBackupFileSuccessLog(backinfo?.BackupTask_Guid, _restoreModeType, IsRestoreToSitu ? "" : FileRestoreSavePath, "?/?", backinfo?.BackupFile_Path, new List<string>());
                            CloseRequested?.Invoke(this, EventArgs.Empty);
                            MessageDialog.CloseAllDialog();
                            DialogHelper.ShowDialogAsync(string.Format(LanguageHelper.GetString("Backup_RestoredSuccessfully_Dialog_ContentText"), backinfo?.Backup_Name), LanguageHelper.GetString("Backup_Confirm_Btn"), null, MessageIcon.Ok);
                        }
                        else
                        {
                            _logger.Info(string.Format("Disk or Part Restore Finish Errorcode:{0}", info.Error_code));
                            if (info.Error_code == ErrorCode.Success)
                            {
                                var jsonBackupFailedPath = new DiskBackUpPipeFailReceiveInfo();
                                if (!string.IsNullOrEmpty(info.Data))
                                {
                                    jsonBackupFailedPath = JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(info.Data, new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    });
                                }
                                var backinfo = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
                                // Disk and partition successes have no per-file counts, so the log
                                // always gets "?/?" and an empty list, whatever the payload held.
                                BackUpLogManager.Instance.AddRestoreBackupFileSuccessLog(backinfo?.BackupTask_Guid, _restoreModeType, IsRestoreToSitu ? "" : FileRestoreSavePath, "?/?", backinfo?.BackupFile_Path, new List<string>());

                                // The analytics call passes zero counts, the category "Partition",
                                // and unrounded minutes formatted from a double, such as "2.5".
                                GAUserBackUpOperation.SendRestoreFinish("Succ", new List<FileBackUpPipeFormatInfo>(), info.Error_code, 0, 0, "Partition", string.Format("{0}", (DateTime.UtcNow - _startTime).TotalMinutes), backinfo.BackupFile_Path);

                                CloseRequested?.Invoke(this, EventArgs.Empty);
                                MessageDialog.CloseAllDialog();
                                DialogHelper.ShowDialogAsync(string.Format(LanguageHelper.GetString("Backup_RestoredSuccessfully_Dialog_ContentText"), backinfo?.Backup_Name), LanguageHelper.GetString("Backup_Confirm_Btn"), null, MessageIcon.Ok);
                            }
                            else if (info.Error_code == ErrorCode.Stop)
                            {
                                var jsonBackupFailedPath = new DiskBackUpPipeFailReceiveInfo();
                                if (!string.IsNullOrEmpty(info.Data))
                                {
                                    jsonBackupFailedPath = JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(info.Data, new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    });
                                }

                                var backinfo = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
                                // A stop forces RestoreErrorCode to Stop before logging, so the
                                // failed view shows a stop and not the earlier state.
                                RestoreErrorCode = ErrorCode.Stop;
                                List<string> pathList = new List<string>();
                                // The failed partition letter and failed offset are packed into
                                // one string so that they fit the path-list parameter of the
                                // failure log.
                                string failPathInfo = jsonBackupFailedPath.Failed_part_letter + "{0} = " + string.Format("{0}", jsonBackupFailedPath.failed_part_offset);
                                pathList.Add(failPathInfo);
                                BackUpLogManager.Instance.AddRestoreBackupFileFailedLog(backinfo?.BackupTask_Guid, backinfo?.BackupFile_Path, RestoreErrorCode, pathList);
                                GAUserBackUpOperation.SendRestoreFinish("Stop", new List<FileBackUpPipeFormatInfo>(), info.Error_code, 0, 0, "Partition", string.Format("{0}", (DateTime.UtcNow - _startTime).TotalMinutes), backinfo.BackupFile_Path);
                                // Stopped and failed disk restores leave the dialog open on the
                                // failed view, as the file handler does.
                                ProcessViewType = BackupRestoreProcessViewType.BackupRestoreFailed;
                            }
                            else
                            {
                                var jsonBackupFailedPath = new DiskBackUpPipeFailReceiveInfo();
                                if (!string.IsNullOrEmpty(info.Data))
                                {
                                    jsonBackupFailedPath = JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(info.Data, new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    });
                                }

                                // Here the backend's own code is stored, so the failed view and
                                // the log show the exact Error_code instead of a generic
                                // Failed_Unkonow.
                                RestoreErrorCode = info.Error_code;
                                var backinfo = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
                                List<string> pathList = new List<string>();
                                string failPathInfo = jsonBackupFailedPath.Failed_part_letter + "{0} = " + string.Format("{0}", jsonBackupFailedPath.failed_part_offset);
                                pathList.Add(failPathInfo);
                                BackUpLogManager.Instance.AddRestoreBackupFileFailedLog(backinfo?.BackupTask_Guid, backinfo?.BackupFile_Path, RestoreErrorCode, pathList);
                                GAUserBackUpOperation.SendRestoreFinish("Fail", new List<FileBackUpPipeFormatInfo>(), info.Error_code, 0, 0, "Partition", string.Format("{0}", (DateTime.UtcNow - _startTime).TotalMinutes), backinfo.BackupFile_Path);
                                ProcessViewType = BackupRestoreProcessViewType.BackupRestoreFailed;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions from deserialization or logging end in the failed view with
                        // Failed_Unkonow, the same as in the other two handlers.
                        RestoreErrorCode = ErrorCode.Failed_Unkonow;
                        ProcessViewType = BackupRestoreProcessViewType.BackupRestoreFailed;
                        _logger.Error(e, e.Message);
                    }
                });
            });
        }
        #endregion Parition or Disk Restore method

        #region System Restore method
        //系统备份还原完成
        private void SystemRestoreExecuteFinish(BaseLibCommunicationInfo<string> info)
        {
            // The system finish handler follows the same refresh-then-UI sequence as the disk
            // handler but reports the category "OS".
            _logger.Info("System Restore Finish");
            // The disk information is refreshed before the UpdateDisk message is sent, so
            // listeners see the state after the restore.
            NameClientDiskEnum.Instance.RefreshDiskInfo().GetAwaiter().OnCompleted(() =>
            {
                DispatcherHelper.SyncRunOnUI(() =>
                {
                    try
                    {
                        //刷新磁盘列表
                        Messenger.Default.Send(MsgType.UpdateDisk, MsgType.UpdateDisk);

                        if (info == null)
                        {
                            _logger.Info("System Restore Finish Data is null");
                            var backinfo = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
                            // The system restore logs FileRestoreSavePath as the target in every
                            // case, with no in-situ check.
                            BackUpLogManager.Instance.AddRestoreBackupFileSuccessLog(backinfo?.BackupTask_Guid, _restoreModeType, FileRestoreSavePath, "?/?", backinfo?.BackupFile_Path, new List<string>());
                            CloseRequested?.Invoke(this, EventArgs.Empty);
                            MessageDialog.CloseAllDialog();
                            DialogHelper.ShowDialogAsync(string.Format(LanguageHelper.GetString("Backup_RestoredSuccessfully_Dialog_ContentText"), backinfo?.Backup_Name), LanguageHelper.GetString("Backup_Confirm_Btn"), null, MessageIcon.Ok);
                        }
                        else
                        {
                            _logger.Info(string.Format("System Restore Finish Errorcode:{0}", info.Error_code));
                            if (info.Error_code == ErrorCode.Success)
                            {
                                var jsonBackupFailedPath = new DiskBackUpPipeFailReceiveInfo();
                                if (!string.IsNullOrEmpty(info.Data))
                                {
                                    jsonBackupFailedPath = JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(info.Data, new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    });
                                }
                                var backinfo = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
                                // As with disk restores, success is logged with "?/?" and an empty
                                // list, even when the payload was parsed.
                                BackUpLogManager.Instance.AddRestoreBackupFileSuccessLog(backinfo?.BackupTask_Guid, _restoreModeType, FileRestoreSavePath, "?/?", backinfo?.BackupFile_Path, new List<string>());

                                GAUserBackUpOperation.SendRestoreFinish("Succ", new List<FileBackUpPipeFormatInfo>(), info.Error_code, 0, 0, "OS", string.Format("{0}", (DateTime.UtcNow - _startTime).TotalMinutes), backinfo.BackupFile_Path);

                                CloseRequested?.Invoke(this, EventArgs.Empty);
                                MessageDialog.CloseAllDialog();
                                DialogHelper.ShowDialogAsync(string.Format(LanguageHelper.GetString("Backup_RestoredSuccessfully_Dialog_ContentText"), backinfo?.Backup_Name), LanguageHelper.GetString("Backup_Confirm_Btn"), null, MessageIcon.Ok);
                            }
                            else if (info.Error_code == ErrorCode.Stop)
                            {
                                var jsonBackupFailedPath = new DiskBackUpPipeFailReceiveInfo();
                                if (!string.IsNullOrEmpty(info.Data))
                                {
                                    jsonBackupFailedPath = JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(info.Data, new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    });
                                }

                                var backinfo = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
                                RestoreErrorCode = ErrorCode.Stop;
                                List<string> pathList = new List<string>();
                                // The same letter-and-offset entry as in the disk handler becomes
                                // the only item in the failure log's path list.
                                string failPathInfo = jsonBackupFailedPath.Failed_part_letter + "{0} = " + string.Format("{0}", jsonBackupFailedPath.failed_part_offset);
                                pathList.Add(failPathInfo);
                                BackUpLogManager.Instance.AddRestoreBackupFileFailedLog(backinfo?.BackupTask_Guid, backinfo?.BackupFile_Path, RestoreErrorCode, pathList);
                                GAUserBackUpOperation.SendRestoreFinish("Stop", new List<FileBackUpPipeFormatInfo>(), info.Error_code, 0, 0, "OS", string.Format("{0}", (DateTime.UtcNow - _startTime).TotalMinutes), backinfo.BackupFile_Path);
                                ProcessViewType = BackupRestoreProcessViewType.BackupRestoreFailed;
                            }
                            else
                            {
                                var jsonBackupFailedPath = new DiskBackUpPipeFailReceiveInfo();
                                if (!string.IsNullOrEmpty(info.Data))
                                {
                                    jsonBackupFailedPath = JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(info.Data, new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    });
                                }

                                // The backend code is copied as is, so a specific system-restore
                                // error reaches the failed view and the log unchanged.
                                RestoreErrorCode = info.Error_code;
                                var backinfo = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
                                List<string> pathList = new List<string>();
                                string failPathInfo = jsonBackupFailedPath.Failed_part_letter + "{0} = " + string.Format("{0}", jsonBackupFailedPath.failed_part_offset);
                                pathList.Add(failPathInfo);
                                BackUpLogManager.Instance.AddRestoreBackupFileFailedLog(backinfo?.BackupTask_Guid, backinfo?.BackupFile_Path, RestoreErrorCode, pathList);
                                GAUserBackUpOperation.SendRestoreFinish("Fail", new List<FileBackUpPipeFormatInfo>(), info.Error_code, 0, 0, "OS", string.Format("{0}", (DateTime.UtcNow - _startTime).TotalMinutes), backinfo.BackupFile_Path);
                                ProcessViewType = BackupRestoreProcessViewType.BackupRestoreFailed;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception becomes Failed_Unkonow and the failed view, matching the
                        // other finish handlers.
                        RestoreErrorCode = ErrorCode.Failed_Unkonow;
                        ProcessViewType = BackupRestoreProcessViewType.BackupRestoreFailed;
                        _logger.Error(e, e.Message);
                    }
                });
            });
        }
        #endregion System Restore method

        #endregion RestorePreProcessToFinish method

        /// <summary>
        /// Returns true when the user is registered. Otherwise it reports a buy-show event, records
        /// label as the registration source, and shows the buy dialog. It then re-reads IsRegisted
        /// after ShowBuyDialog returns, so a registration completed by then lets the caller
        /// continue.
        /// </summary>
        private bool CheckRegister(string label)
        {
            if (!NewRegisterBuyHelper.IsRegisted)
            {
                _logger.Info("The user is not registered");
                // A null label is sent as an empty string for the analytics report but stored as
                // is in RegisterSuccFrom.
                GAHelper.SendGAReport(GACategory.Buy, GAction.BuyShow, label ?? "");
                GAUserOperation.RegisterSuccFrom = label;
                DialogHelper.ShowBuyDialog(label);
                // The second check decides the result: still unregistered after the buy dialog
                // means false, and the after-registration report is skipped.
                if (!NewRegisterBuyHelper.IsRegisted)
                {
                    return false;
                }
            }

            // This report is sent both for users who were already registered and for users who
            // registered in the dialog.
            GABizHelper.SendAfterRegist(label);
            return true;
        }


        #region 备份文件类型识别
        /// <summary>
        /// Asks the pipe backend to identify a backup file's type. isSyncExecute picks between
        /// calling Start on the current thread and calling it on a thread pool task.
        /// </summary>
        private void StartExecuteGetBackupFileType(string backup_file_path, bool isSyncExecute = true)
        {
            var path = new BackupFileTypePreviewSendInfo()
            {
                Backup_file_path = backup_file_path
            };
            // The JSON text is used only to compute Data_size with Encoding.Default; the send info
            // carries the payload object itself in Data.
            string pipeData = SerializableHelper.SerializeJsonCaseName(path);
            var baseInfo = new BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo>()
            {
                Request_cmd = 20,
                Control_cmd = ControlCmdType.Start,
                Module_id = ModuleIdType.BackUpAndRestore,
                Has_data = true,
                Data_size = Encoding.Default.GetByteCount(pipeData),
                Data = path
            };

            //设置重置还原类型
            RestoreBackupType = RestoreBackupFileType.None;
            //防止进行备份又执行切换磁盘lettle开启监听命令备份
            _checkProcessIsRestore = false;
            // The synchronous path blocks on Start and then listens for 3 seconds. The task path
            // returns right away and listens for 10 seconds, since Start may still be running.
            if (isSyncExecute)
            {
                _logger.Info("Execute Get Backup File Type：Normal");
                // RestoreBackupType was reset to None just before, so the reply handler starts
                // from a known state for each query.
                NamePipeBaseLibrary.Instance.Start(baseInfo);
                //开启3秒持续监听进度服务条互斥锁
                StartListenProcess(3 * 1000);
            }
            else
            {
                _logger.Info("Execute Get Backup File Type：Task");
                // Start runs on the thread pool here, so StartListenProcess below may begin before
                // the request has actually been sent.
                Task.Run(() =>
                {
                    NamePipeBaseLibrary.Instance.Start(baseInfo);
                });
                //开启10秒持续监听进度服务条互斥锁
                StartListenProcess(10 * 1000);
            }

        }
        #endregion 备份文件类型识别

        #region 文件备份预览
        //文件的请求预览数据（包括备份总大小，压缩比，进度条）
        private void RequestFilesBackupPreviewData(string backup_file_path, string query_dir)
        {
            // Requests the total size, compression ratio and progress for a file backup's preview
            // of query_dir, showing the parsing view while waiting.
            _logger.Info("Get File Backup Preview Data");
            //显示加载页面UI
            PreviewViewType = BackupRestorePreviewViewType.BackupFileParsing;
            //执行获取备份总大小，压缩比命令
            var path = new FilePreviewPipeMsgSendInfo()
            {
                Backup_file_path = backup_file_path,
                Query_dir = query_dir
            };
            // As in the type query, the serialized text only sizes the payload, counted with
            // Encoding.Default.
            string pipeData = SerializableHelper.SerializeJsonCaseName(path);
            var baseInfo = new BaseLibCommunicationSendInfo<FilePreviewPipeMsgSendInfo>()
            {
                Request_cmd = 5,
                Control_cmd = ControlCmdType.Start,
                Module_id = ModuleIdType.BackUpAndRestore,
                Has_data = true,
                Data_size = Encoding.Default.GetByteCount(pipeData),
                Data = path
            };

            //判断如果数据库表存在进行重建
            SqliteDataBaseManager.Instance.SqliteAddDataInit();

            //防止进行备份又执行切换磁盘lettle开启监听命令备份
            _checkProcessIsRestore = false;
            // SqliteAddDataInit runs before the request is sent, so the preview tables are set up
            // before any preview data comes back.
            NamePipeBaseLibrary.Instance.Start(baseInfo);

            //开启20秒持续监听进度服务条互斥锁
            StartListenProcess(20 * 1000);
        }

        /// <summary>
        /// [选择还原文件类型] 初始化构造文件/文件夹树
        /// </summary>
        private void InitTreeView()
        {
            // Replaces FilePreviewRootItems with a new collection, then selects the first root and
            // loads its children through UpdateChildren.
            var rootItems = CreateSpecialFolder();

            // A new ObservableCollection is assigned instead of clearing the old one, so the
            // binding picks up the whole root list at once.
            FilePreviewRootItems = new ObservableCollection<FileManagerItem>(rootItems);
            if (rootItems.Count > 0)
            {
                // FirstOrDefault cannot return null here because Count is above zero; an empty
                // result leaves the tree empty and nothing selected.
                var fileItem = rootItems.FirstOrDefault();
                fileItem.IsSelected = true;
                UpdateChildren(fileItem);
            }

        }

        /// <summary>
        /// 从数据库读取根目录下的文件夹并构造树节点
        /// </summary>
        private List<FileManagerItem> CreateSpecialFolder()
        {
            // Builds the top-level folder nodes from the directories table rows stored under the
            // "Root" key.
            var items = new List<FileManagerItem>();
            string rootDir = "Root";
            var dirInfos = SqliteDataBaseManager.Instance.InDatabaseDirsTableReadData(rootDir);
            // A null or empty result returns the empty list, so InitTreeView shows no roots.
            if (dirInfos == null || dirInfos.Count < 1)
            {
                return items;
            }

            foreach (var dirInfo in dirInfos)
            {
                // Every root folder starts checked and is marked IsCustom; its date comes from
                // DateTimeOffsetToDateTime applied to Last_modified_time.
                var folderItem = new FileManagerItem()
                {
                    Name = dirInfo.Name,
                    FullPath = dirInfo.Path,
                    IsDirectory = true,
                    IsCustom = true,
                    IsChecked = true,
                    IsDummy = false,
                    LastMoidifiedDate = FilesBackupSourcePreviewVM.DateTimeOffsetToDateTime(dirInfo.Last_modified_time),
                    Size = dirInfo.Size,
                    Ending = "文件夹"
                };
                // The placeholder child is marked IsDummy and linked back through CustomParent,
                // giving each folder a child entry before its real contents are read.
                var dummyItem = new FileManagerItem()
                {
                    IsDummy = true,
                    CustomParent = folderItem,
                    IsDirectory = true,
                    IsCustom = true
                };
                // The same dummy goes into both Children and FolderChildren, so both child views
                // of the node start with one entry.
                folderItem.Children.Add(dummyItem);
                folderItem.FolderChildren.Add(dummyItem);
                items.Add(folderItem);
            }
            return items;
        }
        #endregion 文件备份预览

        #region 文件备份还原
        /// <summary>
        /// 发送文件备份还原请求。进度与结束由 BackupRestoreMessage 的 FilesRestore 分支处理
        /// </summary>
        /// <param name="backup_file_path">备份文件路径</param>
        /// <param name="restore_dirs">勾选的要还原的目录与文件</param>
        private void StartExecuteFileBackupRestore(string backup_file_path, List<string> restore_dirs)
        {
            // Starts a file restore. RestoreErrorCode is reset to None, so a code left from an
            // earlier run does not reach the finish handler.
            _logger.Info("Start Restore Files");
            RestoreErrorCode = ErrorCode.None;
            // The finish handler logs this folder when the restore does not go to the original
            // location.
            _restore_Path_Explan = FileRestoreSavePath;
            // An empty Restore_path requests the original location; otherwise FileRestoreSavePath
            // is the target folder.
            var model = new FileRestorePipeMsgSendInfo()
            {
                Backup_file_path = backup_file_path,
                Restore_dirs = restore_dirs,
                Restore_path = FileRestoreToOldPath ? "" : FileRestoreSavePath
            };
            // The JSON text only sizes the payload; Data carries the model object itself.
            var jsonStr = SerializableHelper.SerializeJsonCaseName(model);
            var senddata = new BaseLibCommunicationSendInfo<FileRestorePipeMsgSendInfo>()
            {
                Request_cmd = (int)RequestCmdType.FilesRestore,
                Control_cmd = ControlCmdType.Start,
                Module_id = ModuleIdType.BackUpAndRestore,
                Has_data = true,
                Data_size = Encoding.Default.GetByteCount(jsonStr),
                Data = model
            };
            // A lost core process is shown as a failed restore, as for the disk restore.
            _checkProcessIsRestore = true;
            // _checkProcessIsRestore is set before Start, so a core process lost during the
            // request is already counted as a restore failure.
            NamePipeBaseLibrary.Instance.Start(senddata);
            // Listens for 20000 ms, the same window used for the preview request.
            StartListenProcess(20000);
        }
        #endregion 文件备份还原
    }

}
