namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 丢失分区恢复页面的当前视图
    /// </summary>
    public enum RepairLostViewType
    {
        /// <summary>
        /// 正在扫描磁盘
        /// </summary>
        DiskScan,
    }
}
