namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 备份主界面当前显示的功能页
    /// </summary>
    public enum BackupFuctionViewType
    {
        /// <summary>
        /// 开始页
        /// </summary>
        None,
        BackupSystem,
        BackupFiles,
        BackupDiskOrPartition,
    }

    /// <summary>
    /// 还原窗口中备份文件预览的状态
    /// </summary>
    public enum BackupRestorePreviewViewType
    {
        None,
        /// <summary>
        /// 正在解析备份文件
        /// </summary>
        BackupFileParsing,
        /// <summary>
        /// 备份文件不存在
        /// </summary>
        BackupFileNotExists,
        /// <summary>
        /// 备份文件不是该软件备份
        /// </summary>
        BackupFileNotThisAppBackup,
        SystemBackupRestorePreview,
        FilesBackupRestorePreview,
        DiskOrPartitionBackupRestorePreview,
    }

    /// <summary>
    /// 还原窗口的处理过程视图：预览（选择源与目标）、还原中、还原失败
    /// </summary>
    public enum BackupRestoreProcessViewType
    {
        BackupPreview,
        BackupRestoring,
        BackupRestoreFailed,
    }

    /// <summary>
    /// PE 中系统还原页的备份文件预览状态
    /// </summary>
    public enum PEBackupRestorePreviewViewType
    {
        None,
        BackupFileParsing,
        BackupFileNotExists,
        BackupFileNotThisAppBackup,
        SystemBackupRestorePreview,
    }

    /// <summary>
    /// PE 中系统还原窗口的处理过程视图
    /// </summary>
    public enum PEBackupRestoreProcessViewType
    {
        BackupRestoring,
        BackupRestoreFailed,
    }

    /// <summary>
    /// 备份校验窗口的状态
    /// </summary>
    public enum BackupCheckCompleteType
    {
        None,
        BackupChecking,
        BackupCheckSelfFailed,
        BackupCheckSuccess,
    }
}
