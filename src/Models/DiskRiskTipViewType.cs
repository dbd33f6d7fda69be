namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 磁盘风险提示窗口的内容
    /// </summary>
    public enum DiskRiskTipViewType
    {
        /// <summary>
        /// 磁盘健康风险
        /// </summary>
        DiskHealthyTip,
        /// <summary>
        /// 分区空间不足
        /// </summary>
        OverLimitDiskTip,
        /// <summary>
        /// 有空磁盘，建议克隆
        /// </summary>
        EmptyDiskToClone,
        /// <summary>
        /// 有空磁盘，建议迁移系统
        /// </summary>
        EmptyDiskToMigrate,
    }
}
