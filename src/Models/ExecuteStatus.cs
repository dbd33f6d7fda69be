namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 任务执行状态（TaskInfo.TaskStatus）
    /// </summary>
    public enum ExecuteStatus
    {
        /// <summary>
        /// 未执行（默认值）
        /// </summary>
        None,
        /// <summary>
        /// 执行中
        /// </summary>
        Runing,
    }
}
