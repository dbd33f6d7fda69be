using System.Runtime.InteropServices;

namespace WindowsPartitionManager.Helper.DiskDrive
{
    /// <summary>
    /// Win32 STORAGE_HOTPLUG_INFO (IOCTL_STORAGE_GET_HOTPLUG_INFO), up to DeviceHotplug.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class STORAGE_HOTPLUG_INFO
    {
        public uint Size;
        [MarshalAs(UnmanagedType.U1)]
        public bool MediaRemovable;
        [MarshalAs(UnmanagedType.U1)]
        public bool MediaHotplug;
        /// <summary>
        /// The device can be removed while the system runs (e.g. a USB stick).
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool DeviceHotplug;
    }
}
