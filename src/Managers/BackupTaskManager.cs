/*
 * Keeps one lazily created, in-memory list of backup tasks, each with its own list of successful
 * backup documents, and mirrors that list to a JSON file in a "Configures" folder beside the
 * running assembly. The list is loaded once when the instance is first used, and most changes that
 * touch configured tasks write it back. Callers find tasks and documents by GUID string, and a
 * null or empty GUID matches nothing in most lookups. Adding a task places it at the top,
 * selected, after dropping any earlier task that was never configured. The add also disables the
 * configured tasks until EnableAllBackupTask runs or the unconfigured task is removed. Deleting
 * backup files on disk and removing task or document records are separate calls.
 */
using Newtonsoft.Json;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Reflection;
using System.IO;
using TS.MvvmLight;

namespace WindowsPartitionManager.Managers
{
    /// <summary>
    /// Derives from ObservableObject so that replacing the whole BackupTasks collection raises a
    /// property change. Adds, removes and moves inside the collection are reported by the
    /// ObservableCollection itself.
    /// </summary>
    public class BackupTaskManager : ObservableObject
    {
        /// <summary>
        /// File name of the task store, which ConfigurePath combines with the assembly folder.
        /// </summary>
        private static readonly string _configureFileName = "BackupConfigure.json";

        /// <summary>
        /// Lazy&lt;T&gt; with its default mode runs the private constructor at most once, even when
        /// several threads reach Instance together. That constructor is also where the file is
        /// read.
        /// </summary>
        private static readonly Lazy<BackupTaskManager> _instance = new Lazy<BackupTaskManager>(() => new BackupTaskManager());
        /// <summary>
        /// Rebuilt on each access. For an assembly in "C:\App", it resolves to
        /// "C:\App\Configures\BackupConfigure.json".
        /// </summary>
        private string ConfigurePath => Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Configures", _configureFileName);

        public static BackupTaskManager Instance
        {
            // The first read here triggers BackupTaskInto, so the saved tasks are in memory before
            // any caller sees the list.
            get { return _instance.Value; }
        }

        

        
        /// <summary>
        /// The setter raises "BackupTasks" only when a different collection instance is assigned.
        /// Assigning the same instance again is ignored.
        /// </summary>
        public ObservableCollection<BackupTaskData> BackupTasks
        {
            get { return _backupTasks; }
            set
            {
                if (_backupTasks != value)
                {
                    _backupTasks = value;
                    RaisePropertyChanged("BackupTasks");
                }
            }
        }
        /// <summary>
        /// Starts as an empty collection, so BackupTasks is never null even if loading from the
        /// file fails.
        /// </summary>
        private ObservableCollection<BackupTaskData> _backupTasks = new ObservableCollection<BackupTaskData>();



        /// <summary>
        /// Private, so the only instance is the one built by _instance.
        /// </summary>
        private BackupTaskManager()
        {
            // Loading happens in the constructor. Any read or parse error is logged inside
            // BackupTaskInto and leaves the empty list in place.
            BackupTaskInto();
        }





