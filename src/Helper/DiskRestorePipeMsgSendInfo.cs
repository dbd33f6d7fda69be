using System.Collections.Generic;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 磁盘分区/系统还原请求（RequestCmdType.DiskRestore、SystemRestore）的数据
    /// </summary>
    public class DiskRestorePipeMsgSendInfo
    {
        /// <summary>
        /// 备份文件路径
        /// </summary>
        public string Backup_file_path { get; set; }

        /// <summary>
        /// 目标磁盘
        /// </summary>
        public List<RestoreDiskInfo> Disk_infos { get; set; }
    }
}
