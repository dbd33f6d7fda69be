// Stand-in for the maker's common library (TS.Common.Helper.DiskDrive): opens a disk or volume
// device (e.g. \\.\C:) and reads its identity with DeviceIoControl. Windows only.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace TS.Common.Helper.DiskDrive
{
    /// <summary>
    ///     An open disk or volume device.
    /// </summary>
    public class DiskDevice : IDisposable
    {
        #region Win32

        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint FILE_SHARE_READ_WRITE = 0x00000003;
        private const uint OPEN_EXISTING = 3;
        private const uint IOCTL_STORAGE_QUERY_PROPERTY = 0x002D1400;
        private const uint IOCTL_DISK_GET_DRIVE_LAYOUT_EX = 0x00070050;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes,
            uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool DeviceIoControl(SafeFileHandle device, uint ioControlCode, byte[] inBuffer, int inBufferSize,
            byte[] outBuffer, int outBufferSize, out int bytesReturned, IntPtr overlapped);

        #endregion

        private readonly SafeFileHandle _handle;

        /// <summary>
        ///     Opens the device, read-only or read/write.
        /// </summary>
        public DiskDevice(string devicePath, bool readOnly)
        {
            _handle = CreateFile(devicePath, readOnly ? GENERIC_READ : GENERIC_READ | GENERIC_WRITE, FILE_SHARE_READ_WRITE,
                IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
            if (_handle.IsInvalid)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), devicePath);
            }
        }

        /// <summary>
        ///     Root paths of all drives, e.g. "C:\".
        /// </summary>
        public static List<string> GetAllDriveLetters()
        {
            return DriveInfo.GetDrives().Select(p => p.Name).ToList();
        }

        /// <summary>
        ///     Serial number from the storage device descriptor; empty when the device has none.
        /// </summary>
        public string QueryDiskSerialNumber()
        {
            // STORAGE_PROPERTY_QUERY { StorageDeviceProperty, PropertyStandardQuery }
            byte[] query = new byte[12];
            byte[] buffer = new byte[1024];
            if (!DeviceIoControl(_handle, IOCTL_STORAGE_QUERY_PROPERTY, query, query.Length, buffer, buffer.Length, out int returned, IntPtr.Zero))
            {
                return string.Empty;
            }

            // STORAGE_DEVICE_DESCRIPTOR.SerialNumberOffset
            int offset = BitConverter.ToInt32(buffer, 24);
            if (offset <= 0 || offset >= returned)
            {
                return string.Empty;
            }

            int end = Array.IndexOf(buffer, (byte)0, offset);
            return System.Text.Encoding.ASCII.GetString(buffer, offset, (end < 0 ? returned : end) - offset).Trim();
        }

        /// <summary>
        ///     Identity from the partition table: the disk GUID of a GPT disk, the disk signature
        ///     (8 hex digits) of an MBR disk; empty for a raw disk.
        /// </summary>
        public string QueryDiskLayoutGuid()
        {
            byte[] buffer = new byte[64 * 1024];
            if (!DeviceIoControl(_handle, IOCTL_DISK_GET_DRIVE_LAYOUT_EX, null, 0, buffer, buffer.Length, out _, IntPtr.Zero))
            {
                return string.Empty;
            }

            // DRIVE_LAYOUT_INFORMATION_EX: PartitionStyle, PartitionCount, then the MBR or GPT part.
            switch (BitConverter.ToInt32(buffer, 0))
            {
                case 0:
                    return BitConverter.ToUInt32(buffer, 8).ToString("X8");
                case 1:
                    return new Guid(new ReadOnlySpan<byte>(buffer, 8, 16)).ToString();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        ///     A fixed identity of the disk: its layout GUID, or its serial number when the
        ///     partition table gives none.
        /// </summary>
        public string QueryDiskFixGuid()
        {
            string layout = QueryDiskLayoutGuid();
            return string.IsNullOrEmpty(layout) ? QueryDiskSerialNumber() : layout;
        }

        /// <summary>
        ///     Closes the device.
        /// </summary>
        public void Dispose()
        {
            _handle.Dispose();
        }
    }
}
