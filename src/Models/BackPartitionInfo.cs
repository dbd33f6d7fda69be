namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 备份中记录的分区信息
    /// </summary>
    public class BackPartitionInfo
    {
        /// <summary>
        /// 盘符
        /// </summary>
        public string Letter { get; set; }
        /// <summary>
        /// 启动分区标记，1 表示启动分区
        /// </summary>
        public int Boot_type { get; set; }
        /// <summary>
        /// 分区上的 Windows 版本，非系统分区为空
        /// </summary>
        public string Windows_version { get; set; }
    }
}
