using System.Collections.Generic;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 备份中记录的磁盘信息
    /// </summary>
    public class BackDiskInfo
    {
        /// <summary>
        /// 备份的分区列表
        /// </summary>
        public List<BackPartitionInfo> Part_infos { get; set; }
    }
}
