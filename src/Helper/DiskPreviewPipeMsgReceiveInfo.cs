using System.Collections.Generic;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 磁盘分区/系统备份预览的结果
    /// </summary>
    public class DiskPreviewPipeMsgReceiveInfo
    {
        /// <summary>
        /// 备份文件中的磁盘
        /// </summary>
        public List<PreviewDiskInfo> Disks { get; set; }
    }
}
