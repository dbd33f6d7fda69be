using System.Collections.Generic;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 分区体检结果（PipeMsgCmd.PartitionAnalys）
    /// </summary>
    public class ClusterAreaInfoCollection
    {
        /// <summary>
        /// 簇区域列表，按在分区中的顺序
        /// </summary>
        public List<ClusterAreaInfo> Data_info { get; set; }

        /// <summary>
        /// 总簇数
        /// </summary>
        public long Total_clusters { get; set; }

        /// <summary>
        /// 已用簇数
        /// </summary>
        public long Used_clusters { get; set; }
    }
}
