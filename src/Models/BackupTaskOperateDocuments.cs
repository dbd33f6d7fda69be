using System.Collections.Generic;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 一个备份任务的操作日志。BackUpLogManager 以 JSON 保存到 Configures\BackupLogDocument.json
    /// </summary>
    public class BackupTaskOperateDocuments
    {
        /// <summary>
        /// 参数名与属性名相同，JSON 读取时也经由此构造函数
        /// </summary>
        public BackupTaskOperateDocuments(string backupTask_Guid)
        {
            BackupTask_Guid = backupTask_Guid;
        }

        /// <summary>
        /// 备份任务 Guid
        /// </summary>
        public string BackupTask_Guid { get; set; }

        /// <summary>
        /// 日志条目，最新的在前
        /// </summary>
        public List<OperateTypeInfo> OperateTypeInfos { get; set; } = new List<OperateTypeInfo>();
    }
}
