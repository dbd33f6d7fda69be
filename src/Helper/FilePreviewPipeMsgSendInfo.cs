namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 文件备份预览请求（RequestCmdType.FilePreview）的数据
    /// </summary>
    public class FilePreviewPipeMsgSendInfo
    {
        /// <summary>
        /// 备份文件路径
        /// </summary>
        public string Backup_file_path { get; set; }

        /// <summary>
        /// 要列出的目录，空为根
        /// </summary>
        public string Query_dir { get; set; }
    }
}
