namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 刻录PE的请求数据（PipeMsgCmd.PEStartBurn）
    /// No caller sets or reads any field of it yet.
    /// </summary>
    public class StartBurnMsg
    {
    }
}
