namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 备份校验请求（RequestCmdType.DiskBackupVerify、FileBackupVerify）的数据
    /// </summary>
    public class BackUpVerifyPipeMsgSendInfo
    {
        /// <summary>
        /// 备份文件路径
        /// </summary>
        public string Backup_file_path { get; set; }
    }
}