        #region 操作备份任务
        /// <summary>
        /// 添加新的备份任务
        /// </summary>
        /// <param name="backupTaskType"></param>
        /// <returns></returns>
        public string AddNewBackupTask(BackupTaskType backupTaskType)
        {
            // Default suffix. The typed cases overwrite it from GetBackupTaskNameID, and the None
            // and import cases never use it.
            int Name_ID = 1;
            // Generated before the switch and returned for every new task. When an import task
            // already exists, this GUID is discarded and the existing task's GUID is returned
            // instead.
            Guid Backup_Guid = Guid.NewGuid();
            string Backup_Name = LanguageHelper.GetString("Backup_NewBackupTask_Text");

            // Stamped on every call, including the import case that returns early.
            GAUserBackUpOperation.CreateBackupTaskTime = DateTime.Now;

            switch (backupTaskType)
            {
                case BackupTaskType.None:
                    {
                        // Keeps at most one unconfigured, non-import task in the list. The removal
                        // also marks the first remaining non-import task selected, just before the
                        // new task is inserted as selected too.
                        if (HasNotConfigureBackupTaskData())
                        {
                            RemoveNotConfigureBackupTask();
                        }

                        // The None case sets no BackupTask_Type and adds no number to the name.
                        Backup_Name = LanguageHelper.GetString("Backup_NewBackupTask_Text");
                        BackupTasks.Insert(0, new BackupTaskData
                        {
                            BackupTask_Guid = Backup_Guid.ToString(),
                            BackupTask_Name = Backup_Name,
                            IsSelected = true
                        });
                    }
                    break;
                case BackupTaskType.FilesBackup:
                    {
                        if (HasNotConfigureBackupTaskData())
                        {
                            RemoveNotConfigureBackupTask();
                        }
                        Backup_Name = LanguageHelper.GetString("Backup_MainPage_FilesBackup_Text");
                        // For example, if the FilesBackup tasks have BackupTask_Type_ID 1 and 3,
                        // Name_ID is 4. The name is then the localized text with "4" appended and
                        // no separator.
                        Name_ID = GetBackupTaskNameID(backupTaskType);

                        // Inserting at index 0 puts the new task at the top of the list, ahead of
                        // the loaded tasks, which are sorted newest first.
                        BackupTasks.Insert(0, new BackupTaskData
                        {
                            BackupTask_Guid = Backup_Guid.ToString(),
                            BackupTask_Name = string.Format("{0}{1}", Backup_Name, Name_ID),
                            BackupTask_Type = backupTaskType,
                            IsSelected = true,
                        });
                    }
                    break;
                case BackupTaskType.SystemBackup:
                    {
                        if (HasNotConfigureBackupTaskData())
                        {
                            RemoveNotConfigureBackupTask();
                        }
                        Backup_Name = LanguageHelper.GetString("Backup_MainPage_SystemBackup_Text");
                        Name_ID = GetBackupTaskNameID(backupTaskType);

                        BackupTasks.Insert(0, new BackupTaskData
                        {
                            BackupTask_Guid = Backup_Guid.ToString(),
                            BackupTask_Name = string.Format("{0}{1}", Backup_Name, Name_ID),
                            BackupTask_Type = backupTaskType,
                            IsSelected = true,
                        });
                    }
                    break;
                case BackupTaskType.DiskOrPartitionBackup:
                    {
                        if (HasNotConfigureBackupTaskData())
                        {
                            RemoveNotConfigureBackupTask();
                        }
                        Backup_Name = LanguageHelper.GetString("Backup_DiskOrPart_TaskName");
                        Name_ID = GetBackupTaskNameID(backupTaskType);

                        BackupTasks.Insert(0, new BackupTaskData
                        {
                            BackupTask_Guid = Backup_Guid.ToString(),
                            BackupTask_Name = string.Format("{0}{1}", Backup_Name, Name_ID),
                            BackupTask_Type = backupTaskType,
                            IsSelected = true
                        });
                    }
                    break;
                case BackupTaskType.UserImpartBackup:
                    {
                        // The import task is a single shared entry. It is created already in
                        // BackupSuccess state, so the save filter keeps it. It is appended at the
                        // end and left unselected.
                        if (!HasUserImpartBackupBackupTask())
                        {
                            Backup_Name = LanguageHelper.GetString("Backup_UserImport_Text"); //导入备份任务
                            BackupTasks.Add(new BackupTaskData
                            {
                                BackupTask_Guid = Backup_Guid.ToString(),
                                BackupTask_Name = Backup_Name,
                                BackupTask_Type = backupTaskType,
                                TaskExecute_CurrentState = BackupTaskExecuteState.BackupSuccess,
                                TaskExecute_State = BackupTaskExecuteState.BackupSuccess,
                                IsSelected = false,
                            });

                            // Returning here skips the disabling loop below, so importing never
                            // disables other tasks.
                            return Backup_Guid.ToString();
                        }
                        else
                        {
                            // The existing import task is reused, and no second entry is added.
                            return BackupTasks.FirstOrDefault(e => e.BackupTask_Type == BackupTaskType.UserImpartBackup).BackupTask_Guid;
                        }
                    }
            }

            //禁用当前列表中所有已配置的备份任务
            foreach (var item in BackupTasks.ToList())
            {
                // Disables every task whose current state is not NotConfigure, including the
                // import task. Only unconfigured tasks stay enabled. EnableAllBackupTask or
                // RemoveBackupTask on the unconfigured task turns the others back on.
                if (item.TaskExecute_CurrentState != BackupTaskExecuteState.NotConfigure)
                {
                    item.IsEnabled = false;
                }
            }

            // This GUID is the key callers pass to AddBackupSuccessDocument, UpdateBackupTaskData
            // and the other lookups.
            return Backup_Guid.ToString();
        }

