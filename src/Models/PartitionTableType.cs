namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 磁盘分区表类型
    /// <para>The values follow the Windows PARTITION_STYLE numbering (MBR 0, GPT 1, RAW 2); NULL is
    /// a disk without a partition table, which has to be initialised first.</para>
    /// </summary>
    public enum PartitionTableType
    {
        MBR = 0,
        GPT = 1,
        /// <summary>
        /// 未初始化（无分区表）
        /// </summary>
        NULL = 2,
    }
}
