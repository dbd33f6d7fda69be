namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 文件还原的进度（Data_type 22）
    /// </summary>
    public class FileRestorePipeProgressReceiveInfo
    {
        /// <summary>
        /// 已还原（字节）
        /// </summary>
        public long Current_restore_size { get; set; }

        /// <summary>
        /// 总量（字节）
        /// </summary>
        public long Total_restore_size { get; set; }
    }
}
