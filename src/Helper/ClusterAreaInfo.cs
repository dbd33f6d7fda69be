namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 分区体检的一段簇区域
    /// </summary>
    public class ClusterAreaInfo
    {
        /// <summary>
        /// 区域类型
        /// </summary>
        public string Info_type { get; set; }

        /// <summary>
        /// 起始簇号
        /// </summary>
        public long Start { get; set; }

        /// <summary>
        /// 簇数
        /// </summary>
        public long Count_total { get; set; }

        /// <summary>
        /// 已分配簇数
        /// </summary>
        public long count_used { get; set; }
    }
}
