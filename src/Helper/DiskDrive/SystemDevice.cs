/*
 * Opens a device path through CreateFile and sends DeviceIoControl requests on that handle,
 * throwing Win32Exception with the last error on failure; Dispose closes the handle.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace WindowsPartitionManager.Helper.DiskDrive
{
	public class SystemDevice : IDisposable
	{
		public SystemDevice(string devicePath, bool readOnly = false)
		{
			// Int32.MinValue supplies the 0x80000000 read-access bit, and 0x40000000 adds write
			// access unless readOnly is set. Sharing read and write lets other handles keep the
			// device open.
			_hFile = Win32Helper.CreateFile(devicePath, (EFileAccess)(Int32.MinValue | (readOnly ? 0 : 0x40000000)),
				EFileShare.Read | EFileShare.Write, IntPtr.Zero, ECreationDisposition.OpenExisting,
				EFileAttributes.Normal, IntPtr.Zero);
			if (_hFile.IsInvalid)
			{
				throw new InvalidOperationException("Cannot open disk device");
			}
		}

		public uint DeviceIoControl(int controlCode, byte[] inBuffer, int inBufferSize, byte[] outBuffer, int outBufferSize)
		{
			var bytesReturned = 0U;
			if (!Win32Helper.DeviceIoControl(_hFile, (IntPtr)controlCode
				, inBuffer, (uint)inBufferSize, outBuffer, (uint)outBufferSize, ref bytesReturned, IntPtr.Zero))
			{
				throw new Win32Exception(Marshal.GetLastWin32Error());
			}
			return bytesReturned;
		}

		public uint DeviceIoControl(int controlCode, byte[] inBuffer, byte[] outBuffer)
		{
			// Buffer sizes come from the array lengths, and a null buffer is passed with size 0.
			return DeviceIoControl(controlCode, inBuffer, inBuffer == null ? 0 : inBuffer.Length, outBuffer,
				outBuffer == null ? 0 : outBuffer.Length);
		}

		public void Dispose()
		{
			_hFile?.Close();
		}

		protected SafeFileHandle _hFile;
	}
}
