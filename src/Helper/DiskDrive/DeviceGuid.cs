using System;

namespace WindowsPartitionManager.Helper.DiskDrive
{
    /// <summary>
    /// Device interface classes for DeviceEnumerator.
    /// </summary>
    public static class DeviceGuid
    {
        /// <summary>
        /// GUID_DEVINTERFACE_DISK: disk devices.
        /// </summary>
        public static readonly Guid GUID_DEVINTERFACE_DISK = new Guid("53F56307-B6BF-11D0-94F2-00A0C91EFB8B");
    }
}
