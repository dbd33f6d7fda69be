namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 磁盘分区/系统备份预览请求（RequestCmdType.DiskBackupPreview、SystemBackupPreview）的数据
    /// </summary>
    public class DiskPreviewPipeMsgSendInfo
    {
        /// <summary>
        /// 备份文件路径
        /// </summary>
        public string Backup_File_Path { get; set; }
    }
}
