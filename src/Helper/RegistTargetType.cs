namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 统计操作行为的目标类型（PipeMsgCmd.RegistActionStatistics）
    /// </summary>
    public enum RegistTargetType
    {
        /// <summary>
        /// 任务列表执行完成
        /// </summary>
        TaskFinish,
    }
}
