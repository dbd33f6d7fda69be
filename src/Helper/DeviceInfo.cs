namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// A USB stick or CD/DVD writer the PE image can be written to.
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// Drive letter(s), e.g. "E:" or "E:,F:" for a stick with two volumes.
        /// </summary>
        public string RootDirectory { get; set; }

        /// <summary>
        /// Text shown in the device list, e.g. "[E:]SanDisk Ultra- USB(14.32 GB)".
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// Capacity in bytes (free space of the disc for a CD/DVD).
        /// </summary>
        public long TotalSpace { get; set; }

        public bool IsUSB { get; set; }
    }
}
