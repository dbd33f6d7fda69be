using System;
using System.Runtime.InteropServices;

namespace WindowsPartitionManager.Helper.DiskDrive
{
    /// <summary>
    /// An open disk or volume device (e.g. \\.\PhysicalDrive1 or \\.\E:) with the storage queries
    /// the program makes.
    /// </summary>
    public class DiskDevice : SystemDevice
    {
        private const int IOCTL_STORAGE_GET_HOTPLUG_INFO = 0x002D0C14;
        private const int IOCTL_STORAGE_QUERY_PROPERTY = 0x002D1400;
        private const int IOCTL_STORAGE_GET_DEVICE_NUMBER = 0x002D1080;

        public DiskDevice(string devicePath, bool bReadOnly) : base(devicePath, bReadOnly)
        {
        }

        public STORAGE_HOTPLUG_INFO QueryHotplugInfo()
        {
            return Query<STORAGE_HOTPLUG_INFO>(IOCTL_STORAGE_GET_HOTPLUG_INFO, null);
        }

        /// <summary>
        /// The input is a STORAGE_PROPERTY_QUERY of zeros: StorageDeviceProperty with
        /// PropertyStandardQuery.
        /// </summary>
        public STORAGE_DEVICE_DESCRIPTOR QueryDeviceDescriptor()
        {
            return Query<STORAGE_DEVICE_DESCRIPTOR>(IOCTL_STORAGE_QUERY_PROPERTY, new byte[12]);
        }

        public STORAGE_DEVICE_NUMBER QueryDeviceNumber()
        {
            return Query<STORAGE_DEVICE_NUMBER>(IOCTL_STORAGE_GET_DEVICE_NUMBER, null);
        }

        /// <summary>
        /// Runs the control code and reads the start of its output as T. A failing call throws
        /// (see DeviceIoControl).
        /// </summary>
        private T Query<T>(int controlCode, byte[] inBuffer) where T : class
        {
            var outBuffer = new byte[1024];
            DeviceIoControl(controlCode, inBuffer, outBuffer);
            GCHandle handle = GCHandle.Alloc(outBuffer, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
