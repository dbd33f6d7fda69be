namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 原生引擎使用的分区类型（PMCONFIG 的 PartitionType / Type / NewType，以 int 写出）
    /// </summary>
    public enum NativePartitionType
    {
        UnKnown,
        /// <summary>
        /// 主分区
        /// </summary>
        Primary,
        /// <summary>
        /// 扩展分区
        /// </summary>
        Extend,
        /// <summary>
        /// 逻辑分区
        /// </summary>
        Logical,
    }
}
