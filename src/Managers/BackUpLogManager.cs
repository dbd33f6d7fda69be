/*
 * Keeps a per-task history of backup, restore and delete operations in one process-wide instance
 * and mirrors it to a JSON file in a Configures folder beside the running assembly. The first read
 * of Instance builds the object, and building it loads that file into BackupLogs. Each Add and
 * Delete method then changes BackupLogs in memory and at once rewrites the whole file through
 * SaveBackupLogsToFile. The Add methods reuse the first document whose GUID string matches and
 * create one only when none matches. The typed Add methods copy the task's name and type from
 * BackupTaskManager.Instance.BackupTasks at the moment of the call.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TS.MvvmLight;
using System.IO;
using WindowsPartitionManager.Models;
using System.Reflection;
using WindowsPartitionManager.Helper;
using TS.Common;

namespace WindowsPartitionManager.Managers
{
    public class BackUpLogManager : ObservableObject
    {
        /// <summary>
        /// Lazy in its default mode runs the private constructor once, on the first read of
        /// Instance, even when threads race, so the file is read at that moment and not at
        /// application start.
        /// </summary>
        private static readonly Lazy<BackUpLogManager> _instance = new Lazy<BackUpLogManager>(() => { return new BackUpLogManager(); });
        private static readonly string _logDocumentFileName = "BackupLogDocument.json"; 
        /// <summary>
        /// Rebuilt on every read from the assembly's location; for example, an assembly in C:\App
        /// gives C:\App\Configures\BackupLogDocument.json.
        /// </summary>
        private string _logDocumentPath
        {
            get
            {
                return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Configures", _logDocumentFileName);
            }
        }
        public static BackUpLogManager Instance
        {
            get
            {
                return _instance.Value;
            }
        }
        /// <summary>
        /// Starts as an empty collection, so if loading fails in the constructor the manager still
        /// works with an empty history; on a successful load BackupLogInto replaces it through the
        /// setter.
        /// </summary>
        private ObservableCollection<BackupTaskOperateDocuments> _backupLogs = new ObservableCollection<BackupTaskOperateDocuments>();
        public ObservableCollection<BackupTaskOperateDocuments> BackupLogs
        {
            get { return _backupLogs; }
            // Only a new collection reference raises this notice; adds and removes inside the
            // collection are reported by ObservableCollection itself, and every method here works
            // on whichever collection is current.
            set
            {
                if (_backupLogs != value)
                {
                    _backupLogs = value;
                    RaisePropertyChanged("BackupLogs");
                }
            }
        }

        /// <summary>
        /// Private, so the only instance is the one Instance creates, and the saved history is
        /// loaded here before any Add or Delete call can run.
        /// </summary>
        private BackUpLogManager()
        {
            BackupLogInto();
        }

        /// <summary>
        /// 创建备份任务的记录
        /// </summary>
        /// <param name="task_Guid"></param>
        /// <param name="backupFile_Path"></param>
        public void AddCreateBackupLog(string task_Guid, string backupFile_Path, long backupFile_Size)
        {
            BackupTaskOperateDocuments backupTaskOperateDocument = BackupLogs.FirstOrDefault(x => x.BackupTask_Guid == task_Guid);
            // The document is created and added even when the task lookup below finds nothing, so
            // an unknown GUID still leaves an empty document that gets saved.
            if (backupTaskOperateDocument == null)
            {
                backupTaskOperateDocument = new BackupTaskOperateDocuments(task_Guid);
                BackupLogs.Add(backupTaskOperateDocument);
            }

            // Name and type are copied from the live task list now, so a later change to the task
            // leaves this entry as it was; with no matching task nothing is recorded, but the file
            // is still rewritten.
            BackupTaskData backupTaskData = BackupTaskManager.Instance.BackupTasks.FirstOrDefault(s => s.BackupTask_Guid == task_Guid);
            if (backupTaskData != null)
            {
                // Inserting at index 0 keeps the newest entry first in every typed Add method,
                // unlike AddBackupLog, which appends at the end.
                backupTaskOperateDocument.OperateTypeInfos.Insert(0, new OperateTypeInfo()
                {
                    OperateLog_Type = OperateLogType.CreateBackupTask,
                    OperateDetailInfo = new OperateDetailInfo() {
                        BackupTask_Name = backupTaskData.BackupTask_Name,
                        BackupTask_Type = backupTaskData.BackupTask_Type,
                        BackUpFile_Path = backupFile_Path,
                        BackUpFile_Size = backupFile_Size,
                        BackUpFile_Name = Path.GetFileName(backupFile_Path),
                        Operate_Time = System.DateTime.Now,
                    },
                });
            }
            // Every call saves, so each logged operation rewrites the whole JSON file with all
            // tasks' histories.
            SaveBackupLogsToFile();
        }

        /// <summary>
        /// 删除备份文件成功的记录
        /// </summary>
        /// <param name="task_Guid"></param>
        /// <param name="backupFile_Path"></param>
        public void AddDeleteBackupFileLog(string task_Guid, string backupFile_Path, long backupFile_Size)
        {
            BackupTaskOperateDocuments backupTaskOperateDocument = BackupLogs.FirstOrDefault(x => x.BackupTask_Guid == task_Guid);
            if (backupTaskOperateDocument == null)
            {
                backupTaskOperateDocument = new BackupTaskOperateDocuments(task_Guid);
                BackupLogs.Add(backupTaskOperateDocument);
            }

            BackupTaskData backupTaskData = BackupTaskManager.Instance.BackupTasks.FirstOrDefault(s => s.BackupTask_Guid == task_Guid);
            if (backupTaskData != null)
            {
                // This entry sets no BackupTask_Type, so that field keeps whatever default
                // OperateDetailInfo gives it.
                backupTaskOperateDocument.OperateTypeInfos.Insert(0, new OperateTypeInfo()
                {
                    OperateLog_Type = OperateLogType.DeleteBackupSuccessDoccument,
                    OperateDetailInfo = new OperateDetailInfo()
                    {
                        BackupTask_Name = backupTaskData.BackupTask_Name,
                        BackUpFile_Path = backupFile_Path,
                        BackUpFile_Size = backupFile_Size,
                        BackUpFile_Name = Path.GetFileName(backupFile_Path),
                        Operate_Time = System.DateTime.Now,
                    },
                });
            }
            SaveBackupLogsToFile();
        }
        /// <summary>
        /// 备份任务还原成功的记录
        /// </summary>
        /// <param name="task_Guid"></param> 
        public void AddRestoreBackupFileSuccessLog(string task_Guid, RestoreModeType restoreModeType, string restore_Path, string restore_Completeness, string backupFile_Path, List<string> Failed_path)
        {
            BackupTaskOperateDocuments backupTaskOperateDocument = BackupLogs.FirstOrDefault(x => x.BackupTask_Guid == task_Guid);
            if (backupTaskOperateDocument == null)
            {
                backupTaskOperateDocument = new BackupTaskOperateDocuments(task_Guid);
                BackupLogs.Add(backupTaskOperateDocument);
            }

            BackupTaskData backupTaskData = BackupTaskManager.Instance.BackupTasks.FirstOrDefault(s => s.BackupTask_Guid == task_Guid);
            if (backupTaskData != null)
            {
                // Records the restore target and mode; no file size is passed in, and the
                // completeness text goes into the field that backup success entries also use.
                backupTaskOperateDocument.OperateTypeInfos.Insert(0, new OperateTypeInfo()
                {
                    OperateLog_Type = OperateLogType.ExecuteRestoreTaskSuccess,
                    OperateDetailInfo = new OperateDetailInfo()
                    {
                        BackupTask_Name = backupTaskData.BackupTask_Name,
                        BackupTask_Type = backupTaskData.BackupTask_Type,
                        BackUpFile_Path = backupFile_Path,
                        RestoreMode_Type = restoreModeType,
                        Restore_Path = restore_Path,
                        BackupOrRestore_Completeness = restore_Completeness,
                        BackUpFile_Name = Path.GetFileName(backupFile_Path),
                        FailedFilePath_Collection = Failed_path,
                        Operate_Time = System.DateTime.Now,
                    },
                });
            }
            SaveBackupLogsToFile();
        }
        /// <summary>
        /// 备份任务还原失败的记录
        /// </summary>
        /// <param name="task_Guid"></param>
        public void AddRestoreBackupFileFailedLog(string task_Guid, string backupFile_Path, ErrorCode failed_Cause, List<string> Failed_path)
        {
            BackupTaskOperateDocuments backupTaskOperateDocument = BackupLogs.FirstOrDefault(x => x.BackupTask_Guid == task_Guid);
            if (backupTaskOperateDocument == null)
            {
                backupTaskOperateDocument = new BackupTaskOperateDocuments(task_Guid);
                BackupLogs.Add(backupTaskOperateDocument);
            }

            BackupTaskData backupTaskData = BackupTaskManager.Instance.BackupTasks.FirstOrDefault(s => s.BackupTask_Guid == task_Guid);
            if (backupTaskData != null)
            {
                // Failure entries carry the ErrorCode and the caller's list of failed paths
                // alongside the task name, type and file name.
                backupTaskOperateDocument.OperateTypeInfos.Insert(0, new OperateTypeInfo()
                {
                    OperateLog_Type = OperateLogType.ExecuteRestoreTaskFailed,
                    OperateDetailInfo = new OperateDetailInfo()
                    {
                        BackupTask_Name = backupTaskData.BackupTask_Name,
                        BackupTask_Type = backupTaskData.BackupTask_Type,
                        BackUpFile_Path = backupFile_Path,
                        BackUpFile_Name = Path.GetFileName(backupFile_Path),
                        Failed_Cause = failed_Cause,
                        FailedFilePath_Collection = Failed_path,
                        Operate_Time = System.DateTime.Now,
                    },
                });
            }
            SaveBackupLogsToFile();
        }
        /// <summary>
        /// 备份任务执行成功的记录
        /// </summary>
        /// <param name="task_Guid"></param>
        public void AddBackupSuccessLog(string task_Guid, BackupExtentType backupExtentType, string backup_Completeness, string backupFile_Path, long backupFile_Size, List<string> Failed_path)
        {
            BackupTaskOperateDocuments backupTaskOperateDocument = BackupLogs.FirstOrDefault(x => x.BackupTask_Guid == task_Guid);
            if (backupTaskOperateDocument == null)
            {
                backupTaskOperateDocument = new BackupTaskOperateDocuments(task_Guid);
                BackupLogs.Add(backupTaskOperateDocument);
            }

            BackupTaskData backupTaskData = BackupTaskManager.Instance.BackupTasks.FirstOrDefault(s => s.BackupTask_Guid == task_Guid);
            if (backupTaskData != null)
            {
                // Besides the task fields, stores the backup extent, the resulting file size and
                // the completeness text passed by the caller.
                backupTaskOperateDocument.OperateTypeInfos.Insert(0, new OperateTypeInfo()
                {
                    OperateLog_Type = OperateLogType.ExecuteBackupTaskSuccess,
                    OperateDetailInfo = new OperateDetailInfo()
                    {
                        BackupTask_Name = backupTaskData.BackupTask_Name,
                        BackupExtent_Type = backupExtentType,
                        BackupTask_Type = backupTaskData.BackupTask_Type,
                        BackUpFile_Path = backupFile_Path,
                        BackUpFile_Size = backupFile_Size,
                        BackupOrRestore_Completeness = backup_Completeness,
                        BackUpFile_Name = Path.GetFileName(backupFile_Path),
                        FailedFilePath_Collection = Failed_path,
                        Operate_Time = System.DateTime.Now,
                    },
                });
            }
            SaveBackupLogsToFile();
        }
        /// <summary>
        /// 备份任务执行失败的记录
        /// </summary>
        /// <param name="task_Guid"></param>    
        public void AddBackupFailedLog(string task_Guid, string backupFile_Path, long backup_size, ErrorCode failed_Cause, List<string> Failed_path)
        {
            BackupTaskOperateDocuments backupTaskOperateDocument = BackupLogs.FirstOrDefault(x => x.BackupTask_Guid == task_Guid);
            if (backupTaskOperateDocument == null)
            {
                backupTaskOperateDocument = new BackupTaskOperateDocuments(task_Guid);
                BackupLogs.Add(backupTaskOperateDocument);
            }

            BackupTaskData backupTaskData = BackupTaskManager.Instance.BackupTasks.FirstOrDefault(s => s.BackupTask_Guid == task_Guid);
            if (backupTaskData != null)
            {
                // Unlike the restore failure entry, this one also stores the size of the backup
                // file passed in.
                backupTaskOperateDocument.OperateTypeInfos.Insert(0, new OperateTypeInfo()
                {
                    OperateLog_Type = OperateLogType.ExecuteBackupTaskFailed,
                    OperateDetailInfo = new OperateDetailInfo()
                    {
                        BackupTask_Name = backupTaskData.BackupTask_Name,
                        BackupTask_Type = backupTaskData.BackupTask_Type,
                        BackUpFile_Path = backupFile_Path,
                        BackUpFile_Name = Path.GetFileName(backupFile_Path),
                        BackUpFile_Size = backup_size,
                        Failed_Cause = failed_Cause,
                        FailedFilePath_Collection = Failed_path,
                        Operate_Time = System.DateTime.Now,
                    },
                });
            }
            SaveBackupLogsToFile();
        }

        #region

        /// <summary>
        /// General form: the caller builds the whole OperateDetailInfo, no task lookup happens, so
        /// Operate_Time and names are whatever the caller set, and the entry goes to the end of the
        /// list rather than the front.
        /// </summary>
        public void AddBackupLog(string task_Guid, OperateLogType operateLogType, OperateDetailInfo operateDetailInfo)
        {
            BackupTaskOperateDocuments backupTaskOperateDocument = BackupLogs.FirstOrDefault(x => x.BackupTask_Guid == task_Guid);
            if (backupTaskOperateDocument == null)
            {
                backupTaskOperateDocument = new BackupTaskOperateDocuments(task_Guid);
                BackupLogs.Add(backupTaskOperateDocument);
            }

            backupTaskOperateDocument.OperateTypeInfos.Add(new OperateTypeInfo()
            {
                OperateLog_Type = operateLogType,
                OperateDetailInfo = operateDetailInfo,
            });
            SaveBackupLogsToFile();
        }
        #endregion
        /// <summary>
        /// Removes only the first document with this GUID and then saves; returns false and writes
        /// nothing when none matches.
        /// </summary>
        public bool DeleteBackupLog(string task_Guid)
        {
            BackupTaskOperateDocuments backupTaskOperateDocument = BackupLogs.Where(x => x.BackupTask_Guid == task_Guid).FirstOrDefault();
            if (backupTaskOperateDocument != null)
            {
                BackupLogs.Remove(backupTaskOperateDocument);
                SaveBackupLogsToFile();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Serializes a list copy of BackupLogs; any error is logged and swallowed, so a caller
        /// cannot tell a failed save from a good one.
        /// </summary>
        public void SaveBackupLogsToFile()
        {
            try
            {
                // The new content is written to a temporary file first and only then takes the
                // place of the old file, so a failed write leaves the previous history in place.
                string directoryName = Path.GetDirectoryName(_logDocumentPath);
                if (!File.Exists(directoryName))
                {
                    // CreateDirectory does nothing when the folder already exists, so calling it
                    // on every save is harmless.
                    Directory.CreateDirectory(directoryName);
                }
                string value = JsonConvert.SerializeObject(BackupLogs.ToList(), Formatting.Indented);
                string tempPath = _logDocumentPath + ".tmp";
                File.WriteAllText(tempPath, value);
                if (File.Exists(_logDocumentPath))
                {
                    // File.Move with two arguments throws when the target exists, so the old file
                    // has to be deleted before the temporary one is renamed.
                    File.Delete(_logDocumentPath);
                }
                File.Move(tempPath, _logDocumentPath);
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Info("SaveBackupLogsToFile Error:" + ex.Message);
            }
        }
        /// <summary>
        /// On any failure, including a throw from the .bak copy in ReadJson, the error is logged
        /// and BackupLogs keeps its initial empty collection, which the next save then writes over
        /// the file.
        /// </summary>
        private void BackupLogInto()
        {
            try
            {
                List<BackupTaskOperateDocuments> backupTaskOperateDocuments = ReadJson<BackupTaskOperateDocuments>(_logDocumentPath);
                BackupLogs = new ObservableCollection<BackupTaskOperateDocuments>(backupTaskOperateDocuments);
            } catch (Exception ex)
            {
                LoggerHelper.Log.Info("BackupLogInto is Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Never returns null. It returns an empty list for an empty path, a missing file, a JSON
        /// null literal, or any read or parse error, which it logs; a file it cannot read is
        /// first copied to "<name>.bak", and a failed copy throws.
        /// </summary>
        private List<T> ReadJson<T>(string filePath)
        {
            LoggerHelper.Log.Info("ReadJson Start");
            List<T> data = new List<T>();
            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    return data;
                }
                if (!File.Exists(filePath))
                {
                    LoggerHelper.Log.Info("file not exites,path is " + filePath);
                    return data;
                }
                // Null values in the JSON are skipped, so the matching properties keep the values
                // the types' constructors give them.
                List<T> list = JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(filePath), new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                if (list != null)
                {
                    data = list;
                }
                return data;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Info("ReadJson is Error:" + ex.Message);
                // The unreadable file is kept as "<name>.bak", as the next save replaces it.
                File.Copy(filePath, filePath + ".bak", true);
            }
            return data;
        }
    }
}
