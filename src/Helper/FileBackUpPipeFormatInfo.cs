namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 文件备份/还原中一种文件格式的统计（Data_type 26 为其列表）
    /// </summary>
    public class FileBackUpPipeFormatInfo
    {
        /// <summary>
        /// 格式（扩展名）
        /// </summary>
        public string Fmt { get; set; }

        /// <summary>
        /// 文件数
        /// </summary>
        public long Count { get; set; }

        /// <summary>
        /// 大小（字节）
        /// </summary>
        public long Size { get; set; }
    }
}
