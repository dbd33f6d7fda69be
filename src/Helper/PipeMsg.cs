namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 服务管道的请求消息。
    /// Sent as JSON by NamedPipeClient / NamedPipeClientQuery; with TreatEnumAsInteger the command
    /// goes out as its integer value.
    /// </summary>
    /// <typeparam name="T">请求数据的类型</typeparam>
    public class PipeMsg<T>
    {
        /// <summary>
        /// 命令
        /// </summary>
        public PipeMsgCmd Cmd { get; set; }

        /// <summary>
        /// 请求数据，只有命令的请求保持默认值
        /// </summary>
        public T Data { get; set; }
    }
}
