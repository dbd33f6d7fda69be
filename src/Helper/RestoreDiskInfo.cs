using System.Collections.Generic;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 还原的一个目标磁盘
    /// </summary>
    public class RestoreDiskInfo
    {
        /// <summary>
        /// 备份中源磁盘的校验值
        /// </summary>
        public string Disk_md5 { get; set; }

        /// <summary>
        /// 目标磁盘设备路径
        /// </summary>
        public string Target_disk_path { get; set; }

        /// <summary>
        /// 目标磁盘扇区大小
        /// </summary>
        public long Target_sector_size { get; set; }

        /// <summary>
        /// 还原前是否初始化目标磁盘（GPT、MBR，NONE 为不初始化）
        /// </summary>
        public InitDiskTableState Init_disk_type { get; set; }

        /// <summary>
        /// 是否修复引导
        /// </summary>
        public bool Is_repair_boot { get; set; }

        /// <summary>
        /// 还原前删除的目标分区偏移
        /// </summary>
        public List<long> Target_del_part_offsets { get; set; }

        /// <summary>
        /// 要还原的分区
        /// </summary>
        public List<RestorePartitionInfo> Part_infos { get; set; }
    }
}
