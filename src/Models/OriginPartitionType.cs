namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 分区在分区表中的原始位置类型（主分区区域、扩展分区区域、LDM）
    /// <para>Travels as a plain int (PartitionInfo.EnumOriginType).</para>
    /// </summary>
    public enum OriginPartitionType
    {
        /// <summary>
        /// 无：尚未归属任何区域的未分配空间
        /// </summary>
        NONE,
        /// <summary>
        /// 未知
        /// </summary>
        UNKNOWN,
        /// <summary>
        /// 主分区
        /// </summary>
        PRIMARY,
        /// <summary>
        /// 主分区区域的未分配空间
        /// </summary>
        PRIMARY_UNPARTITIONED,
        /// <summary>
        /// 扩展分区（容器）
        /// </summary>
        EXTENDED,
        /// <summary>
        /// 逻辑分区
        /// </summary>
        LOGICAL,
        /// <summary>
        /// 扩展分区内的未分配空间
        /// </summary>
        EXTENDED_UNPARTITIONED,
        /// <summary>
        /// 逻辑分区删除后留下的未分配空间
        /// </summary>
        LOGICAL_UNPARTITIONED,
        /// <summary>
        /// LDM 元数据
        /// </summary>
        LDM_META,
        /// <summary>
        /// LDM 数据
        /// </summary>
        LDM_DATA,
        /// <summary>
        /// LDM 分区
        /// </summary>
        LDM_PARTITION,
        /// <summary>
        /// LDM 未分配空间
        /// </summary>
        LDM_UNPARTITIONED,
        /// <summary>
        /// 扩展分区内的 LDM 元数据
        /// </summary>
        EXTENDED_LDM_META,
        /// <summary>
        /// 扩展分区内的 LDM 数据
        /// </summary>
        EXTENDED_LDM_DATA,
        /// <summary>
        /// 扩展分区内的 LDM 分区
        /// </summary>
        EXTENDED_LDM_PARTITION,
        /// <summary>
        /// 扩展分区内的 LDM 未分配空间
        /// </summary>
        EXTENDED_LDM_UNPARTITIONED,
        /// <summary>
        /// 转换前为主分区（主分区转逻辑分区任务）
        /// </summary>
        PROP,
        /// <summary>
        /// 转换前为逻辑分区（逻辑分区转主分区任务）
        /// </summary>
        LOGI,
    }
}
