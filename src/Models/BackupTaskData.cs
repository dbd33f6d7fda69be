using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 备份任务。BackupTaskManager 以 JSON 保存到 Configures\BackupConfigure.json，
    /// 属性名即 JSON 字段名；IsSelected、IsEnabled 只是界面状态，不保存。
    /// </summary>
    public class BackupTaskData : SelectedBindBase
    {
        #region 任务信息

        /// <summary>
        /// 任务唯一标识
        /// </summary>
        public string BackupTask_Guid { get; set; }

        private string _backupTask_Name;
        /// <summary>
        /// 任务名称，如 "文件备份1"
        /// </summary>
        public string BackupTask_Name
        {
            get { return _backupTask_Name; }
            set
            {
                if (_backupTask_Name != value)
                {
                    _backupTask_Name = value;
                    RaisePropertyChanged(nameof(BackupTask_Name));
                }
            }
        }

        private BackupTaskType _backupTask_Type;
        /// <summary>
        /// 任务类型
        /// </summary>
        public BackupTaskType BackupTask_Type
        {
            get { return _backupTask_Type; }
            set
            {
                if (_backupTask_Type != value)
                {
                    _backupTask_Type = value;
                    RaisePropertyChanged(nameof(BackupTask_Type));
                }
            }
        }

        /// <summary>
        /// 同类型任务中的序号，取自任务名称末尾的数字（"文件备份3" 为 3，没有数字为 0）。
        /// BackupTaskManager.GetBackupTaskNameID 在最大序号上加 1 给新任务命名。
        /// </summary>
        [IgnoreDataMember]
        public int BackupTask_Type_ID
        {
            get
            {
                var match = Regex.Match(BackupTask_Name ?? string.Empty, @"\d+(?=\D*$)");
                return match.Success && int.TryParse(match.Value, out int id) ? id : 0;
            }
        }

        /// <summary>
        /// 创建时间，加载时按它从新到旧排列
        /// </summary>
        public DateTime BackupTask_Create_Time { get; set; } = DateTime.Now;

        #endregion

        #region 执行状态

        private BackupTaskExecuteState _taskExecute_CurrentState;
        /// <summary>
        /// 当前状态
        /// </summary>
        public BackupTaskExecuteState TaskExecute_CurrentState
        {
            get { return _taskExecute_CurrentState; }
            set
            {
                if (_taskExecute_CurrentState != value)
                {
                    _taskExecute_CurrentState = value;
                    RaisePropertyChanged(nameof(TaskExecute_CurrentState));
                }
            }
        }

        /// <summary>
        /// 最后一次执行的结果
        /// </summary>
        public BackupTaskExecuteState TaskExecute_State { get; set; }

        /// <summary>
        /// 最后一次备份成功的时间
        /// </summary>
        public DateTime TaskExecute_Success_Time { get; set; }

        #endregion

        #region 备份文件

        /// <summary>
        /// 当前（最新）备份文件路径
        /// </summary>
        public string BackupResource_CurrentPath { get; set; }

        /// <summary>
        /// 最后一次备份文件路径
        /// </summary>
        public string BackupResource_Path { get; set; }

        /// <summary>
        /// 下一个备份文件名称的编号
        /// </summary>
        public int Backup_Name_ID { get; set; }

        /// <summary>
        /// 备份成功的文件，最新的在前
        /// </summary>
        public ObservableCollection<BackupSuccessDocument> BackupSuccessDocuments { get; set; } = new ObservableCollection<BackupSuccessDocument>();

        #endregion

        private bool _isEnabled = true;
        /// <summary>
        /// 是否可用：新建任务未配置完成时，其余已配置的任务被禁用
        /// </summary>
        [IgnoreDataMember]
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }
    }
}
