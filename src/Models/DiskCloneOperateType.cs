namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 克隆页面当前的克隆方式
    /// </summary>
    public enum DiskCloneOperateType
    {
        None,
        /// <summary>
        /// 克隆系统盘
        /// </summary>
        CloneOSDisk,
        /// <summary>
        /// 克隆数据盘
        /// </summary>
        CloneDataDisk,
        /// <summary>
        /// 克隆分区
        /// </summary>
        ClonePartition,
    }
}
