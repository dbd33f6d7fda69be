using System;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 备份任务的一个备份成功文件，保存在 BackupTaskData.BackupSuccessDocuments 中
    /// </summary>
    public class BackupSuccessDocument
    {
        /// <summary>
        /// 所属备份任务的 Guid
        /// </summary>
        public string BackupTask_Guid { get; set; }

        /// <summary>
        /// 本文件的 Guid
        /// </summary>
        public string Backup_Guid { get; set; }

        /// <summary>
        /// 名称，如 "文件备份1-0"
        /// </summary>
        public string Backup_Name { get; set; }

        /// <summary>
        /// 备份范围
        /// </summary>
        public BackupExtentType Backup_Extent { get; set; }

        /// <summary>
        /// 备份成功的时间
        /// </summary>
        public DateTime Backup_Success_Time { get; set; }

        /// <summary>
        /// 备份文件路径
        /// </summary>
        public string BackupFile_Path { get; set; }
    }
}
