namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 服务管道的返回结果。
    /// Error_code None (0) means success; Cmd echoes the command of the request.
    /// </summary>
    /// <typeparam name="T">返回数据的类型</typeparam>
    public class PipeReturnResult<T>
    {
        /// <summary>
        /// 请求的命令
        /// </summary>
        public PipeMsgCmd Cmd { get; set; }

        /// <summary>
        /// 错误码
        /// </summary>
        public ErrorCode Error_code { get; set; }

        /// <summary>
        /// 返回数据
        /// </summary>
        public T Data { get; set; }
    }
}
