using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 备份核心的回复。一个请求先有零到多条 Excuting（Data_type 指明 Data 的内容），
    /// 最后一条 Finish 的 Error_code 为结果。NamePipeBaseLibrary 以 ModuleIdType 为 token 广播。
    /// </summary>
    public class BaseLibCommunicationInfo<T>
    {
        /// <summary>
        /// 所回复的请求命令
        /// </summary>
        public int Request_cmd { get; set; }

        /// <summary>
        /// 执行中或结束
        /// </summary>
        public StatusType Status { get; set; }

        /// <summary>
        /// 结果，None 为成功
        /// </summary>
        public ErrorCode Error_code { get; set; }

        /// <summary>
        /// Data 的种类，如 2 还原进度、5 磁盘校验进度、22 文件还原进度
        /// </summary>
        public int Data_type { get; set; }

        /// <summary>
        /// 数据，JSON 文本
        /// </summary>
        public T Data { get; set; }
    }
}
