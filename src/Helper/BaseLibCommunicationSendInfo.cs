namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 发往备份核心的请求，由 NamePipeBaseLibrary.Start 序列化为 JSON 发送
    /// </summary>
    public class BaseLibCommunicationSendInfo<T>
    {
        /// <summary>
        /// 请求命令，见 RequestCmdType
        /// </summary>
        public int Request_cmd { get; set; }

        /// <summary>
        /// 开始或停止
        /// </summary>
        public ControlCmdType Control_cmd { get; set; }

        /// <summary>
        /// 模块
        /// </summary>
        public ModuleIdType Module_id { get; set; }

        /// <summary>
        /// 是否带数据
        /// </summary>
        public bool Has_data { get; set; }

        /// <summary>
        /// Data 的 JSON 字节数
        /// </summary>
        public int Data_size { get; set; }

        /// <summary>
        /// 请求数据
        /// </summary>
        public T Data { get; set; }
    }
}
