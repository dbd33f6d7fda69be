namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 擦除BitLocker分区的请求数据（PipeMsgCmd.DeleteBitLocker）
    /// No caller sets or reads any field of it yet.
    /// </summary>
    public class DeleteBitLockerPartInfo
    {
    }
}
