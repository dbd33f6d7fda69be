namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 设备变化通知（MsgType.DeviceChanged 的内容）
    /// <para>The values are the WM_DEVICECHANGE event codes the names come from.</para>
    /// </summary>
    public enum DeviceStatus
    {
        /// <summary>
        /// DBT_DEVNODES_CHANGED
        /// </summary>
        DeviceChange = 0x0007,
        /// <summary>
        /// DBT_DEVICEARRIVAL
        /// </summary>
        DeviceArrival = 0x8000,
        /// <summary>
        /// DBT_DEVICEREMOVECOMPLETE
        /// </summary>
        DeviceRemoveComplete = 0x8004,
    }
}
