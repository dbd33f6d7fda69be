using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 还原的一个分区：备份中的源分区还原到目标磁盘的位置
    /// </summary>
    public class RestorePartitionInfo
    {
        /// <summary>
        /// 备份中源分区的偏移
        /// </summary>
        public long Source_part_offset { get; set; }

        /// <summary>
        /// 目标位置偏移
        /// </summary>
        public long Target_part_offset { get; set; }

        /// <summary>
        /// 还原后分配的盘符
        /// </summary>
        public string Target_letter { get; set; }

        /// <summary>
        /// 目标分区类型（主分区、逻辑分区）
        /// </summary>
        public TargetPartType Target_part_type { get; set; }
    }
}
