using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 获取备份文件类型的结果
    /// </summary>
    public class BackupFileTypePreviewReceiveInfo
    {
        /// <summary>
        /// 备份类型，None 为不是该软件的备份
        /// </summary>
        public BackupType Backup_type { get; set; }

        /// <summary>
        /// 备份文件中记录的备份 Guid
        /// </summary>
        public string Backup_guid { get; set; }
    }
}
