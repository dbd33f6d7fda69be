using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 文件系统转换的请求数据（PipeMsgCmd.StartConvert）
    /// </summary>
    public class ConvertFileSystemMsg
    {
        /// <summary>
        /// 磁盘id
        /// </summary>
        public string device_id { get; set; }

        /// <summary>
        /// 分区在磁盘上的偏移
        /// </summary>
        public long partition_offset { get; set; }

        /// <summary>
        /// 目标文件系统
        /// </summary>
        public FileSystemType Target_type { get; set; }
    }
}
