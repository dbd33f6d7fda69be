namespace WindowsPartitionManager.Models
{
    public enum RequestCmdType
    {
        /// <summary>
        /// Starts at 1, so the default value 0 matches no named command.
        /// </summary>
        DeviceClone = 1,
        /// <summary>
        /// 磁盘分区备份时获取磁盘部分预览数据
        /// </summary>
        DiskBackupPreview = 2,
        /// <summary>
        /// 恢复磁盘分区备份数据
        /// </summary>
        DiskRestore = 3,
        /// <summary>
        /// 文件备份预览：读取备份文件中一个目录的子目录与文件
        /// </summary>
        FilePreview = 5,
        /// <summary>
        /// 恢复文件备份数据。代码中没有该值的字面量，按 预览/恢复 相邻（2/3、10/11）取 6
        /// </summary>
        FilesRestore = 6,
        /// <summary>
        /// 校验磁盘/系统备份文件。代码中没有该值的字面量，取未用的 7
        /// </summary>
        DiskBackupVerify = 7,
        /// <summary>
        /// 校验文件备份文件。代码中没有该值的字面量，取未用的 8
        /// </summary>
        FileBackupVerify = 8,
        /// <summary>
        /// 系统备份时获取磁盘预览数据
        /// </summary>
        SystemBackupPreview = 10,
        /// <summary>
        /// 恢复系统备份数据
        /// </summary>
        SystemRestore = 11,
        /// <summary>
        /// 获取备份文件类型（Backup_type）
        /// </summary>
        BackupFileTypePreview = 20,
    }
}
