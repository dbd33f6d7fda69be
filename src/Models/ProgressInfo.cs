using ProtoBuf;
using System;
using System.Runtime.Serialization;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 信息进度
    /// </summary>
    [ProtoContract]
    public class ProgressInfo
    {
        /// <summary>
        /// 进度：最大100
        /// </summary>
        [DataMember(Name = "progress")]
        [ProtoMember(1, DataFormat = DataFormat.FixedSize)]
        public int Progress { get; set; }
        /// <summary>
        /// 总进度
        /// </summary>
        [DataMember(Name = "total")]
        [ProtoMember(2, DataFormat = DataFormat.FixedSize)]
        public int Total { get; set; } = 100;

        /// <summary>
        /// 当前处理进度：当前相对于 TotalByte 所在进度
        /// </summary>
        [DataMember(Name = "currentbyte")]
        [ProtoMember(3,DataFormat = DataFormat.FixedSize)]
        public long Currentbyte { get; set; }

        /// <summary>
        /// 必要的总进度（基于仅仅是ntfs有效）
        /// </summary>
        [DataMember(Name ="total_unlocated_size")]
        [ProtoMember(4, DataFormat = DataFormat.FixedSize)]
        public long Totalbyte { get; set; }
    }
}
