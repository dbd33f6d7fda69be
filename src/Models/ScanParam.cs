using ProtoBuf;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 返回 Native 端的错误信息
    /// </summary>
    [ProtoContract]
    public class ScanResult
    {
        /// <summary>
        /// 错误信息
        /// </summary>
        [ProtoMember(1,DataFormat = DataFormat.FixedSize)]
        public int Code { get; set;}
    }

    /// <summary>
    /// 扫描参数
    /// </summary>
    [ProtoContract]
    [ProtoInclude(12,typeof(DiskInfo))]
    [ProtoInclude(13, typeof(Volume))]
    [ProtoInclude(14, typeof(ScanSearchParam))]
    [ProtoInclude(15, typeof(PartitionInfo))]
    public class ScanParam
    {
        /// <summary>
        /// 硬盘索引
        /// </summary>
        [ProtoMember(1, DataFormat = DataFormat.FixedSize)]
        public int DiskIndex { get; set; }
        /// <summary>
        /// 分区编号
        /// </summary>
        [ProtoMember(2, DataFormat = DataFormat.FixedSize)]
        public int PartitionIndex { get; set; }
        /// <summary>
        /// 扫描类型
        /// </summary>
        [ProtoMember(3, DataFormat = DataFormat.FixedSize)]
        public int ScanType { get; set; }
        /// <summary>
        /// 扫描的数据类型
        /// </summary>
        [ProtoMember(4, DataFormat = DataFormat.FixedSize)]
        public int ScanDataType { get; set; }
        /// <summary>
        /// bitlocker 密码
        /// </summary>
        [ProtoMember(5)]
        public string Password { get; set; }
        /// <summary>
        /// 扫描保存的raw 文件夹路径
        /// </summary>
        [ProtoMember(6)]
        public string RawFolder { get; set; }
        /// <summary>
        /// 本地搜索MFT查找的文件类型
        /// </summary>
        [ProtoMember(7, DataFormat = DataFormat.FixedSize)]
        public uint ScanFileTypes { get; set; }
        /// <summary>
        /// 本地搜索的文件夹
        /// </summary>
        [ProtoMember(8)]
        public string ScanFolder { get; set; }
        /// <summary>
        /// 硬盘信息
        /// </summary>
        [ProtoMember(9)]
        public DiskInfo DiskInfo { get; set; }
        /// <summary>
        /// 分区信息
        /// </summary>
        [ProtoMember(10)]
        public Volume PartitionInfo { get; set; }
        /// <summary>
        /// 本地搜索使用的属性
        /// </summary>
        [ProtoMember(11)]
        public ScanSearchParam ScanSearch { get; set; }
    }

    /// <summary>
    /// 特殊扫描的参数
    /// </summary>
    [ProtoContract]
    public class SpecialScanParam
    {
        /// <summary>
        /// 唯一ID
        /// </summary>
        [ProtoMember(1)]
        public string Uuid { get; set; }
        /// <summary>
        /// 扫描类型
        /// </summary>
        [ProtoMember(2, DataFormat = DataFormat.FixedSize)]
        public int ScanType { get; set; }
        /// <summary>
        /// db 数据库路径
        /// </summary>
        [ProtoMember(3)]
        public string DBFolder { get; set; }
        /// <summary>
        /// 输出文件夹
        /// </summary>
        [ProtoMember(4)]
        public string OutFolder { get; set; }
    }
}
