using System;
using System.Collections.Generic;
using WindowsPartitionManager.Helper;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 备份日志的详情；各类日志只填写各自用到的字段
    /// </summary>
    public class OperateDetailInfo
    {
        /// <summary>
        /// 任务名称
        /// </summary>
        public string BackupTask_Name { get; set; }

        /// <summary>
        /// 任务类型
        /// </summary>
        public BackupTaskType BackupTask_Type { get; set; }

        /// <summary>
        /// 备份文件路径
        /// </summary>
        public string BackUpFile_Path { get; set; }

        /// <summary>
        /// 备份文件名
        /// </summary>
        public string BackUpFile_Name { get; set; }

        /// <summary>
        /// 备份文件大小（字节）
        /// </summary>
        public long BackUpFile_Size { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime Operate_Time { get; set; }

        /// <summary>
        /// 备份范围
        /// </summary>
        public BackupExtentType BackupExtent_Type { get; set; }

        /// <summary>
        /// 还原方式
        /// </summary>
        public RestoreModeType RestoreMode_Type { get; set; }

        /// <summary>
        /// 还原到的路径，原位置还原时为空
        /// </summary>
        public string Restore_Path { get; set; }

        /// <summary>
        /// 完成数量，如 "117/120"
        /// </summary>
        public string BackupOrRestore_Completeness { get; set; }

        /// <summary>
        /// 失败的文件路径
        /// </summary>
        public List<string> FailedFilePath_Collection { get; set; }

        /// <summary>
        /// 失败原因
        /// </summary>
        public ErrorCode Failed_Cause { get; set; }
    }
}
