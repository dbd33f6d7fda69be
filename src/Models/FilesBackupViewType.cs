namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 文件备份页面的当前视图
    /// </summary>
    public enum FilesBackupViewType
    {
        /// <summary>
        /// 选择要备份的文件
        /// </summary>
        FileExplore,
        /// <summary>
        /// 确认备份配置
        /// </summary>
        BackupFilesConfigureAscertain,
        /// <summary>
        /// 备份进行中
        /// </summary>
        FilesBackuping,
    }
}
