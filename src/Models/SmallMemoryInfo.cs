using ProtoBuf;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 扫描小文件信息
    /// </summary>
    [ProtoContract]
    public class SmallMemoryInfo
    {
        /// <summary>
        /// 文件数量
        /// </summary>
        [ProtoMember(1, DataFormat = DataFormat.FixedSize)]
        public ulong FileCount { get; set; }
        /// <summary>
        /// 文件总大小（以Byte为单位）
        /// </summary>
        [ProtoMember(2, DataFormat = DataFormat.FixedSize)]
        public ulong TotalFileSize { get; set; }
    }
}
