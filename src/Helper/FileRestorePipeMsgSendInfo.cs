namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 文件还原请求（RequestCmdType.FilesRestore）的数据；停止还原时不带数据
    /// </summary>
    public class FileRestorePipeMsgSendInfo
    {
    }
}
