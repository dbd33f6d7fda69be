namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 获取备份文件类型请求（RequestCmdType.BackupFileTypePreview）的数据
    /// </summary>
    public class BackupFileTypePreviewSendInfo
    {
        /// <summary>
        /// 备份文件路径
        /// </summary>
        public string Backup_file_path { get; set; }
    }
}
