namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 主窗口当前的功能页面
    /// </summary>
    public enum OperateType
    {
        /// <summary>
        /// 分区管理
        /// </summary>
        PartitionManager,
        /// <summary>
        /// 磁盘克隆
        /// </summary>
        DiskClone,
        /// <summary>
        /// 系统迁移
        /// </summary>
        MigrateOS,
        /// <summary>
        /// 数据备份
        /// </summary>
        DataBackup,
        /// <summary>
        /// 格式转换
        /// </summary>
        FormatConversion,
        /// <summary>
        /// 分区修复
        /// </summary>
        PartitionRepair,
        /// <summary>
        /// PE 启动盘制作
        /// </summary>
        PEBurn,
        /// <summary>
        /// 工具箱
        /// </summary>
        Toolkits,
        /// <summary>
        /// 下载更新
        /// </summary>
        DownloadUpdates,
    }
}
