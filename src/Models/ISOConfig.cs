using System;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// ISO配置文件
    /// </summary>
    public class ISOConfig
    {
        /// <summary>
        /// 版本号
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 站点名称
        /// </summary>
        public string SiteName{ get; set; }
        /// <summary>
        /// 下载链接
        /// </summary>
        public string DownloadUrl { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public ulong FileSize { get; set; }
        /// <summary>
        /// 文件MD5
        /// </summary>
        public string FileMD5 { get; set; }
    }
}
