namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 统计操作行为的请求数据（PipeMsgCmd.RegistActionStatistics）。
    /// Built by NamedPipeBase.SendMsgSync(PipeMsgCmd, RegistTargetType, string).
    /// </summary>
    public class RegistActionStatisticsMsg
    {
        /// <summary>
        /// 统计目标
        /// </summary>
        public RegistTargetType Target_type { get; set; }

        /// <summary>
        /// 统计内容，例如任务数与耗时 "3_42s"
        /// </summary>
        public string Content { get; set; }
    }
}
