using System.Collections.Generic;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 文件还原结束时备份核心返回的结果
    /// </summary>
    public class FileRestoreFailedFilePath
    {
        /// <summary>
        /// 文件总数
        /// </summary>
        public long Total_files_count { get; set; }

        /// <summary>
        /// 还原失败的文件数
        /// </summary>
        public long Failed_files_count { get; set; }

        /// <summary>
        /// 还原失败的文件路径
        /// </summary>
        public List<string> Failed_file_paths { get; set; }
    }
}
