namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 备份核心的模块编号：请求的 Module_id，也是 Messenger 广播回复时的 token
    /// </summary>
    public enum ModuleIdType
    {
        /// <summary>
        /// Starts at 1, so the default value 0 matches no module.
        /// </summary>
        BackUpAndRestore = 1,
    }

    /// <summary>
    /// 请求的控制命令：同一 Request_cmd 先 Start 开始，Stop 停止正在执行的动作
    /// </summary>
    public enum ControlCmdType
    {
        /// <summary>
        /// Starts at 1, so the default value 0 matches no command.
        /// </summary>
        Start = 1,
        Stop = 2,
    }
}
