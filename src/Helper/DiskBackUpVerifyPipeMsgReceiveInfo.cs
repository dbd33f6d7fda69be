namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 磁盘/系统备份校验的进度（Data_type 5）
    /// </summary>
    public class DiskBackUpVerifyPipeMsgReceiveInfo
    {
        /// <summary>
        /// 已校验（字节）
        /// </summary>
        public long Chk_size { get; set; }

        /// <summary>
        /// 总量（字节）
        /// </summary>
        public long Chk_total_size { get; set; }
    }
}
