using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 备份文件中的一个分区
    /// </summary>
    public class PreviewPartitionInfo
    {
        /// <summary>
        /// 盘符
        /// </summary>
        public string Drive_letter { get; set; }

        /// <summary>
        /// 分区在磁盘上的偏移（字节）
        /// </summary>
        public long Part_offset { get; set; }

        /// <summary>
        /// 已用大小（字节）
        /// </summary>
        public long Used_size { get; set; }

        /// <summary>
        /// 分区大小（字节）
        /// </summary>
        public long Part_size { get; set; }

        /// <summary>
        /// 分区名称
        /// </summary>
        public string Part_name { get; set; }

        /// <summary>
        /// 分区上的 Windows 版本，非系统分区为空
        /// </summary>
        public string Windows_version { get; set; }

        /// <summary>
        /// 文件系统
        /// </summary>
        public FileSystemType filesys_type { get; set; }

        /// <summary>
        /// 分区类型
        /// </summary>
        public PartitionType Partition_type { get; set; }

        /// <summary>
        /// 分区原始类型
        /// </summary>
        public OriginPartitionType Origin_partition_type { get; set; }

        /// <summary>
        /// 是否 BitLocker 加密
        /// </summary>
        public bool Bitlocker_status { get; set; }
    }
}
