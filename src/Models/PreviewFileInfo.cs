namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 文件备份预览中的一个文件（备份核心的 JSON 字段，也存入 backup.db 的 filestable）
    /// </summary>
    public class PreviewFileInfo
    {
        public string Name { get; set; }

        /// <summary>
        /// 完整路径
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 大小（字节）
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// 修改时间，Unix 时间戳
        /// </summary>
        public long Last_modified_time { get; set; }
    }
}
