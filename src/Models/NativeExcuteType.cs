namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 重启后由原生引擎执行的命令类型（PMCONFIG 的 [Commands] 一行）
    /// </summary>
    public enum NativeExcuteType
    {
        /// <summary>
        /// ResizeMovePartition
        /// </summary>
        ResizeMoveNative,
        /// <summary>
        /// CreatePartition
        /// </summary>
        CreateNative,
        /// <summary>
        /// FormatPartition
        /// </summary>
        FormatNative,
        /// <summary>
        /// ConvertPartition
        /// </summary>
        ConvertNative,
    }
}
