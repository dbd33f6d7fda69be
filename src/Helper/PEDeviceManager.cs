/*
 * Finds USB disks and optical drives and turns either one into boot media from an ISO image.
 * RefreshDevices merges both scans into the shared Devices list, where RootDirectory carries
 * drive-letter text. Optical recorders are matched by the first two characters of their first
 * mount path. BurnDVD extracts the ISO with the bundled 7z, quick-erases rewritable media through
 * IMAPI and passes the folder to the native BurnBootableCD. BurnUSB formats the stick, installs
 * syslinux, activates the partition and extracts the ISO onto it. Both write the system disk's
 * info as JSON into their work folder, and COM objects are released in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using NLog;
using WindowsPartitionManager.Models;


namespace WindowsPartitionManager.Helper;

public static class PEDeviceManager
{
    /// <summary>
    /// Native helper. It takes a drive root such as "E:\" and returns a status code, which BurnUSB
    /// does not check.
    /// </summary>
    [DllImport("DiskUtil.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int ActiveDrivePartition(string strDisk);


    /// <summary>
    /// Native burner used by BurnDVD. It takes the IMAPI recorder's unique ID, the folder to burn,
    /// a boot file name, the media type as an int and a write speed. BurnDVD treats a return of 0
    /// as success.
    /// </summary>
    [DllImport("DiskUtil.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int BurnBootableCD(string strUniqueId, string strDirPath, string strBootableFile, int iCDType, int iWriteSpeed);

    /// <summary>
    /// Windows multimedia command-string call, used to open and close the optical drive tray.
    /// </summary>
    [DllImport("winmm.dll", CharSet = CharSet.Unicode)]
    private static extern int mciSendStringW(string lpstrCommand, StringBuilder lpstrReturnString, int uReturnLength, IntPtr hwndCallback);

    private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Null until RefreshDevices runs. Each refresh replaces the whole list; it is never edited in
    /// place.
    /// </summary>
    public static List<DeviceInfo> Devices { get; private set; }
    /// <summary>
    /// Adds USB disks first and optical drives second, then sorts the list by RootDirectory text.
    /// Each scan catches its own errors, so a failed scan only makes the list shorter.
    /// </summary>
    public static void RefreshDevices()
    {
        _logger.Info("get usb cd dvd device ...");
        List<DeviceInfo> devices = GetUSBDevices();
        devices.AddRange(GetCDDVDDevices());
        Devices = devices.OrderBy(p => p.RootDirectory).ToList();
    }
    /// <summary>
    /// get all usb device
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    private static List<DeviceInfo> GetUSBDevices()
    {
        var newDevices = new List<DeviceInfo>();
        try
        {
            // Walks every disk interface and opens each disk read-write. A disk that fails to
            // open, or to answer a query, is skipped without logging.
            using (DiskDrive.DeviceEnumerator deviceEnumerator = new DiskDrive.DeviceEnumerator(DiskDrive.DeviceGuid.GUID_DEVINTERFACE_DISK))
            {
                foreach (DiskDrive.DeviceEnumerator.DeviceInfo device in deviceEnumerator.GetAllDevices())
                {
                    try
                    {
                        using (var dev = new DiskDrive.DiskDevice(device.DevicePath, bReadOnly: false))
                        {
                            try
                            {
                                DiskDrive.STORAGE_HOTPLUG_INFO storageHotplugInfo = dev.QueryHotplugInfo();
                                DiskDrive.STORAGE_DEVICE_DESCRIPTOR storageDeviceDescriptor = dev.QueryDeviceDescriptor();
                                // A disk counts if it reports hot-plug capability or a USB bus, so
                                // hot-pluggable disks on other buses are listed as USB too.
                                if ((storageHotplugInfo?.DeviceHotplug ?? false) || storageDeviceDescriptor?.BusType == DiskDrive.STORAGE_BUS_TYPE.BusTypeUsb)
                                {
                                    // Disks with no mounted letter are left out.
                                    List<string> letters = ComputerHelper.GetLetterByDeviceNumber(dev.QueryDeviceNumber().DeviceNumber);
                                    if (letters.Count == 0)
                                        continue;
                                    // Each letter gets a colon and a comma appended, and the last
                                    // comma is trimmed when RootDirectory is set. Two letters a
                                    // and b therefore give "a:,b:".
                                    StringBuilder name = new StringBuilder();
                                    foreach (string letter in letters)
                                        name.Append($"{letter}:,");
                                    long length = 0L;
                                    var data = new byte[8];
                                    // Sends an I/O control code with no input and an 8-byte output
                                    // buffer. The buffer is read as a 64-bit length only when
                                    // exactly 8 bytes come back; otherwise TotalSpace stays 0.
                                    if (dev.DeviceIoControl(0x7405C, null, data) == 8u)
                                    {
                                        length = BitConverter.ToInt64(data, 0);
                                    }
                                    var entity = new DeviceInfo();
                                    entity.RootDirectory = name.ToString().TrimEnd(',');
                                    // Gives a display name shaped like "[E:]Name- USB(size)", with
                                    // the size formatted by SizeStringHelper.
                                    entity.DeviceName = $"[{entity.RootDirectory}]{device.UserFriendlyName}- USB({SizeStringHelper.ByteToString(length)})";
                                    entity.TotalSpace = length;
                                    entity.IsUSB = true;
                                    newDevices.Add(entity);
                                }
                            }
                            catch
                            {
                                continue;
                            }
                        }
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Only a failure of the enumerator itself ends up here, and the devices gathered so
            // far are still returned.
            _logger.Error(e, "Get USB Info failed");
        }
        return newDevices;
    }
    /// <summary>
    /// Lists every optical recorder that IMAPI reports. Capacity is taken from the free blocks of
    /// the disc in the tray.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    private static List<DeviceInfo> GetCDDVDDevices()
    {
        List<DeviceInfo> devices = new List<DeviceInfo>();
        MsftDiscMaster2 discMaster = null;
        MsftFileSystemImage fileSystemImage = null;
        MsftDiscFormat2Data dataWriterImage = null;
        MsftDiscRecorder2 discRecoder = null;
        try
        {
            discMaster = new MsftDiscMaster2Class();
            if (discMaster == null)
                return devices;
            // One recorder object is reinitialised for each drive index instead of a new one being
            // created per drive.
            discRecoder = new MsftDiscRecorder2Class();
            if (discRecoder == null)
                return devices;

            int itemCount = discMaster.Count;
            string uniqueRecorderId = string.Empty;

            for (int i = 0; i < itemCount; i++)
            {
                try
                {
                    DeviceInfo device = new DeviceInfo();
                    uniqueRecorderId = discMaster[i];
                    discRecoder.InitializeDiscRecorder(uniqueRecorderId);
                    // All mount paths are joined with spaces into RootDirectory; a drive mounted
                    // only at D:\ gives "D:\".
                    string[] rootName = discRecoder.VolumePathNames;
                    string companyName = discRecoder.VendorId?.Trim();
                    string productName = discRecoder.ProductId?.Trim();
                    string name = string.Join(" ", rootName);
                    device.RootDirectory = name;
                    try
                    {
                        // The image object and the data-format object are created on first use,
                        // reused for every later drive and released in finally.
                        if (fileSystemImage == null)
                        {
                            fileSystemImage = new MsftFileSystemImageClass();
                            dataWriterImage = new MsftDiscFormat2DataClass();
                        }

                        // Points the format object at the current drive, so the media type read
                        // next is that drive's disc.
                        dataWriterImage.Recorder = discRecoder;
                        var mediaType = dataWriterImage.CurrentPhysicalMediaType;
                        // Only free blocks are counted, 2048 bytes each. A disc with 1,000 free
                        // blocks shows 2,048,000 bytes, so a partly written disc shows less than
                        // its full size.
                        fileSystemImage.ChooseImageDefaultsForMediaType(mediaType);
                        long totalBlock = fileSystemImage.FreeMediaBlocks;
                        long totalSpace = 2048L * totalBlock;
                        device.TotalSpace = totalSpace;
                    }
                    catch
                    {
                        // An empty tray or any failed query still lists the drive, with 0 bytes.
                        device.TotalSpace = 0;
                    }
                    string spaceString = $"({SizeStringHelper.ByteToString(device.TotalSpace)})";
                    // The first two characters of the joined path form the tag, so "D:\" gives
                    // "[D:]". A drive with no mount path throws here, and the catch below logs it
                    // and skips the drive.
                    device.DeviceName = $"[{name.Substring(0, 2)}]{companyName} {productName}" + " - CD/DVD" + spaceString;
                    devices.Add(device);
                }
				catch (Exception ex)
				{
                    _logger.Error("Get CD Info failed");
                    _logger.Error(ex);
                }
            }
            return devices;
        }
        catch (Exception e)
        {
            // An outer failure is logged, and the devices found so far are returned after the
            // finally block.
            _logger.Error(e, "Get CD/DVE Info failed");
        }
        finally
        {
            if (discMaster != null)
            {
                Marshal.ReleaseComObject(discMaster);
            }

            if (fileSystemImage != null)
            {
                Marshal.ReleaseComObject(fileSystemImage);
            }

            if (dataWriterImage != null)
            {
                Marshal.ReleaseComObject(dataWriterImage);
            }

            if (discRecoder != null)
            {
                Marshal.ReleaseComObject(discRecoder);
            }
        }
        return devices;
    }

    /// <summary>
    /// Check if a spceific cd/dvd drive is writable
    /// </summary>
    /// <param name="rootDirectory"></param>
    /// <returns></returns>
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    public static bool CDDVDCanWritable(string rootDirectory)
    {
        // Keeps the result of the last matching drive. It stays false when no recorder's first
        // mount path shares its first two characters with rootDirectory.
        bool flag = false;
        IDiscMaster2 discMaster = null;
        IDiscRecorder2 discRecoder = null;
        IDiscFormat2Data dataWriterImage = null;
        try
        {
            discMaster = new MsftDiscMaster2Class();
            discRecoder = new MsftDiscRecorder2Class();
            dataWriterImage = new MsftDiscFormat2DataClass();
            // Checks every recorder and does not stop at a match. If any recorder fails to
            // initialise, even one before the match, the method returns false at once.
            for (int num = discMaster.Count, j = 0; j < num; j++)
            {
                string uniqueRecorderId = discMaster[j];
                try
                {
                    discRecoder.InitializeDiscRecorder(uniqueRecorderId);
                }
                catch (COMException ex2)
                {
                    _logger.Error(ex2, "InitializeDiscRecorder fail: ");
                    return false;
                }

                var rootName = discRecoder.VolumePathNames;
                // Compares the first two characters without regard to case, so "d:\" matches "D:".
                // A rootDirectory shorter than two characters throws.
                if (rootName != null && rootName.Length != 0 && rootName[0].Substring(0, 2).Equals(rootDirectory.Substring(0, 2), StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // A COM failure while assigning the recorder or reading its write speeds
                        // returns false.
                        int num2 = 0;
                        dataWriterImage.Recorder = discRecoder;
                        object[] speed = dataWriterImage.SupportedWriteSpeeds;
                        if (speed != null)
                        {
                            for (int k = 0; k < speed.Length; k++)
                            {
                                int num3 = (int)speed[k];
                                if (num3 > num2)
                                {
                                    num2 = num3;
                                }
                            }
                        }
                    }
                    catch (COMException ex3)
                    {
                        _logger.Error(ex3, "dataWriterImage exception1: ");
                        return false;
                    }

                    try
                    {
                        // The answer depends on the disc now in the tray, checked through
                        // IsRewritable.
                        flag = IsRewritable(dataWriterImage.CurrentPhysicalMediaType);
                    }
                    catch (COMException ex4)
                    {
                        _logger.Error(ex4, "dataWriterImage exception2: ");
                        return false;
                    }
                }
            }
            return flag;
        }
        finally
        {
            // Exceptions that are not COMException are not caught and reach the caller, after
            // these releases run.
            if (discMaster != null)
            {
                Marshal.ReleaseComObject(discMaster);
            }

            if (discRecoder != null)
            {
                Marshal.ReleaseComObject(discRecoder);
            }

            if (dataWriterImage != null)
            {
                Marshal.ReleaseComObject(dataWriterImage);
            }
        }
    }

    /// <summary>
    /// Check if a disc type can be written
    /// </summary>
    private static bool IsRewritable(IMAPI_MEDIA_PHYSICAL_TYPE nType)
    {
        // Returns true for the rewritable CD and DVD types, the MAX value and the listed
        // write-once CD, DVD, HD DVD and BD types. Any other value, including UNKNOWN and DVDRAM,
        // gives false.
        bool bWritable = false;
        switch (nType)
    {
        case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_CDRW:
        case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDPLUSRW:
        case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDDASHRW:
        case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDPLUSRW_DUALLAYER:
        case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_MAX:
            bWritable = true;
            break;
        case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_CDR:
        case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDPLUSR:
        case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDPLUSR_DUALLAYER:
        case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDDASHR:
        case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDDASHR_DUALLAYER:
        case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_HDDVDR:
        case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_BDR:
            bWritable = true;
            break;
    }
    return bWritable;
	}
	[HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    public static int BurnDVD(string targetDisk, string isoPath, out BurnErrorCode errorCode)
    {
        // Stays FirmwareError on paths that return without setting it: an unsupported recorder or
        // disc, or a nonzero result from the native burner.
        errorCode = BurnErrorCode.FirmwareError;
        string tempDir = "telrirel_cdburn";
        // This is a fixed folder under %TEMP%. 7z's -y switch answers every prompt with yes, so
        // files left from an earlier run are overwritten.
        string workDir = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), tempDir);
        var exePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "7z\\7z.exe");
        // The quoted 7z path, the x command, the quoted ISO path and the -o output folder with its
        // trailing backslash are all wrapped in one more outer pair of quotes.
        string cmdLine = $@"""""{exePath}"" x ""{isoPath}"" -o""{workDir}\"" -y""";
        string runOut;
        CmdHelper.Run(cmdLine, out runOut, out string err);
        // Any text on standard error counts as a failed extraction.
        if (!string.IsNullOrWhiteSpace(err))
        {
            errorCode = BurnErrorCode.Unzipfail;
            return 0;
        }
        // Writes the first disk flagged Is_system_disk in the pipe client's list, as JSON named
        // disk_info, into the folder that is burned later.
        SerializableHelper.ObjToJsonAndWriteJsonFile(NamedPipeClient.Instance.DiskInfos.FirstOrDefault(s => s.Is_system_disk), "disk_info", workDir);

        bool flag = false;
        IDiscMaster2 discMaster = null;
        IDiscRecorder2 discRecoder = null;
        IDiscFormat2Data dataWriterImage = null;
        IDiscFormat2Erase discFormatErase = null;
        IMAPI_MEDIA_PHYSICAL_TYPE eMediaType = IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_UNKNOWN;
        string uniqueRecorderId = string.Empty;
        int speed = 0;
        try
        {
            discMaster = new MsftDiscMaster2Class();
            discRecoder = new MsftDiscRecorder2Class();
            dataWriterImage = new MsftDiscFormat2DataClass();
            // Stops at the first recorder whose first mount path begins with targetDisk, so
            // targetDisk is two characters such as "D:". A recorder that fails to initialise
            // before that point returns its COM error code.
            for (int num = discMaster.Count, i = 0; i < num; i++)
            {
                uniqueRecorderId = discMaster[i];
                try
                {
                    discRecoder.InitializeDiscRecorder(uniqueRecorderId);
                }
                catch (COMException ex2)
                {
                    errorCode = BurnErrorCode.Formatfail;
                    return ex2.ErrorCode;
                }

                var recoderNames = discRecoder.VolumePathNames;
                if (recoderNames != null && recoderNames.Length != 0 && recoderNames[0].Substring(0, 2).Equals(targetDisk, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        dataWriterImage.Recorder = discRecoder;
                        // Keeps the highest supported speed for the native burner; it stays 0 when
                        // the list is null.
                        object[] speedSupported = dataWriterImage.SupportedWriteSpeeds;
                        if (speedSupported != null)
                        {
                            for (int k = 0; k < speedSupported.Length; k++)
                            {
                                int num3 = (int)speedSupported[k];
                                if (num3 > speed)
                                {
                                    speed = num3;
                                }
                            }
                        }
                    }
                    catch (COMException ex3)
                    {
                        errorCode = BurnErrorCode.Formatfail;
                        return ex3.ErrorCode;
                    }

                    try
                    {
                        eMediaType = dataWriterImage.CurrentPhysicalMediaType;
                        // This test is narrower than IsRewritable: only CD-RW, DVD+RW, DVD-RW,
                        // DVD-RAM and the MAX value set flag. Write-once media leave it false.
                        flag = eMediaType == IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_CDRW || eMediaType == IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDPLUSRW || eMediaType == IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDDASHRW || eMediaType == IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDRAM || eMediaType == IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_MAX;
                    }
                    catch (COMException ex4)
                    {
                        errorCode = BurnErrorCode.Formatfail;
                        return ex4.ErrorCode;
                    }
                    // Only the first matching drive is examined.
                    break;
                }
            }
            // Reached with flag still false when no drive matched or the matched drive's disc is
            // not rewritable.
            if (!flag)
            {
                errorCode = BurnErrorCode.Formatfail;
                return 255;
            }
            try
            {
                // Takes exclusive access for a quick erase (FullErase is false). A COM failure
                // anywhere in this block returns its error code.
                discRecoder.AcquireExclusiveAccess(true, "imapi_erase_test");
                discFormatErase = new MsftDiscFormat2EraseClass();
                discFormatErase.Recorder = discRecoder;
                discFormatErase.ClientName = "imapi_erase_test";
                discFormatErase.FullErase = false;
                discFormatErase.EraseMedia();
            }
            catch (COMException ex5)
            {
                errorCode = BurnErrorCode.Formatfail;
                return ex5.ErrorCode;
            }

            // Access is released before the support checks and the native burn, which receives
            // only the recorder ID.
            discRecoder.ReleaseExclusiveAccess();
            // An unsupported recorder or disc returns 0 while errorCode is still FirmwareError.
            if (!dataWriterImage.IsRecorderSupported(discRecoder))
            {
                return 0;
            }
            if (!dataWriterImage.IsCurrentMediaSupported(discRecoder))
            {
                return 0;
            }

            // Burns workDir using the recorder's unique ID, the media type as its int value and
            // the top speed found above. A nonzero result is passed back unchanged.
            int result = BurnBootableCD(uniqueRecorderId, workDir, "boot.bif", (int)eMediaType, speed);
            if (result != 0)
            {
                return result;
            }
            _logger.Info("Burn sucesss .... ");
            errorCode = BurnErrorCode.Burnsuccess;
            return 1;
        }
        catch (Exception e)
        {
            // Any other exception is logged and marks Formatfail. The method then returns 0 after
            // the finally block.
            _logger.Error(e, "burn dvd");
            errorCode = BurnErrorCode.Formatfail;
        }
        finally
        {
            if (discMaster != null)
            {
                Marshal.ReleaseComObject(discMaster);
            }

            if (discRecoder != null)
            {
                Marshal.ReleaseComObject(discRecoder);
            }

            if (dataWriterImage != null)
            {
                Marshal.ReleaseComObject(dataWriterImage);
            }

            if (discFormatErase != null)
            {
                Marshal.ReleaseComObject(discFormatErase);
            }
        }
        return 0;
    }
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    public static int BurnUSB(DeviceInfo deviceInfo, string isoPath, out BurnErrorCode errorCode)
    {
        // Uses the same default as BurnDVD. A return of 1 means success; 45678 and 0 mark the
        // format and extraction failures below.
        errorCode = BurnErrorCode.FirmwareError;
        // Only the first letter and its colon are used, so RootDirectory "E:,F:" from the USB scan
        // becomes "E:".
        string rootPath = deviceInfo.RootDirectory.Substring(0, 2);
        // Formats the drive and hands back the work folder that later receives disk_info.
        if (!CmdHelper.StartUSBFormat(rootPath, out string workDir))
        {
            _logger.Info("USBFormat failed...");
            errorCode = BurnErrorCode.Formatfail;
            return 45678;
        }
        _logger.Info("USBFormat success...");
        // Stops any running 7z processes before this method starts its own extraction.
        Win32Helper.KillProcess("7z", false);
        try
        {
            string syslinuxPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "syslinux\\syslinux.exe");
            // Runs the bundled syslinux on the drive with the -m -a -f -d /isolinux switches; its
            // output is not checked.
            string cmdLine = $@"""""{syslinuxPath}"" -m -a -f -d /isolinux {rootPath}""";
            CmdHelper.Run(cmdLine, out _, out string runOut);
            // Marks the drive's partition active through the native helper; the return code is
            // ignored.
            ActiveDrivePartition(rootPath + "\\");

            var exePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "7z\\7z.exe");
            // -aoa overwrites existing files without asking, and the ISO is extracted straight to
            // the drive root.
            cmdLine = $@"""""{exePath}"" x ""{isoPath}"" -aoa -y -o""{rootPath}\""";
            CmdHelper.Run(cmdLine, out runOut, out string err);
            // Any text on standard error returns 0 with Unzipfail.
            if (!string.IsNullOrWhiteSpace(err))
            {
                errorCode = BurnErrorCode.Unzipfail;
                return 0;
            }

            // Helper files are copied from the bundled syslinux folder to the drive root,
            // overwriting what is there. Names missing from that folder are skipped.
            List<string> syslinuxFilenames = new List<string>();
            syslinuxFilenames.Add("memdisk");
            syslinuxFilenames.Add("syslinux.cfg");
            syslinuxFilenames.Add("LDNTLDR");
            syslinuxFilenames.Add("NTLDR");
            syslinuxFilenames.Add("chain.c32");
            syslinuxFilenames.Add("menu.c32");
            syslinuxFilenames.Add("reboot.c32");
            syslinuxFilenames.Add("vesamenu.c32");


            var syslinuxDir = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "syslinux");
            foreach (string filePath in syslinuxFilenames)
            {
                var filename = Path.Combine(syslinuxDir, filePath);
                if (File.Exists(filename))
                {
                    File.Copy(filename, Path.Combine(rootPath + "\\", filePath), true);
                }
            }
        }
        catch
        {
        }
        // Written into the folder returned by the format step, not into the drive root.
        SerializableHelper.ObjToJsonAndWriteJsonFile(NamedPipeClient.Instance.DiskInfos.FirstOrDefault(s => s.Is_system_disk), "disk_info", workDir + "\\");
        errorCode = BurnErrorCode.Burnsuccess;
        return 1;
    }

    public static void OpenDVDRW()
    {
        // Sends an MCI command to the CD audio device. "wait" blocks until the tray has moved, and
        // the return code is not checked.
        mciSendStringW("set cdAudio door open wait", null, 0, IntPtr.Zero);
    }

    public static void CloseDVDRW()
    {
        // Works like OpenDVDRW but closes the tray.
        mciSendStringW("set cdAudio door closed wait", null, 0, IntPtr.Zero);
    }
}
