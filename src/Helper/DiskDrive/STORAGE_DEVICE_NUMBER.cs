using System.Runtime.InteropServices;

namespace WindowsPartitionManager.Helper.DiskDrive
{
    /// <summary>
    /// Win32 STORAGE_DEVICE_NUMBER (IOCTL_STORAGE_GET_DEVICE_NUMBER), up to DeviceNumber.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class STORAGE_DEVICE_NUMBER
    {
        public uint DeviceType;
        /// <summary>
        /// N of \\.\PhysicalDriveN; for a volume, the disk it lies on.
        /// </summary>
        public uint DeviceNumber;
    }
}
