namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 管道与共享内存使用的常量
    /// </summary>
    public static class PipeConstants
    {
        /// <summary>
        /// Win32 EVENT_ALL_ACCESS (STANDARD_RIGHTS_REQUIRED | SYNCHRONIZE | 0x3)，用于 OpenEvent
        /// </summary>
        public const uint EVENT_ALL_ACCESS = 0x1F0003;
    }
}
