namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 创建分区流程需要修改的分区的开始偏移量信息：主要是基于 MBR 创建连续分区的时候： Primary也可能会存在 Extended 和 Logcial
    /// </summary>
    public class ConvertPartInfo
    {
        // 动态修改所需的参数，修改的都是 Primary等同类型数据（由于有 Extended\Logcial的影响数据偏移量不一致）

        /// <summary>
        /// 1、源偏移（将要修改的起点）
        /// </summary>
        public long Old_offset { get; set; }

        /// <summary>
        /// 2、新的偏移（需要增加的偏移量）
        /// </summary>
        public long New_offset { get; set; }

        /// <summary>
        /// 3、磁盘中的固有位置
        /// </summary>
        public int NativeDiskIndex { get; set; }

        /// <summary>
        /// 4、分区中的固有位置
        /// </summary>
        public int NativePartitionIndex { get; set; }

        /// <summary>
        /// 5、新创建的分区类型
        /// </summary>
        public NativePartitionType NewType { get; set; }
    }
}
