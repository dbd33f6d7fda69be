namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 卷所在设备的类型（Volume.Device_type）
    /// <para>It only carries the int the service sends (Volume.EnumDiskDeviceType); nothing on this
    /// side names a value.</para>
    /// </summary>
    public enum DeviceType
    {
    }
}
