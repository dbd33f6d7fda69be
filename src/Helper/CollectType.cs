namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 日志收集上传的原因（LogInfo.CollectType，以 byte 发送）
    /// </summary>
    public enum CollectType
    {
        /// <summary>
        /// 崩溃后随 BugSplat 上传
        /// </summary>
        BugSplatUp,
        /// <summary>
        /// 未找到系统分区
        /// </summary>
        NoSystemPartition,
        /// <summary>
        /// 未读取到磁盘信息
        /// </summary>
        DiskInfoIsNull,
    }
}
