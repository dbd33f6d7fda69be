using System.Collections.Generic;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 备份文件中的一个磁盘
    /// </summary>
    public class PreviewDiskInfo
    {
        /// <summary>
        /// 分区表类型
        /// </summary>
        public PartitionTableType Dpt_type { get; set; }

        /// <summary>
        /// 磁盘大小（字节）
        /// </summary>
        public long Disk_size { get; set; }

        /// <summary>
        /// 磁盘校验值，还原时用来找回原磁盘
        /// </summary>
        public string Disk_md5 { get; set; }

        /// <summary>
        /// 磁盘名称
        /// </summary>
        public string Disk_name { get; set; }

        /// <summary>
        /// 备份的分区
        /// </summary>
        public List<PreviewPartitionInfo> Parts { get; set; }
    }
}
