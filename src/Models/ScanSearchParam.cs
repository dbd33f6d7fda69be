using ProtoBuf;
using System.Collections.Generic;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 搜索使用的参数
    /// </summary>
    [ProtoContract]
    public class ScanSearchParam
    {
        /// <summary>
        /// 文件格式
        /// </summary>
        [ProtoMember(1)]
        public List<string> FileTypes { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        [ProtoMember(2)]
        public List<string> FileNames { get; set; }
        /// <summary>
        /// 文件夹名称
        /// </summary>
        [ProtoMember(3)]
        public List<string> DirNames { get; set; }
        /// <summary>
        /// 文件小值
        /// </summary>
        [ProtoMember(4, DataFormat = DataFormat.FixedSize)]
        public ulong FileMinSize { get; set; }
        /// <summary>
        /// 文件大的
        /// </summary>
        [ProtoMember(5, DataFormat = DataFormat.FixedSize)]
        public ulong FileMaxSize { get; set; }
    }
}