        /// <summary>
        /// 添加创建或升级备份文件地址
        /// </summary>
        /// <param name="backuptask_guid"></param>
        /// <param name="file_path"></param>
        /// <param name="document_guid"></param>
        /// <returns></returns>
        public string AddBackupSuccessDocument(string backuptask_guid, string file_path,string document_guid = "")
        {
            // Stays empty when the task is not found, which is how callers can tell that nothing
            // was recorded.
            string document_guid_result = string.Empty;

            // The empty-GUID check makes a null or empty argument match no task, even a task whose
            // own GUID is empty.
            BackupTaskData backupTaskData = BackupTasks.FirstOrDefault(e => !string.IsNullOrEmpty(backuptask_guid) && e.BackupTask_Guid == backuptask_guid);
            if (backupTaskData != null)
            {
                // One timestamp is shared by the task's TaskExecute_Success_Time and the new
                // document's Backup_Success_Time. This keeps the newest document and the task
                // fields in step, which RemoveBackupSuccessDocument relies on.
                DateTime datetime = DateTime.Now;
                // A caller-supplied document GUID is kept as is, so a document can be recorded
                // under a GUID chosen earlier; otherwise a new one is made.
                if (string.IsNullOrEmpty(document_guid))
                {
                    document_guid_result = Guid.NewGuid().ToString();
                }
                else
                {
                    document_guid_result = document_guid;
                }

                //完成备份任务
                backupTaskData.TaskExecute_CurrentState = BackupTaskExecuteState.BackupSuccess;
                // Moving the current state away from NotConfigure is what lets
                // SaveBackupTaskDatasToFile include this task.
                backupTaskData.TaskExecute_State = BackupTaskExecuteState.BackupSuccess;
                backupTaskData.TaskExecute_Success_Time = datetime;
                backupTaskData.BackupResource_CurrentPath = file_path;
                // Both path fields point to the newest file, and DeleteBackupFile checks each of
                // them.
                backupTaskData.BackupResource_Path = file_path;


                // Newest documents go first. The name uses the task's current Backup_Name_ID: for
                // a task "Files2" with ID 3, the document is "Files2-3" and the ID then becomes 4.
                backupTaskData.BackupSuccessDocuments.Insert(0, new BackupSuccessDocument
                {
                    BackupTask_Guid = backuptask_guid,
                    Backup_Guid = document_guid_result,
                    Backup_Name = string.Format("{0}-{1}", backupTaskData.BackupTask_Name, backupTaskData.Backup_Name_ID),
                    Backup_Extent = BackupExtentType.Complete,
                    Backup_Success_Time = datetime,
                    BackupFile_Path = file_path
                });

                //增加备份文件下一个备份名称编号
                backupTaskData.Backup_Name_ID = backupTaskData.Backup_Name_ID + 1;

                //保存备份任务到文件
                SaveBackupTaskDatasToFile();
            }
            else
            {
                // No state changes and no save happen on this path, and the returned GUID is
                // empty.
                LoggerHelper.Log.Info("Add Backup Success Document Error:" + backuptask_guid);
            }

            // Returns the document GUID that was used, new or passed in.
            return document_guid_result;
        }


        /// <summary>
        /// 启用所有备份任务
        /// </summary>
        public void EnableAllBackupTask()
        {
            // Iterates over a snapshot from ToList. This undoes the disabling done by
            // AddNewBackupTask.
            foreach (var item in BackupTasks.ToList())
            {
                item.IsEnabled = true;
            }
        }

        /// <summary>
        /// 删除当前未配置的备份任务
        /// </summary>
        public void RemoveNotConfigureBackupTask()
        {
            // Removes only the first unconfigured, non-import task. AddNewBackupTask never leaves
            // more than one, because it calls this before each insert.
            BackupTaskData backupTaskData = BackupTasks.FirstOrDefault(e => e.TaskExecute_CurrentState == BackupTaskExecuteState.NotConfigure && e.BackupTask_Type != BackupTaskType.UserImpartBackup);
            if (backupTaskData != null)
            {
                BackupTasks.Remove(backupTaskData);
            }

            // Selects the first non-import task left, if any. The IsSelected flags on the other
            // tasks are not touched here.
            BackupTaskData backupTaskData2 = BackupTasks.FirstOrDefault(e =>e.BackupTask_Type != BackupTaskType.UserImpartBackup);
            if (backupTaskData2 != null)
            {
                backupTaskData2.IsSelected = true;
            }
        }

        /// <summary>
        /// 移除备份任务
        /// </summary>
        /// <param name="backuptask_guid"></param>
        public void RemoveBackupTask(string backuptask_guid)
        {
            // Removes the record only. Files on disk are deleted by DeleteBackupFile, which needs
            // the record, so it must run before this call.
            var backupTask = BackupTasks.FirstOrDefault(e => !string.IsNullOrEmpty(backuptask_guid) && e.BackupTask_Guid == backuptask_guid);
            if (backupTask != null)
            {
                BackupTasks.Remove(backupTask);

                // Only configured tasks are in the file, so only their removal needs a save. An
                // unconfigured task was never written.
                if (backupTask.TaskExecute_CurrentState != BackupTaskExecuteState.NotConfigure)
                {
                    //保存备份任务到文件
                    SaveBackupTaskDatasToFile();
                }
                else
                {
                    //解除当前列表中所有备份任务的禁用状态
                    foreach (var item in BackupTasks.ToList())
                    {
                        // Removing the unconfigured task ends the editing that AddNewBackupTask
                        // began, so every remaining task is enabled again.
                        item.IsEnabled = true;
                    }
                }
            }
            else
            {
                // Even when nothing is removed, the selection step below still runs.
                LoggerHelper.Log.Info("Remove Backup Task Error:" + backuptask_guid);
            }


            // Selects the first non-import task, so the list keeps a selection after the removal.
            BackupTaskData backupTaskData = BackupTasks.FirstOrDefault(e => e.BackupTask_Type != BackupTaskType.UserImpartBackup);
            if (backupTaskData != null)
            {
                backupTaskData.IsSelected = true;
            }
        }

