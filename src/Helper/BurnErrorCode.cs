namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Outcome of writing the PE image to a USB stick or disc (PEDeviceManager.BurnUSB / BurnDVD).
    /// </summary>
    public enum BurnErrorCode
    {
        /// <summary>
        /// 写入成功
        /// </summary>
        Burnsuccess,
        /// <summary>
        /// 设备或光盘不支持
        /// </summary>
        FirmwareError,
        /// <summary>
        /// 格式化或擦除失败
        /// </summary>
        Formatfail,
        /// <summary>
        /// 解压镜像失败
        /// </summary>
        Unzipfail,
    }
}
