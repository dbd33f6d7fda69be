namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 原生引擎使用的分区扩展类型（PMCONFIG 的 PartitionExtType / ExtType，以 int 写出）
    /// </summary>
    public enum NativePartitionExType
    {
        UnKnown,
        /// <summary>
        /// EFI 系统分区
        /// </summary>
        EFI,
        /// <summary>
        /// 数据分区
        /// </summary>
        Data,
    }
}
