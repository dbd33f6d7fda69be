namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 磁盘分区/系统还原未完成时返回的失败分区
    /// </summary>
    public class DiskBackUpPipeFailReceiveInfo
    {
        /// <summary>
        /// 失败分区的盘符
        /// </summary>
        public string Failed_part_letter { get; set; }

        /// <summary>
        /// 失败分区的偏移
        /// </summary>
        public long failed_part_offset { get; set; }
    }
}