        /// <summary>
        /// 移除备份任务成功文件
        /// </summary>
        /// <param name="backup_success_guid"></param>
        public void RemoveBackupSuccessDocument(string backup_success_guid)
        {
            // Searches the documents of all tasks, since only the document GUID is known.
            var backupSuccessDocument = BackupTasks.SelectMany(e => e.BackupSuccessDocuments)
                .FirstOrDefault(document => !string.IsNullOrEmpty(backup_success_guid) && document.Backup_Guid == backup_success_guid);
            if (backupSuccessDocument != null)
            {
                // The owning task is found through the document's BackupTask_Guid. If no such task
                // exists, nothing is removed or saved.
                var backupTaskData = BackupTasks.FirstOrDefault(e => e.BackupTask_Guid == backupSuccessDocument.BackupTask_Guid);
                if (backupTaskData != null)
                {
                    // For regular tasks, the task-level fields only need changing when the removed
                    // document was the newest. The newest is found before removal so it can be
                    // compared with the removed one.
                    if (backupTaskData.BackupTask_Type != BackupTaskType.UserImpartBackup)
                    {
                        //获取当前任务中时间最新的一个新文件
                        var backupSuccessDocument2 = backupTaskData.BackupSuccessDocuments.OrderByDescending(e => e.Backup_Success_Time).FirstOrDefault();

                        //移除选择要删除的任务
                        backupTaskData.BackupSuccessDocuments.Remove(backupSuccessDocument);

                        //判断删除的是否为时间最新的文件
                        if (backupSuccessDocument2 != null && backupSuccessDocument.Backup_Guid == backupSuccessDocument2.Backup_Guid)
                        {
                            //设置当前任务中第一条记录为最新的记录
                            //获取当前任务中时间最新的一个新文件
                            var backupSuccessDocument3 = backupTaskData.BackupSuccessDocuments.OrderByDescending(e => e.Backup_Success_Time).FirstOrDefault();
                            // The task's success time and both paths move to the next-newest
                            // document.
                            if (backupSuccessDocument3 != null)
                            {
                                // The task's success time becomes that document's time.
                                backupTaskData.TaskExecute_Success_Time = backupSuccessDocument3.Backup_Success_Time;
                                backupTaskData.BackupResource_CurrentPath = backupSuccessDocument3.BackupFile_Path;
                                backupTaskData.BackupResource_Path = backupSuccessDocument3.BackupFile_Path;

                                // The try/catch makes a failure in parsing the number leave
                                // Backup_Name_ID unchanged, with no log.
                                try
                                {
                                    string backup_name = backupSuccessDocument3.Backup_Name;
                                    if (!string.IsNullOrEmpty(backup_name))
                                    {
                                        // Matches the last run of digits followed only by
                                        // non-digits up to the end. For "Files2-7" that is "7", so
                                        // Backup_Name_ID becomes 8. A name ending without digits
                                        // after a number, like "Files2-7a", still yields "7".
                                        var match = System.Text.RegularExpressions.Regex.Match(backup_name, @"\d+(?=\D*$)");
                                        // int.TryParse fails for a digit run longer than int can
                                        // hold, and the ID is then left as it was.
                                        if (match.Success && !string.IsNullOrEmpty(match.Value) && int.TryParse(match.Value,out int nameNumber))
                                        {
                                            backupTaskData.Backup_Name_ID = nameNumber + 1;
                                        }
                                    }
                                }
                                catch { }
                            }
                            else
                            {
                                // With no documents left, numbering restarts, so the next document
                                // name ends in "-0".
                                backupTaskData.Backup_Name_ID = 0;
                            }
                        }
                    }
                    else
                    {
                        // The import task has no path or time fields to fix. Only its next number
                        // is recomputed from the newest remaining document.
                        backupTaskData.BackupSuccessDocuments.Remove(backupSuccessDocument);
                        var backupSuccessDocument3 = backupTaskData.BackupSuccessDocuments.OrderByDescending(e => e.Backup_Success_Time).FirstOrDefault();
                        if (backupSuccessDocument3 != null)
                        {
                            try
                            {
                                string backup_name = backupSuccessDocument3.Backup_Name;
                                if (!string.IsNullOrEmpty(backup_name))
                                {
                                    var match = System.Text.RegularExpressions.Regex.Match(backup_name, @"\d+(?=\D*$)");
                                    if (match.Success && !string.IsNullOrEmpty(match.Value) && int.TryParse(match.Value, out int nameNumber))
                                    {
                                        backupTaskData.Backup_Name_ID = nameNumber + 1;
                                    }
                                }
                            }
                            catch { }
                        }
                        else
                        {
                            // An import task with no documents left also restarts its numbering at
                            // 0.
                            backupTaskData.Backup_Name_ID = 0;
                        }
                    }

                    //保存备份任务到文件
                    SaveBackupTaskDatasToFile();
                }
            }
            else
            {
                // Only an unknown document GUID is logged. A document whose owning task is missing
                // is skipped silently.
                LoggerHelper.Log.Info("Remove Backup Success Document Error:" + backup_success_guid);
            }
        }

