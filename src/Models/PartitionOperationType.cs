namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 分区操作类型：分区菜单的每一项，以及排入任务队列的任务类型
    /// <para>The values are also reported as small integers in the analytics labels.</para>
    /// </summary>
    public enum PartitionOperationType
    {
        /// <summary>
        /// 更改盘符
        /// </summary>
        ChangeLetter,
        /// <summary>
        /// 格式化
        /// </summary>
        Format,
        /// <summary>
        /// 删除分区
        /// </summary>
        Delete,
        /// <summary>
        /// 创建分区
        /// </summary>
        Create,
        /// <summary>
        /// 拆分分区
        /// </summary>
        Split,
        /// <summary>
        /// 合并分区
        /// </summary>
        Merge,
        /// <summary>
        /// 调整分区大小
        /// </summary>
        Resize,
        /// <summary>
        /// 扩展分区
        /// </summary>
        Extend,
        /// <summary>
        /// 删除磁盘上的所有分区
        /// </summary>
        DeleteAllPartition,
        /// <summary>
        /// 主分区转逻辑分区
        /// </summary>
        PrimaryToLogical,
        /// <summary>
        /// 逻辑分区转主分区
        /// </summary>
        LogicalToPrimary,
        /// <summary>
        /// 初始化磁盘分区表（MBR/GPT）
        /// </summary>
        InitDiskType,
        /// <summary>
        /// NTFS 转 FAT32
        /// </summary>
        NTFSToFAT32,
        /// <summary>
        /// FAT32 转 NTFS
        /// </summary>
        FAT32ToNTFS,
        /// <summary>
        /// 迁移系统
        /// </summary>
        MigrateOS,
        /// <summary>
        /// 数据恢复
        /// </summary>
        DataParse,
        /// <summary>
        /// 分区（磁盘健康）分析
        /// </summary>
        PartitionAnalys,
    }
}
