using System;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// PE下载文件配置
    /// </summary>
    public class PEDownLoadConfig
    {
        /// <summary>
        /// 版本
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// 下载地址
        /// </summary>
        public string DownloadUrl { get; set; }
        /// <summary>
        /// 文件名字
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

    /// <summary>
    /// 各个官网的PE配置
    /// </summary>
    public class SitePEConfig
    {
        /// <summary>
        /// telrirel
        /// </summary>
        public PEDownLoadConfig _telriRel { get; set; }
        /// <summary>
        /// 4ddignet
        /// </summary>
        public PEDownLoadConfig _telriRelNet { get; set; }
        /// <summary>
        /// VALNOTRO
        /// </summary>
        public PEDownLoadConfig VALNOTRO { get; set; }
        /// <summary>
        /// galtavia
        /// </summary>
        public PEDownLoadConfig GaltaVia { get; set; }
        /// <summary>
        /// galtavianet
        /// </summary>
        public PEDownLoadConfig GaltaViaNet { get; set; }
        /// <summary>
        /// ppcbing
        /// </summary>
        public PEDownLoadConfig PPCBing { get; set; }
    }
}
