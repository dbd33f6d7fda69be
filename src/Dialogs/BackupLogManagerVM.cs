/*
 * View model for the backup log dialog: it lists backup tasks, loads the operation logs of the
 * selected task and splits them into success and failure lists. The constructor sets the task list
 * and then the selected task. The BackupTask setter then replaces BackupLogs from
 * BackUpLogManager, and the BackupLogs setter rebuilds SuccBackupLogs and FailBackupLogs from it.
 * The setters must run in that order for all three log lists to stay consistent. A separate
 * command opens Explorer at a log's target file.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using TS.MvvmLight.Command;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Managers;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;
namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// 备份日志界面VM
    /// </summary>
    public class BackupLogManagerVM : PageVMBase
    {
        #region Property
        /// <summary>
        /// The getter returns a new command instance on every read, bound to
        /// OnDropTargetPathCommand.
        /// </summary>
        public DelegateCommand<string> ExcuteDropTargetPathCommand => new DelegateCommand<string>(OnDropTargetPathCommand);
        private ObservableCollection<OperateTypeInfo> _backupLogs = new ObservableCollection<OperateTypeInfo>();
        public ObservableCollection<OperateTypeInfo> BackupLogs
        {
            get { return _backupLogs; }
            // The filtered lists are recomputed only when a different collection instance is
            // assigned. Adding to or removing from the current BackupLogs collection leaves
            // SuccBackupLogs and FailBackupLogs unchanged.
            set { if (_backupLogs != value) { _backupLogs = value;
                    // Success and failure each cover both backup and restore results. Entries of
                    // any other log type stay only in BackupLogs.
                    SuccBackupLogs = new ObservableCollection<OperateTypeInfo>(value.Where(x=>x.OperateLog_Type == OperateLogType.ExecuteBackupTaskSuccess || x.OperateLog_Type == OperateLogType.ExecuteRestoreTaskSuccess));
                    FailBackupLogs= new ObservableCollection<OperateTypeInfo>(value.Where(x=> x.OperateLog_Type == OperateLogType.ExecuteBackupTaskFailed || x.OperateLog_Type == OperateLogType.ExecuteRestoreTaskFailed));
                    RaisePropertyChanged("BackupLogs"); 
                } 
            }
        }
        private ObservableCollection<OperateTypeInfo> _succBackupLogs = new ObservableCollection<OperateTypeInfo>();
        public ObservableCollection<OperateTypeInfo> SuccBackupLogs
        {
            get { return _succBackupLogs; }
            set { if (_succBackupLogs != value) { _succBackupLogs = value; RaisePropertyChanged("SuccBackupLogs"); } }
        }
        private ObservableCollection<OperateTypeInfo> _failBackupLogs = new ObservableCollection<OperateTypeInfo>();
        public ObservableCollection<OperateTypeInfo> FailBackupLogs
        {
            get { return _failBackupLogs; }
            set { if (_failBackupLogs != value) { _failBackupLogs = value; RaisePropertyChanged("FailBackupLogs"); } }
        }
        private ObservableCollection<BackupTaskData> _backupTasks = new ObservableCollection<BackupTaskData>();
        public  ObservableCollection<BackupTaskData> BackupTasks
        {
            get { return _backupTasks; }
            set { if (_backupTasks!= value) { _backupTasks = value; RaisePropertyChanged("BackupTasks"); } }
        }
        private ObservableCollection<BackupTaskData> _customBackupTasks = new ObservableCollection<BackupTaskData>();
        public ObservableCollection<BackupTaskData> CustomBackupTasks
        {
            get { return _customBackupTasks; }
            set { if (_customBackupTasks != value) { _customBackupTasks = value; RaisePropertyChanged("CustomBackupTasks"); } }
        }
        private BackupTaskData _backupTask;
        public BackupTaskData BackupTask
        {
            get { return _backupTask; }
            // The comparison is by reference, so assigning the same task object again does not
            // reload its logs.
            set { if (_backupTask != value) { _backupTask = value;
                    // The aggregate entry is recognised by its localized display name rather than
                    // by an ID. It must match the name the constructor gives the pseudo-task.
                    if (value.BackupTask_Name == LanguageHelper.GetString("Backup_All_Text"))
                    {
                        // For the aggregate entry, the logs of every task are flattened into one
                        // list.
                        BackupLogs = new ObservableCollection<OperateTypeInfo>(BackUpLogManager.Instance.BackupLogs.SelectMany(s => s.OperateTypeInfos).ToList());
                    }
                    else
                    {
                        // A task's logs are found by Guid. If the manager's log list is null or no
                        // entry matches, an empty list is used, so the bound views simply show
                        // nothing.
                        BackupLogs = new ObservableCollection<OperateTypeInfo>(BackUpLogManager.Instance.BackupLogs?.FirstOrDefault(s => (s.BackupTask_Guid == _backupTask.BackupTask_Guid))?.OperateTypeInfos ?? new System.Collections.Generic.List<OperateTypeInfo>());
                    }
                    RaisePropertyChanged("BackupTask");
                } }
        }
        #endregion
        #region command
        #region OnDropTargetPathCommand
        private void OnDropTargetPathCommand(string path)
        {
            try
            {
                // File.Exists is false for directories, so a folder path is logged as missing
                // rather than opened.
                if (File.Exists(path))
                {
                    // The /select switch opens Explorer at the containing folder with the file
                    // highlighted. The path is quoted so that spaces in it do not split the
                    // argument.
                    Process.Start("explorer.exe", "/select,\"" + path + "\"");
                }
                else
                {
                    _logger.Error($"路径不存在: " + path);
                }
            }
            catch (Exception ex)
            {
                // Failures from starting Explorer are logged, not rethrown, so the dialog stays
                // open.
                _logger.Error($"打开失败: " + ex.Message);
            }
        }
        #endregion
        #endregion
        #region construcotr
        public BackupLogManagerVM()
        {
            // This pseudo-task has only a name and carries the same localized text that the
            // BackupTask setter checks for.
            CustomBackupTasks.Add(new BackupTaskData() { BackupTask_Name = LanguageHelper.GetString("Backup_All_Text") });
            // The manager's collection instance is shared, not copied, so changes made through the
            // manager appear in this view.
            BackupTasks = BackupTaskManager.Instance.BackupTasks;
            // Setting BackupTask last runs its setter, which loads the logs for the currently
            // selected task ID.
            BackupTask = BackupTaskManager.Instance.GetBackupTaskDataIsID(BackupTaskManager.Instance.GetIsSelectedBackupTaskID());
        }
        #endregion
    }
}
