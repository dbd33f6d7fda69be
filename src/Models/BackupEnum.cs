namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 备份任务类型
    /// </summary>
    public enum BackupTaskType
    {
        /// <summary>
        /// 未选择类型的新任务
        /// </summary>
        None,
        /// <summary>
        /// 系统备份
        /// </summary>
        SystemBackup,
        /// <summary>
        /// 文件备份
        /// </summary>
        FilesBackup,
        /// <summary>
        /// 磁盘或分区备份
        /// </summary>
        DiskOrPartitionBackup,
        /// <summary>
        /// 用户导入的备份文件
        /// </summary>
        UserImpartBackup,
    }

    /// <summary>
    /// 备份文件类型，由备份核心在 Backup_type 中返回
    /// </summary>
    public enum BackupType
    {
        /// <summary>
        /// 备份文件不是该软件备份
        /// </summary>
        None,
        /// <summary>
        /// 整盘备份
        /// </summary>
        Disk,
        /// <summary>
        /// 文件备份
        /// </summary>
        Files,
        /// <summary>
        /// 系统备份
        /// </summary>
        System,
    }

    /// <summary>
    /// 还原窗口中正在还原的备份文件类型
    /// </summary>
    public enum RestoreBackupFileType
    {
        None,
        Disk,
        Files,
        System,
    }

    /// <summary>
    /// 还原窗口的打开方式
    /// </summary>
    public enum BackupRestoreInvokeType
    {
        /// <summary>
        /// 从主界面打开
        /// </summary>
        Default,
        /// <summary>
        /// 还原指定的备份任务，参数为任务的 Guid
        /// </summary>
        RestoreBackup,
        /// <summary>
        /// 导入备份文件，参数为文件路径
        /// </summary>
        ImpartBackupFile,
        /// <summary>
        /// 从备份管理中还原，参数为备份文件的 Guid
        /// </summary>
        ManageToRestore,
    }

    /// <summary>
    /// 备份任务的执行状态
    /// </summary>
    public enum BackupTaskExecuteState
    {
        /// <summary>
        /// 未配置；值为0，新建的任务即为此状态
        /// </summary>
        NotConfigure,
        /// <summary>
        /// 正在备份
        /// </summary>
        Backingup,
        /// <summary>
        /// 备份成功
        /// </summary>
        BackupSuccess,
    }

    /// <summary>
    /// 备份日志的操作类型
    /// </summary>
    public enum OperateLogType
    {
        /// <summary>
        /// 创建备份任务
        /// </summary>
        CreateBackupTask,
        /// <summary>
        /// 执行备份成功
        /// </summary>
        ExecuteBackupTaskSuccess,
        /// <summary>
        /// 执行备份失败
        /// </summary>
        ExecuteBackupTaskFailed,
        /// <summary>
        /// 执行还原成功
        /// </summary>
        ExecuteRestoreTaskSuccess,
        /// <summary>
        /// 执行还原失败
        /// </summary>
        ExecuteRestoreTaskFailed,
        /// <summary>
        /// 删除备份文件
        /// </summary>
        DeleteBackupSuccessDoccument,
    }

    /// <summary>
    /// 还原方式
    /// </summary>
    public enum RestoreModeType
    {
        /// <summary>
        /// 完整还原
        /// </summary>
        Complete,
    }

    /// <summary>
    /// 备份范围
    /// </summary>
    public enum BackupExtentType
    {
        /// <summary>
        /// 完整备份
        /// </summary>
        Complete,
    }
}
