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
        /// Text shown in the device list: "[" + RootDirectory + "]", the device's friendly name,
        /// then "- USB(" + capacity + ")".
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// Capacity in bytes (free space of the disc for a CD/DVD).
        /// </summary>
        public long TotalSpace { get; set; }

        /// <summary>
        /// A USB stick; false for a CD/DVD writer.
        /// </summary>
        public bool IsUSB { get; set; }
    }
}
