using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 调整分区大小的返回数据（PipeMsgCmd.Resize）
    /// </summary>
    public class ResizeReturnInfo
    {
        /// <summary>
        /// 调整失败的分区的文件系统
        /// </summary>
        public FileSystemType failed_fs { get; set; }
    }
}
