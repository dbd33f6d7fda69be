/*
 * Mirrors the start of the native descriptor that DiskDevice.Query reads from its output buffer,
 * so field order and sizes must match the native layout.
 */
using System.Runtime.InteropServices;

namespace WindowsPartitionManager.Helper.DiskDrive
{
    /// <summary>
    /// Win32 STORAGE_DEVICE_DESCRIPTOR (IOCTL_STORAGE_QUERY_PROPERTY, StorageDeviceProperty), up
    /// to BusType.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class STORAGE_DEVICE_DESCRIPTOR
    {
        public uint Version;
        public uint Size;
        public byte DeviceType;
        public byte DeviceTypeModifier;
        /// <summary>
        /// U1 reads this as the native one-byte BOOLEAN; a four-byte bool would shift every later
        /// field.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool RemovableMedia;
        [MarshalAs(UnmanagedType.U1)]
        public bool CommandQueueing;
        public uint VendorIdOffset;
        public uint ProductIdOffset;
        public uint ProductRevisionOffset;
        public uint SerialNumberOffset;
        public STORAGE_BUS_TYPE BusType;
    }
}
