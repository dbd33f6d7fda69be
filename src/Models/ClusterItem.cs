namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 簇大小下拉框的一项
    /// </summary>
    public class ClusterItem
    {
        /// <summary>
        /// 簇大小（字节）
        /// </summary>
        public long Key { get; set; }
        /// <summary>
        /// 显示文本
        /// </summary>
        public string Value { get; set; }
    }
}