        /// <summary>
        /// 更新备份任务成功文件
        /// </summary>
        /// <param name="backup_success_guid"></param>
        /// <param name="updateAction"></param>
        public void UpdateBackupSuccessDocument(string backup_success_guid, Action<BackupSuccessDocument> updateAction)
        {
            //获取当前备份任务中所有关联的备份成功备份文件
            var backupSuccessDocument = BackupTasks.SelectMany(e => e.BackupSuccessDocuments)
                .FirstOrDefault(document => !string.IsNullOrEmpty(backup_success_guid) && document.Backup_Guid == backup_success_guid);
            // The action changes the live document object in the list, not a copy.
            if (backupSuccessDocument != null)
            {
                updateAction(backupSuccessDocument);
            }
            else
            {
                // The save below runs even when no document matched.
                LoggerHelper.Log.Info("Update Backup Success Document Error:" + backup_success_guid);
            }

            //保存备份任务到文件
            SaveBackupTaskDatasToFile();
        }

        /// <summary>
        /// 更新备份任务数据
        /// </summary>
        /// <param name="backuptask_guid"></param>
        /// <param name="updateAction"></param>
        public void UpdateBackupTaskData(string backuptask_guid, Action<BackupTaskData> updateAction)
        {
            // Unlike UpdateBackupSuccessDocument, this does not save. A caller that wants the
            // change kept must call SaveBackupTaskDatasToFile afterwards.
            BackupTaskData backupTaskData = BackupTasks.FirstOrDefault(e => !string.IsNullOrEmpty(backuptask_guid) && e.BackupTask_Guid == backuptask_guid);
            if (backupTaskData != null)
            {
                // The action runs on the live task object, so bound views see the change only if
                // BackupTaskData raises its own notifications.
                updateAction(backupTaskData);
                return;
            }

            LoggerHelper.Log.Info("Update Backup Task Data Error:" + backuptask_guid);
        }

