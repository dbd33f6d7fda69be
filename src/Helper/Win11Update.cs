namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 升级Win11的请求数据（PipeMsgCmd.Win11Update）
    /// No caller sets or reads any field of it yet.
    /// </summary>
    public class Win11Update
    {
    }
}
