namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 还原到 MBR 磁盘时目标分区的创建类型
    /// </summary>
    public enum TargetPartType
    {
        /// <summary>
        /// 不指定（非 MBR 或沿用目标分区）
        /// </summary>
        None,
        /// <summary>
        /// 主分区
        /// </summary>
        MainPart,
        /// <summary>
        /// 逻辑分区
        /// </summary>
        LogicalPart,
    }
}
