using System.Collections.Generic;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 文件还原请求（RequestCmdType.FilesRestore）的数据；停止还原时不带数据
    /// </summary>
    public class FileRestorePipeMsgSendInfo
    {
        /// <summary>
        /// 备份文件路径
        /// </summary>
        public string Backup_file_path { get; set; }

        /// <summary>
        /// 要还原的目录与文件（备份中的原始路径）
        /// </summary>
        public List<string> Restore_dirs { get; set; }

        /// <summary>
        /// 还原到的文件夹，空为还原到原始位置
        /// </summary>
        public string Restore_path { get; set; }
    }
}
