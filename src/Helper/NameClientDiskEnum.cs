/*
 * Talks to a separate disk service process to fetch and prepare the list of disks and partitions.
 * It uses a pair of named pipes and a shared memory section, all named with this process's id.
 * RefreshDiskInfo runs on a long-running task and builds a DiskEnumMethod command. SendMsg,
 * holding the base class lock, writes it Base64-encoded through SendDiskMsg and parses the JSON
 * reply into a DiskReturnResult. When Code is zero, the disk JSON is read from shared memory,
 * reshaped by DiskInfoFilter and stored on NamedPipeClient.Instance, and then SmartInfoHelper is
 * refreshed. The other classes are the request and reply shapes sent to and from the service.
 */
using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 硬盘监控所使用
    /// 硬盘监测使用命名管道客户端
    /// 单例
    /// </summary>
    public class NameClientDiskEnum : NamedPipeBase
    {
        /// <summary>
        /// Created lazily by Instance; the constructor is private, so only that getter creates it.
        /// </summary>
        private static NameClientDiskEnum _instance;

        /// <summary>
        /// Guards creation of _instance only; sending messages uses the base class's _synLock.
        /// </summary>
        private static readonly object _objLock = new object();

        #region 一些必要的属性
        /// <summary>
        /// This and the next three overrides give NamedPipeBase the process name, the two pipe
        /// names and the start arguments.
        /// </summary>
        public override string ProcessName
        {
            get
            {
                return "DeviceViewerService";
            }
        }

        /// <summary>
        ///     写数据的管道名称
        /// </summary>
        public override string WritePipeName
        {
            get
            {
                // Both pipe names end with this process's id; this client writes to the one named
                // receive and reads from the one named return.
                return string.Format("device_viewer_service_receive_{0}", Win32Helper.CurrentProcessPid);
            }
        }

        /// <summary>
        ///     读数据的管道名称 
        /// </summary>
        public override string ReadPipeName
        {
            get
            {
                return string.Format("device_viewer_service_return_{0}", Win32Helper.CurrentProcessPid);
            }
        }

        /// <summary>
        ///     启动服务的参数
        /// </summary>
        public override string Arguments
        {
            get
            {
                // Carries this process's id, the same id that appears in the pipe and shared
                // memory names.
                return $"telriRel_Partition_Manager_Win {Win32Helper.CurrentProcessPid}";
            }
        }


        /// <summary>
        /// 获取全局唯一实例
        /// </summary>
        public static NameClientDiskEnum Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from creating two
                // instances.
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new NameClientDiskEnum();
                        }
                    }
                }

                return _instance;
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        private NameClientDiskEnum()
        {
            //include null value!!!! Must be true. Important!!!
            TS.Json.JsConfig.IncludeNullValues = true;
            // These are static settings on JsConfig, so they are not limited to this client's
            // messages; enums go over the wire as numbers.
            TS.Json.JsConfig.TreatEnumAsInteger = true;
        }
        #endregion

        /// <summary>
        /// Sends one request and returns its reply in result. result stays null if the process
        /// check fails or anything throws. On an exception the error is logged and Dispose is
        /// called, so the next call starts again at InitPipe. Holding _synLock keeps each write
        /// together with its matching read when several threads call in.
        /// </summary>
        private void SendMsg<T>(string json, out DiskReturnResult<T> result)
        {
            result = null;
            lock (_synLock)
            {
                if (!CheckProcess())
                {
                    return;
                }

                try
                {
                    InitPipe();
                    result = SendDiskMsg<T>(json);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex, "named pipe");
                    Dispose();
                }
            }
        }

        /// <summary>
        ///     发送硬盘类型的命名管道信息
        /// </summary>
        /// <param name="json"></param>
        private DiskReturnResult<T> SendDiskMsg<T>(string json)
        {
            // The JSON is UTF-8 encoded, turned into Base64 text, and that text is UTF-8 encoded
            // again, so the pipe carries only Base64 characters.
            byte[] bytesSend = Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(json)));
            _writePipe.Write(bytesSend, 0, bytesSend.Length);
            // Blocks until the other end has read everything written, before the reply is read.
            _writePipe.WaitForPipeDrain();

            // The reply comes from a single Read into a 1 MiB buffer and is not Base64-decoded;
            // only the bytes that one Read returns are parsed as JSON.
            bytesSend = new byte[1024 * 1024];
            int byteRead = _readPipe.Read(bytesSend, 0, bytesSend.Length);
            string cmd_ack = Encoding.UTF8.GetString(bytesSend, 0, byteRead);
            if (cmd_ack == null)
            {
                return null;
            }

            return SerializableHelper.DerializeJson<DiskReturnResult<T>>(cmd_ack);
        }

        #region 刷新磁盘
        /// <summary>
        /// 刷新硬盘信息。用到
        /// </summary>
        /// <returns></returns>
        public Task<bool> RefreshDiskInfo()
        {
            // LongRunning asks for a dedicated thread, since the work blocks on pipe and shared
            // memory I/O; every failure path, exceptions included, yields false rather than a
            // faulted task.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    DiskEnumMethod method = new DiskEnumMethod();
                    string serializeJson = SerializableHelper.SerializeJsonCaseName(method);
                    // T is string here, but only Code is checked; a null result or any non-zero
                    // Code ends the refresh with false.
                    this.SendMsg(serializeJson, out DiskReturnResult<string> result);

                    if (result == null || result.Code != 0)
                    {
                        return false;
                    }

                    #region 共享内存
                    // The section is opened, not created, so it must already exist under a name
                    // with this process's id; if it does not, the exception is logged and false is
                    // returned.
                    using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting($"device_viewer_service_shared_mem_{Win32Helper.CurrentProcessPid}", MemoryMappedFileRights.ReadWrite))
                    using (MemoryMappedViewStream stram = mmf.CreateViewStream(0, 1024 * 1024 * 2, MemoryMappedFileAccess.ReadWrite))
                    {
                        // Layout read here: a 4-byte length in the machine's byte order, then that
                        // many bytes of UTF-8 JSON for DiskInfoFilter.
                        byte[] lenBytes = new byte[4];
                        stram.Read(lenBytes, 0, lenBytes.Length);
                        uint len = BitConverter.ToUInt32(lenBytes, 0);
                        // len is unsigned, so this rejects only a length of zero.
                        if (len <= 0)
                        {
                            return false;
                        }
                        lenBytes = new byte[len];
                        stram.Read(lenBytes, 0, lenBytes.Length);

                        // The result replaces the disk list held by the NamedPipeClient singleton,
                        // and the SMART refresh runs only after that.
                        NamedPipeClient.Instance._diskInfos = DiskInfoFilter(lenBytes);
                        //刷新硬盘健康检测
                        SmartInfoHelper.Instance.RefreshSmartInfo();
                    }
                    #endregion
                    return true;
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex);
                }

                return false;
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 将List<DiskInfo>转化为DiskInfos
        /// </summary>
        /// <returns></returns>
        public List<DiskInfo> DiskInfoFilter(byte[] buffer)
        {
            // Parses the bytes as JSON and reshapes the disks in place: empty disks removed, edge
            // gaps trimmed, small partitions hidden and display fields filled; a result with no
            // Disks gives an empty list.
            DiskInfoCollection diskInfos = SerializableHelper.DerializeJson<DiskInfoCollection>(Encoding.UTF8.GetString(buffer, 0, buffer.Length));

            if (diskInfos?.Disks == null)
            {
                return new List<DiskInfo>();
            }

            // A disk is dropped only when Total_size is 0 and it has no partitions; a zero-size
            // disk that still lists partitions is kept.
            IEnumerable<DiskInfo> emptyDisk = diskInfos.Disks.Where(s => s.Total_size == 0 && (s.Partitions == null || !s.Partitions.Any()));

            if (emptyDisk != null && emptyDisk.Any())
            {
                // Except also yields each remaining element at most once.
                diskInfos.Disks = new System.Collections.ObjectModel.ObservableCollection<DiskInfo>(diskInfos.Disks.Except(emptyDisk));
            }

            // Both native counters are reset before the loop, and each disk and each kept
            // partition takes the counter's current value.
            NativeHelper.DiskIndex = 0;
            NativeHelper.PartitionIndex = 0;
            foreach (DiskInfo disk in diskInfos.Disks)
            {

                //硬盘的原生编号（D、BSD）
                if (disk.Partitions != null)
                {
                    // True only when the disk has at least one partition and none has
                    // Bitlocker_status None; it is checked on the unfiltered list, so partitions
                    // hidden below still count.
                    disk.IsAllBitLocker = disk.Partitions.Count > 0 && disk.Partitions.All(p => p.Bitlocker_status != BitLockerStatus.None);

                    PartitionInfo firstPartition = disk.Partitions.FirstOrDefault();

                    // A leading unallocated region is moved forward and shortened by Constants.MB,
                    // and a trailing one loses three times that; a lone unallocated partition is
                    // both first and last, so its offset rises by MB and its size drops by 4 × MB.
                    if (firstPartition != null && firstPartition.Partition_type == PartitionType.Unallocated)
                    {
                        firstPartition.Disk_offset += Constants.MB;
                        firstPartition.Actual_size -= Constants.MB;
                    }

                    PartitionInfo lastPartition = disk.Partitions.LastOrDefault();

                    if (lastPartition != null && lastPartition.Partition_type == PartitionType.Unallocated)
                    {
                        lastPartition.Actual_size -= Constants.MB * 3;
                    }

                    disk.NativeDiskIndex = NativeHelper.DiskIndex;
                    // 处理硬盘的分区列表，只显示不小于8MB的分区
                    System.Collections.ObjectModel.ObservableCollection<PartitionInfo> ucPartitionInfos = new System.Collections.ObjectModel.ObservableCollection<PartitionInfo>();
                    foreach (PartitionInfo partition in disk.Partitions)
                    {
                        // The 8 MiB (8,388,608 bytes) cutoff applies after the trimming above, so
                        // an unallocated gap can fall below it and vanish; skipped partitions get
                        // no owner, name or size updates.
                        if (partition.Actual_size < 8 * 1024 * 1024)
                        {
                            continue;
                        }

                        if (string.IsNullOrWhiteSpace(partition.Mount_point))
                        {
                            //用于动画
                            partition.Mount_point = "*:";
                        }

                        // Back-reference from each kept partition to its disk.
                        partition.OwerDisk = disk;
                        if (partition.Partition_type == PartitionType.ESP)
                        {
                            partition.Name = "EFI";
                        }
                        if (partition.Partition_type == PartitionType.MSR)
                        {
                            partition.Name = "MSR";
                        }

                        // Actual_size becomes the shown total; unallocated space counts as all
                        // free, while for other partitions used is total minus the reported free
                        // size.
                        partition.Total_size = partition.Actual_size;

                        //未分配类型的分区需要单独处理
                        if (partition.Partition_type == PartitionType.Unallocated)
                        {
                            partition.Free_size = partition.Total_size;
                            partition.Used_size = 0;
                        }
                        else
                        {
                            partition.Used_size = partition.Total_size - partition.Free_size;
                        }

                        // Flags Normal partitions with under 10% free; e.g. Total 100 GB with 9 GB
                        // free gives true, and 10 GB free gives false.
                        partition.IsOverLimit = partition.Partition_type == PartitionType.Normal && (partition.Free_size < partition.Total_size * 0.1);

                        ucPartitionInfos.Add(partition);

                        //分区的原生编号
                        partition.NativePartitionIndex = NativeHelper.PartitionIndex;
                    }

                    // Only the kept partitions replace the disk's list, and Volume_number counts
                    // them, not the original ones; disks whose Partitions is null pass through
                    // unchanged.
                    disk.Partitions = ucPartitionInfos;
                    disk.Volume_number = ucPartitionInfos.Count;
                }
            }

            return diskInfos.Disks.ToList();
        }

        #endregion
    }

    /// <summary>
    /// Reply shape parsed from the pipe; RefreshDiskInfo treats Code 0 as success and uses nothing
    /// else from it.
    /// </summary>
    public class DiskReturnResult<T>
    {
        public sbyte Cmd { get; set; }
        public int Code { get; set; }
        public string Msg { get; set; }
        public T Data { get; set; }
    }

    /// <summary>
    /// Request body for disk enumeration; RefreshDiskInfo sends a new instance, so these defaults
    /// (Cmd 0, Enum_type 1, Serial_type 2, both flags false) are what is sent.
    /// </summary>
    public class DiskEnumMethod
    {
        private sbyte cmd;
        private sbyte enum_type = 1;
        private sbyte serial_type = 2;
        public sbyte Cmd
        {
            get { return cmd; }
            set { cmd = value; }
        }

        public sbyte Enum_type
        {
            get { return enum_type; }
            set { enum_type = value; }
        }

        public sbyte Serial_type
        {
            get { return serial_type; }
            set { serial_type = value; }
        }

        public bool Is_contain_lost { get; set; }
        public bool Is_contain_other { get; set; }
    }

    /// <summary>
    /// Request shape whose Cmd defaults to 1 and which carries a whole DiskInfo.
    /// </summary>
    public class DiskExistMethod
    {
        private sbyte cmd = 1;
        public sbyte Cmd { get => cmd; set => cmd = value; }

        public DiskInfo Disk_info { get; set; }
    }

    /// <summary>
    /// Request shape carrying one PartitionInfo; Cmd is 0 unless set.
    /// </summary>
    public class PartitionInfoMethod
    {
        public sbyte Cmd { get; set; }

        public PartitionInfo Volume_info { get; set; }
    }

    /// <summary>
    /// Shape of the JSON in shared memory; DiskInfoFilter reads only Disks and ignores Volumes.
    /// </summary>
    public class DiskInfoCollection
    {
        public System.Collections.ObjectModel.ObservableCollection<DiskInfo> Disks { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<Volume> Volumes { get; set; }
    }
}
