namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 文件备份校验的进度（Data_type 27）
    /// </summary>
    public class FileBackUpVerifyPipeMsgReceiveInfo
    {
        /// <summary>
        /// 已校验（字节）
        /// </summary>
        public long Current_verify_size { get; set; }

        /// <summary>
        /// 总量（字节）
        /// </summary>
        public long Total_verify_size { get; set; }
    }
}
