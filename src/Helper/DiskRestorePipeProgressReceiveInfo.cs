namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 磁盘分区/系统还原的进度（Data_type 2）
    /// </summary>
    public class DiskRestorePipeProgressReceiveInfo
    {
        /// <summary>
        /// 已还原（字节）
        /// </summary>
        public long Restore_size { get; set; }

        /// <summary>
        /// 总量（字节）
        /// </summary>
        public long Restore_total_size { get; set; }
    }
}
