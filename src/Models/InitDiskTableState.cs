namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 还原前是否重新初始化目标磁盘，以及初始化成哪种分区表
    /// <para>Not the same as PartitionTableType: NONE means "keep the target's table and only
    /// replace the chosen partitions", not "the disk has no table". The numbers are the ones the
    /// restore code casts from: GPT 1, MBR 2, otherwise -1.</para>
    /// </summary>
    public enum InitDiskTableState
    {
        /// <summary>
        /// 不初始化磁盘
        /// </summary>
        NONE = -1,
        /// <summary>
        /// 初始化为 GPT
        /// </summary>
        GPT = 1,
        /// <summary>
        /// 初始化为 MBR
        /// </summary>
        MBR = 2,
    }
}
