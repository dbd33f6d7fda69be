using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 扫描分区文件的请求数据（PipeMsgCmd.ScanPartFile）
    /// </summary>
    public class ScanPartFileMsg
    {
        /// <summary>
        /// 盘符
        /// </summary>
        public string letter { get; set; }

        /// <summary>
        /// 分区id
        /// </summary>
        public string Partition_id { get; set; }

        /// <summary>
        /// 源文件系统
        /// </summary>
        public FileSystemType Source_type { get; set; }

        /// <summary>
        /// 分区总大小
        /// </summary>
        public double Target_total_size { get; set; }

        /// <summary>
        /// 目标文件系统
        /// </summary>
        public FileSystemType Target_type { get; set; }
    }
}
