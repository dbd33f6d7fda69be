using System.Collections.Generic;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Defaults are switch on, operation 1 and Result 2, so a fresh instance reports the operation
    /// as unsupported until Result is set. SupportFormat stays null until assigned.
    /// </summary>
    public class CollectData {
        /// <summary>
        /// 是否开关
        /// </summary>
        public bool Switch { get; set; } = true;
        /// <summary>
        /// 分区支持操作（1：分割，2：分配，3：合并，4：压缩，5：扩容）
        /// </summary>
        public int Num { get; set; } = 1;
        /// <summary>
        /// 支持的格式
        /// </summary>
        public Dictionary<string, byte> SupportFormat { get; set; }
        /// <summary>
        /// 分区最小压缩量
        /// </summary>
        public double MinSize { get; set; }
        /// <summary>
        /// 分区最大压缩量
        /// </summary>
        public double MaxSize { get; set; }
        /// <summary>
        /// 判断字段（默认为不支持：2）
        /// --支持:1
        /// --不支持:2
        /// --文件系统检查错误(只有参数Num为5时才能使用)：-1
        /// </summary>
        public int Result { get; set; } = 2;
    }
}