        /// <summary>
        /// 更新指定任务名称(编辑备份/恢复任务时，每次修改备份任务类型时调用一次)
        /// </summary>
        /// <param name="backuptask_guid"></param>
        /// <param name="backupTaskType"></param>
        public void UpdateBackupTaskName(string backuptask_guid, BackupTaskType backupTaskType)
        {
            // Only the name is changed here. BackupTask_Type is not set, and nothing is saved.
            BackupTaskData backupTaskData = BackupTasks.FirstOrDefault(e => !string.IsNullOrEmpty(backuptask_guid) && e.BackupTask_Guid == backuptask_guid);
            // Unused by the None and import cases, which leave the name as it was.
            string Backup_Name = LanguageHelper.GetString("Backup_MainPage_FilesBackup_Text");
            if (backupTaskData != null)
            {
                int Name_ID = 1;
                switch (backupTaskType)
                {
                    case BackupTaskType.None:
                    // None and import tasks keep their names.
                    case BackupTaskType.UserImpartBackup:
                        break;
                    case BackupTaskType.FilesBackup://文件备份
                        {
                            // Counts tasks of the target type, including this task if it already
                            // has that type. Unlike AddNewBackupTask, the name is formatted with a
                            // space, giving "<text> 4".
                            Name_ID = GetBackupTaskNameID(BackupTaskType.FilesBackup);
                            Backup_Name = LanguageHelper.GetString("Backup_MainPage_FilesBackup_Text");
                            backupTaskData.BackupTask_Name = string.Format("{0} {1}", Backup_Name, Name_ID);
                        }
                        break;
                    case BackupTaskType.SystemBackup://系统备份
                        {
                            Name_ID = GetBackupTaskNameID(BackupTaskType.SystemBackup);
                            Backup_Name = LanguageHelper.GetString("Backup_MainPage_SystemBackup_Text");
                            backupTaskData.BackupTask_Name = string.Format("{0} {1}", Backup_Name, Name_ID);
                        }
                        break;
                    case BackupTaskType.DiskOrPartitionBackup://磁盘或分区备份
                        {
                            Name_ID = GetBackupTaskNameID(BackupTaskType.DiskOrPartitionBackup);
                            Backup_Name = LanguageHelper.GetString("Backup_DiskOrPart_TaskName");
                            backupTaskData.BackupTask_Name = string.Format("{0} {1}", Backup_Name, Name_ID);
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                LoggerHelper.Log.Info("Update Backup Task Name Error:" + backuptask_guid);
            }
        }
        #endregion


        /// <summary>
        /// 选中第一个非导入备份任务并返回其ID
        /// </summary>
        /// <returns></returns>
        public string SetFirstBackTaksIsSelect()
        {
            // Returns an empty string when the list holds no non-import task.
            string currentSelectGuid = string.Empty;
            var backuptasklist = BackupTasks;
            if (backuptasklist.Count() > 0)
            {
                BackupTaskData backupTaskData = BackupTasks.FirstOrDefault(e => e.BackupTask_Type != BackupTaskType.UserImpartBackup);
                if (backupTaskData != null)
                {
                    currentSelectGuid = backupTaskData.BackupTask_Guid;
                    // The IsSelected flags on the other tasks are left as they are.
                    backupTaskData.IsSelected = true;
                }
            }
            return currentSelectGuid;
        }

        /// <summary>
        /// 判断是否有未配置的备份任务
        /// </summary>
        /// <returns></returns>
        public bool HasNotConfigureBackupTaskData()
        {
            // Uses the same filter as RemoveNotConfigureBackupTask, so a true result means that
            // method will remove something.
            return BackupTasks.Where(e => e.TaskExecute_CurrentState == BackupTaskExecuteState.NotConfigure && e.BackupTask_Type != BackupTaskType.UserImpartBackup).Count() > 0;
        }

        /// <summary>
        /// 判断是否有导入备份任务
        /// </summary>
        /// <returns></returns>
        public bool HasUserImpartBackupBackupTask()
        {
            // The result is true if at least one task has the import type. AddNewBackupTask never
            // creates a second one.
            return BackupTasks.Where(e => e.BackupTask_Type == BackupTaskType.UserImpartBackup).Count() > 0;
        }


        /// <summary>
        /// 获取导入备份配置guid值
        /// </summary>
        /// <returns></returns>
        public string GetIsUserImpartBackupBackupTypeID()
        {
            // Returns an empty string when there is no import task.
            string id = string.Empty;
            var data = BackupTasks.FirstOrDefault(e => e.BackupTask_Type == BackupTaskType.UserImpartBackup);
            if (data != null)
            {
                id = data.BackupTask_Guid;
            }
            return id;
        }

        /// <summary>
        /// 获取备份任务成功备份信息
        /// </summary>
        /// <param name="backup_guid"></param>
        /// <returns></returns>
        public BackupSuccessDocument GetBackupSuccessDocument(string backup_guid)
        {
            // Unlike the other lookups, this does not reject a null or empty GUID. It returns null
            // when no document matches.
            return BackupTasks.SelectMany(e => e.BackupSuccessDocuments).FirstOrDefault(document => document.Backup_Guid == backup_guid);
        }


        /// <summary>
        /// 获取备份任务            
        /// </summary>
        /// <param name="backuptask_guid"></param>
        /// <returns></returns>
        public BackupTaskData GetBackupTaskDataIsID(string backuptask_guid)
        {
            // A null or empty GUID matches nothing, and the miss is logged before returning null.
            BackupTaskData backupTaskData = BackupTasks.FirstOrDefault(e => !string.IsNullOrEmpty(backuptask_guid) && e.BackupTask_Guid == backuptask_guid);
            if (backupTaskData != null)
            {
                return backupTaskData;
            }
           
            LoggerHelper.Log.Info("Get Backup Task Data Is ID Error:" + backuptask_guid);
            return null;
        }

        /// <summary>
        /// 获取指定备份任务备份类型
        /// </summary>
        /// <param name="backuptask_guid"></param>
        /// <returns></returns>
        public BackupTaskType GetIsSelectedBackupTaskType(string backuptask_guid)
        {
            // None is returned both for a missing task and for a task whose type is None.
            BackupTaskType backupTaskType = BackupTaskType.None;

            BackupTaskData backupTaskData = BackupTasks.FirstOrDefault(e => !string.IsNullOrEmpty(backuptask_guid) && e.BackupTask_Guid == backuptask_guid);
            if (backupTaskData != null)
            {
                backupTaskType = backupTaskData.BackupTask_Type;
            }
            else
            {
                LoggerHelper.Log.Info("Get Is Selected Backup Task Type Error:" + backuptask_guid);
            }

            return backupTaskType;
        }

        /// <summary>
        /// 获取当前选中的备份任务ID
        /// </summary>
        /// <returns></returns>
        public string GetIsSelectedBackupTaskID()
        {
            string backuptaskGuid = string.Empty;

            // If several tasks are flagged IsSelected, the first one in list order is returned.
            BackupTaskData backupTaskData = BackupTasks.FirstOrDefault(e => e.IsSelected);
            if (backupTaskData != null)
            {
                backuptaskGuid = backupTaskData.BackupTask_Guid;
            }

            return backuptaskGuid;
        }

        /// <summary>
        /// 删除备份文件
        /// </summary>
        /// <param name="backuptask_guid"></param>
        /// <param name="issuccess_guid"></param>
        public void DeleteBackupFile(string backuptask_guid, bool issuccess_guid = false)
        {
            // The flag changes what the string means: true means a document GUID with one file to
            // delete, and false means a task GUID with all its files.
            if (issuccess_guid)
            {
                var backupSuccessDocument = BackupTasks.SelectMany(e => e.BackupSuccessDocuments)
               .FirstOrDefault(document => !string.IsNullOrEmpty(backuptask_guid) && document.Backup_Guid == backuptask_guid);
                // Only existing files are handled. A file that is missing is skipped without a
                // log.
                if (backupSuccessDocument != null && File.Exists(backupSuccessDocument.BackupFile_Path))
                {
                    try
                    {
                        BackupTaskData backupTaskData = BackupTasks.FirstOrDefault(e => e.BackupTask_Guid == backupSuccessDocument.BackupTask_Guid);
                        // Detects the layout where a file sits in a folder of the same name. For
                        // "D:\B\Img1\Img1.vhd" the parent is "Img1", which equals the file name
                        // without extension, so the whole "D:\B\Img1" folder is deleted
                        // recursively.
                        string directoryName = new DirectoryInfo(backupSuccessDocument.BackupFile_Path)?.Parent?.Name;
                        string fileName = Path.GetFileNameWithoutExtension(backupSuccessDocument.BackupFile_Path);
                        // In this branch the folder is removed only when the owning task is also
                        // found; otherwise just the file is deleted.
                        if (backupTaskData != null && directoryName != null && directoryName.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                        {
                            LoggerHelper.Log.Info("DeleteBackupFile is Directory");
                            //备份的是系统镜像，当前删除的是文件夹，注意删除文件夹的父文件夹，不是当前文件夹
                            Directory.Delete(Path.GetDirectoryName(backupSuccessDocument.BackupFile_Path), true);
                        }
                        else
                        {
                            File.Delete(backupSuccessDocument.BackupFile_Path);
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures are logged and not thrown. The document record stays in the
                        // list either way; RemoveBackupSuccessDocument removes it.
                        LoggerHelper.Log.Info("DeleteBackupFile Error:" + e.Message + ";Path:" + backupSuccessDocument.BackupFile_Path);
                    }
                }
            }
            else
            {
                // Task branch: deletes the current path, then the path, then every document file.
                // Each has its own try, so one failure does not stop the rest.
                BackupTaskData backupTaskData = BackupTasks.FirstOrDefault(e => !string.IsNullOrEmpty(backuptask_guid) && e.BackupTask_Guid == backuptask_guid);
                if (backupTaskData != null)
                {
                    try
                    {
                        // The current path usually equals the newest document's path. Once it is
                        // deleted here, the later File.Exists checks for that same path are false
                        // and it is skipped.
                        if (File.Exists(backupTaskData.BackupResource_CurrentPath))
                        {
                            try
                            {
                                string directoryName = new DirectoryInfo(backupTaskData.BackupResource_CurrentPath)?.Parent?.Name;
                                string fileName = Path.GetFileNameWithoutExtension(backupTaskData.BackupResource_CurrentPath);
                                if (directoryName != null && directoryName.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                                {
                                    LoggerHelper.Log.Info("DeleteBackupFile is Directory");
                                    //备份的是系统镜像，当前删除的是文件夹，注意删除文件夹的父文件夹，不是当前文件夹
                                    Directory.Delete(Path.GetDirectoryName(backupTaskData.BackupResource_CurrentPath), true);
                                }
                                else
                                {
                                    File.Delete(backupTaskData.BackupResource_CurrentPath);
                                }
                            }
                            catch (Exception e)
                            {
                                LoggerHelper.Log.Info("DeleteBackupFile Error:" + e.Message + ";Path:" + backupTaskData.BackupResource_CurrentPath);
                            }
                        }

                        // Checked separately because BackupResource_Path can differ from
                        // BackupResource_CurrentPath.
                        if (File.Exists(backupTaskData.BackupResource_Path))
                        {
                            try
                            {
                                string directoryName = new DirectoryInfo(backupTaskData.BackupResource_Path)?.Parent?.Name;
                                string fileName = Path.GetFileNameWithoutExtension(backupTaskData.BackupResource_Path);
                                if (directoryName != null && directoryName.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                                {
                                    LoggerHelper.Log.Info("DeleteBackupFile is Directory");
                                    //备份的是系统镜像，当前删除的是文件夹，注意删除文件夹的父文件夹，不是当前文件夹
                                    Directory.Delete(Path.GetDirectoryName(backupTaskData.BackupResource_Path), true);
                                }
                                else
                                {
                                    File.Delete(backupTaskData.BackupResource_Path);
                                }
                            }
                            catch (Exception e)
                            {
                                LoggerHelper.Log.Info("DeleteBackupFile Error:" + e.Message + ";Path:" + backupTaskData.BackupResource_Path);
                            }
                        }

                        // Deletes every document file of the task, each with the same
                        // folder-or-file rule.
                        foreach (var item in backupTaskData.BackupSuccessDocuments)
                        {
                            if (File.Exists(item.BackupFile_Path))
                            {
                                try
                                {

                                    string directoryName = new DirectoryInfo(item.BackupFile_Path)?.Parent?.Name;
                                    string fileName = Path.GetFileNameWithoutExtension(item.BackupFile_Path);
                                    if (directoryName != null && directoryName.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                                    {
                                        LoggerHelper.Log.Info("DeleteBackupFile is Directory");
                                        //备份的是系统镜像，当前删除的是文件夹，注意删除文件夹的父文件夹，不是当前文件夹
                                        Directory.Delete(Path.GetDirectoryName(item.BackupFile_Path), true);
                                    }
                                    else
                                    {
                                        File.Delete(item.BackupFile_Path);
                                    }
                                }
                                catch (Exception e)
                                {
                                    LoggerHelper.Log.Info("DeleteBackupFile Error:" + e.Message + ";Path:" + item.BackupFile_Path);
                                }
                            }
                        }

                        //删除备份日志
                        BackUpLogManager.Instance.DeleteBackupLog(backuptask_guid);
                    }
                    catch (Exception e)
                    {
                        // Catches failures outside the inner blocks, such as in the log deletion
                        // call. If the log deletion throws, it is logged here.
                        LoggerHelper.Log.Info("DeleteBackupFile Error:" + e.Message);
                    }
                }
            }
        }


        /// <summary>
        /// 获取指定类型下的备份任务名称编号
        /// </summary>
        /// <param name="backupTaskType"></param>
        /// <returns></returns>
        public int GetBackupTaskNameID(BackupTaskType backupTaskType)
        {
            // A type with no tasks starts numbering at 1.
            int Name_ID = 1;
            if (BackupTasks.Count() > 0)
            {
                //获取指定类型
                var backupTaskArray = BackupTasks.Where(e => e.BackupTask_Type == backupTaskType).ToList();
                if (backupTaskArray.Count() > 0)
                {
                    //选择指定类型下最大的序号，在此基础上+1
                    Name_ID = backupTaskArray.OrderByDescending(e => e.BackupTask_Type_ID).FirstOrDefault().BackupTask_Type_ID + 1;
                }
            }
            return Name_ID;
        }


        /// <summary>
        /// 保存备份任务到文件
        /// </summary>
        public void SaveBackupTaskDatasToFile()
        {
            try
            {
                // The new content is written to a temporary file first and only then takes the
                // place of the old file, so a failed write leaves the saved tasks in place. Every
                // exception is only logged.
                string directoryPath = Path.GetDirectoryName(ConfigurePath);
                // Creates the Configures folder if needed. Directory.CreateDirectory does nothing
                // when the folder already exists.
                if (!File.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                //过滤掉未配置和正在执行的备份任务
                var taskData = BackupTasks.AsParallel().Where(e => e.BackupTask_Type != BackupTaskType.None
                && e.TaskExecute_CurrentState != BackupTaskExecuteState.NotConfigure
                && e.TaskExecute_CurrentState != BackupTaskExecuteState.Backingup).ToList();

                // Saves only the filtered tasks, so a newly added task is written once it has a
                // type other than None and its current state is no longer NotConfigure or
                // Backingup.
                string jsonString = JsonConvert.SerializeObject(taskData, Newtonsoft.Json.Formatting.Indented);
                // Writes to "BackupConfigure.json.tmp" beside the target file.
                string tempPath = ConfigurePath + ".tmp";
                File.WriteAllText(tempPath, jsonString);
                if (File.Exists(ConfigurePath))
                {
                    // File.Move throws if the destination exists, so the old file is deleted
                    // first.
                    File.Delete(ConfigurePath);
                }
                File.Move(tempPath, ConfigurePath);
            }
            catch (Exception e)
            {
                LoggerHelper.Log.Info("SaveBackupTaskDatasToFile Error:" + e.Message);
            }
        }


        /// <summary>
        /// Returns an empty list for an empty path, a missing file, JSON that reads as null, or any
        /// read or parse error, so callers never get null.
        /// </summary>
        private List<T> ReadJson<T>(string filePath)
        {
            LoggerHelper.Log.Info("ReadJson Start");

            var entity = new List<T>();
            try
            {

                if (string.IsNullOrEmpty(filePath))
                {
                    return entity;
                }

                if (!File.Exists(filePath))
                {
                    LoggerHelper.Log.Info("file not exites,path is " + filePath);
                    return entity;
                }

                var jsonString = File.ReadAllText(filePath);
                // With NullValueHandling.Ignore, null values in the JSON leave the properties at
                // their defaults instead of setting them to null.
                var obj = JsonConvert.DeserializeObject<List<T>>(jsonString, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                if (obj != null)
                {
                    entity = obj;
                }

                return entity;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Info("ReadJson is Error:" + ex.Message);
                // The unreadable file is kept as "<name>.bak", as the next save replaces it.
                File.Copy(filePath, filePath + ".bak", true);
            }
            return entity;
        }

        #region 初始化数据
        /// <summary>
        /// Runs once from the constructor. It fills BackupTasks from the file, fixes stale states,
        /// and orders the tasks newest first.
        /// </summary>
        private void BackupTaskInto()
        {
            try
            {
                //从文件读取备份任务数据
                var backupTasks = ReadJson<BackupTaskData>(ConfigurePath).ToList();
                foreach (var item in backupTasks)
                {
                    // When the last final state was success and the backup file still exists, the
                    // current state is reset to success. This applies whatever other current state
                    // was saved.
                    if (File.Exists(item.BackupResource_Path)
                        && item.TaskExecute_CurrentState != BackupTaskExecuteState.BackupSuccess
                        && item.TaskExecute_State == BackupTaskExecuteState.BackupSuccess)
                    {
                        item.TaskExecute_CurrentState = BackupTaskExecuteState.BackupSuccess;
                    }
                }

                //获取最近时间的任务
                backupTasks = backupTasks.OrderByDescending(e => e.BackupTask_Create_Time).ToList();

                // Replacing the collection raises "BackupTasks" through the setter, so any bound
                // views switch to the loaded list.
                BackupTasks = new ObservableCollection<BackupTaskData>(backupTasks);
            }
            catch (Exception ex)
            {
                // On error, BackupTasks keeps its previous value, which is the empty initial
                // collection when this runs from the constructor.
                LoggerHelper.Log.Info("BackupTaskInto is Error:" + ex.Message);
            }
        } 
        #endregion
    }
}
