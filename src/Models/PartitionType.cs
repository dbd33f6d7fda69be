namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 分区类型
    /// <para>Travels as a plain int (PartitionInfo.EnumPartitionType, Volume.EnumVoumeType). None is
    /// 0: the analytics report an int value of 0 as "None".</para>
    /// </summary>
    public enum PartitionType
    {
        /// <summary>
        /// 未知
        /// </summary>
        None = 0,
        /// <summary>
        /// 普通数据分区
        /// </summary>
        Normal,
        /// <summary>
        /// 未分配空间
        /// </summary>
        Unallocated,
        /// <summary>
        /// EFI 系统分区
        /// </summary>
        ESP,
        /// <summary>
        /// 厂商（OEM）分区
        /// </summary>
        OEM,
        /// <summary>
        /// Microsoft 保留分区
        /// </summary>
        MSR,
        /// <summary>
        /// Windows 恢复环境分区
        /// </summary>
        WRE,
        /// <summary>
        /// 其他分区
        /// </summary>
        Other,
    }
}
