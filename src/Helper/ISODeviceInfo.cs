namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 刻录设备信息（PipeMsgCmd.GetBurnDevice 的返回数据）
    /// No caller sets or reads any field of it yet.
    /// </summary>
    public class ISODeviceInfo
    {
    }
}
