/*
 * Drives a partition scan service, named by ProcessName, over two channels. JSON commands go out
 * Base64-encoded on a write pipe, with one reply read back for each. Scan results stream in
 * through a shared memory section, with a pair of named events handing the buffer back and forth.
 * Start clears earlier results, prepares the pipes, maps the section, opens both events and starts
 * OnReadScanData before sending the scan request, so the reader is already waiting. The reader
 * loop waits on the read event, parses one typed frame, raises events, then resets the read event
 * and sets the write event. A completion frame raises ScanCompleted and calls Dispose, which
 * cancels the loop and releases the mapping and handles.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 磁盘管道传输客户端
    /// </summary>
    public class NamedPipeDiskRepair : NamedPipeBase
    {
        /// <summary>
        /// OnReadScanData waits on the read event before each frame and sets the write event after
        /// it. Dispose closes both handles and resets them to IntPtr.Zero. They are volatile
        /// because the reader task reads them while Dispose writes them from other threads.
        /// </summary>
        private volatile IntPtr _scanReadEvent = IntPtr.Zero;
        private volatile IntPtr _scanWriteEvent = IntPtr.Zero;
        /// <summary>
        /// Opened by Start and read only by the reader task. Dispose releases them and sets them to
        /// null.
        /// </summary>
        private MemoryMappedFile _scanMappedFile;
        private MemoryMappedViewStream _scanMappedStream;
        /// <summary>
        /// Created in Start for each scan and cancelled by Dispose. The reader disposes it and sets
        /// it to null on exit, and both steps take _tokenLock.
        /// </summary>
        private CancellationTokenSource _cancelToken;
        private readonly object _tokenLock = new object();

        /// <summary>
        /// 扫描进度变化事件
        /// </summary>
        public event Action<ProgressInfo> ScanProgressChanged;

        /// <summary>
        /// 扫描完成事件
        /// </summary>
        public Action<int> ScanCompleted;

        /// <summary>
        /// 扫描中已发现分区列表事件
        /// </summary>
        public event Action<Volume> ScanVolumeChanged;

        /// <summary>
        /// 扫描中的分区列表
        /// </summary>
        private readonly List<Volume> _scanPartitions = new List<Volume>();

        /// <summary>
        /// 扫描中的分区列表
        /// </summary>
        public List<Volume> ScanPartitions => _scanPartitions;

        /// <summary>
        /// Name of the scan service process that CheckProcess looks for before any pipe command.
        /// </summary>
        public override string ProcessName => "PartitionScanSevice";

        /// <summary>
        /// 命名管道名称
        /// </summary>
        public override string WritePipeName => $"part_recovery_service_receive_{Win32Helper.CurrentProcessPid}";
        /// <summary>
        /// 命名管道名称
        /// </summary>
        public override string ReadPipeName => $"part_recovery_service_return_{Win32Helper.CurrentProcessPid}";
        /// <summary>
        /// 命名管道参数是
        /// </summary>
        public override string Arguments => $"telriRel_Partition_Manager_Win {Win32Helper.CurrentProcessPid}";

        /// <summary>
        /// SendScanMsg takes each reply from a single Read of up to 1,048,576 bytes.
        /// </summary>
        public override uint ReveiveBufferSize => 1 * 1024 * 1024;

        /// <summary>
        /// Instance shares one object, but the public constructor also allows separate instances.
        /// Those have their own fields while still sharing the static _startLock.
        /// </summary>
        private static NamedPipeDiskRepair _instance;
        private static readonly object _objLock = new object();

        /// <summary>
        /// 构造函数
        /// </summary>
        public NamedPipeDiskRepair()
        {
        }

        /// <summary>
        /// 恢复工具
        /// </summary>
        public static NamedPipeDiskRepair Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists.
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        // Rechecking under the lock ensures that threads racing on first use get
                        // the same object.
                        if (_instance == null)
                        {
                            _instance = new NamedPipeDiskRepair();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 全局清空
        /// </summary>
        public void RemoveAllEvent()
        {
            // Only ScanProgressChanged handlers are removed. ScanVolumeChanged and ScanCompleted
            // keep theirs. GetInvocationList returns an array copy, so unsubscribing while looping
            // over it is allowed.
            try
            {
                if (this.ScanProgressChanged != null)
                {
                    foreach (var f in this.ScanProgressChanged.GetInvocationList())
                    {
                        if (f is Action<ProgressInfo>)
                        {
                            this.ScanProgressChanged -= (Action<ProgressInfo>)f;
                        }
                    }
                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// Static and shared by every instance, so Start and Repair never set up pipes or send
        /// their requests at the same time.
        /// </summary>
        private static readonly object _startLock = new object();
        /// <summary>
        /// 开始扫描
        /// </summary>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        [SecuritySafeCritical]
        public void Start(RepairStareMethod repairStareMethod)
        {
            lock (_startLock)
            {
                try
                {
                    // Clearing first means results from an earlier scan never mix with the new
                    // one. The list is empty even if the service check below fails.
                    Clear();

                    if (!CheckProcess())
                    {
                        return;
                    }

                    InitPipe();

                    // The section and its two events share a name built from the current process
                    // id. OpenExisting throws if the service has not created the section; that is
                    // logged below and no scan is started.
                    _scanMappedFile = MemoryMappedFile.OpenExisting($"part_recovery_service_shared_mem_{Win32Helper.CurrentProcessPid}", MemoryMappedFileRights.ReadWrite);
                    // The view covers the first 2,097,152 bytes of the section, and every frame is
                    // read starting at offset 0.
                    _scanMappedStream = _scanMappedFile.CreateViewStream(0, 2097152, MemoryMappedFileAccess.ReadWrite);
                    _scanReadEvent = Win32Helper.OpenEvent(PipeConstants.EVENT_ALL_ACCESS, 0, $"part_recovery_service_shared_mem_{Win32Helper.CurrentProcessPid}_event_r");
                    _scanWriteEvent = Win32Helper.OpenEvent(PipeConstants.EVENT_ALL_ACCESS, 0, $"part_recovery_service_shared_mem_{Win32Helper.CurrentProcessPid}_event_w");

                    // OpenEvent returns zero on failure. Returning here leaves the pipes and
                    // mapping open but starts no reader, so no scan data is consumed.
                    if (_scanReadEvent == IntPtr.Zero || _scanWriteEvent == IntPtr.Zero)
                    {
                        return;
                    }

                    // The reader task is started before the request is sent, so it is already
                    // blocked on the read event when the service begins writing.
                    _cancelToken = new CancellationTokenSource();
                    Task.Factory.StartNew(() =>
                    {
                        OnReadScanData();
                    }, _cancelToken.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);

                    // The pipe reply is discarded, because scan results arrive only through the
                    // shared memory reader.
                    this.SendScanMsg(SerializableHelper.SerializeJsonCaseName(repairStareMethod), out DiskReturnResult<string> result);

                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex, "Scan Partition");
                }
            }
        }


        /// <summary>
        /// 开始恢复
        /// </summary>
        /// <param name="diskId">磁盘id</param>
        /// <param name="createPart">要创建的分区</param>
        /// <param name="deletePart">要删除的分区</param>
        /// <returns>服务返回码，-99:连接管道异常或进程已退出</returns>
        [HandleProcessCorruptedStateExceptions]
        [SecuritySafeCritical]
        public int Repair(string diskId, List<Volume> createPart, List<Volume> deletePart)
        {
            // Sharing Start's lock keeps a repair request from interleaving with a scan start on
            // the same pipes.
            lock (_startLock)
            {
                try
                {
                    // -99 doubles as the code for a missing process, a missing reply and any
                    // exception, so callers cannot tell these apart.
                    if (!CheckProcess())
                    {
                        return -99;
                    }

                    InitPipe();

                    // Each volume to create maps Disk_offset to Start_offset, Total_size to
                    // Offset_length, IsMainPartition to Is_mainpartition and IsHealthy to Health.
                    // Volumes to delete carry only their offset. A null list makes Select throw,
                    // which ends in the catch and returns -99.
                    var json = SerializableHelper.SerializeJsonCaseName(new RepairLostMethod()
                    {
                        Cmd = 1,
                        Disk_id = diskId,
                        Create_partitions = new List<CreatePartition>(createPart.Select(s => new CreatePartition { Start_offset = s.Disk_offset, Offset_length = s.Total_size, Is_mainpartition = s.IsMainPartition, Health = s.IsHealthy })),
                        Delete_partitions = new List<DeletePartition>(deletePart.Select(s => new DeletePartition { Start_offset = s.Disk_offset }))
                    });

                    this.SendScanMsg(json, out DiskReturnResult<string> result);

                    // Any reply yields the service's own Code, and no reply yields -99.
                    return result == null ? -99 : result.Code;
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex, "Repair Partition");
                }
                return -99;
            }
        }

        /// <summary>
        /// 读取扫描数据
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [SecuritySafeCritical]
        private void OnReadScanData()
        {
            try
            {
                // The loop ends on cancellation from Dispose or on any exit condition inside.
                // Dispose also sets the read event to wake a wait in progress.
                while (!_cancelToken.IsCancellationRequested)
                {
                    try
                    {
                        // uint.MaxValue is 0xFFFFFFFF, an infinite wait. WaitForSingleObject
                        // returns 0 when the event is signaled; any other result ends the reader.
                        // So does waking to find the mapping or handle already cleared. Returning
                        // still runs the inner finally below.
                        if (Win32Helper.WaitForSingleObject(_scanReadEvent, uint.MaxValue) != 0
                            || _scanMappedFile == null || _scanReadEvent == IntPtr.Zero)
                        {
                            return;
                        }


                        // Frame layout at offset 0: a 4-byte int32 type code, a 4-byte int32
                        // payload length, then the payload, read with BitConverter in
                        // little-endian order. A progress frame of 40 bytes has 3 in bytes 0–3, 40
                        // in bytes 4–7, and the payload in bytes 8–47.
                        _scanMappedStream.Seek(0, SeekOrigin.Begin);
                        var bytes = new byte[4];
                        _scanMappedStream.Read(bytes, 0, bytes.Length);
                        var typeCode = BitConverter.ToInt32(bytes, 0);
                        _scanMappedStream.Read(bytes, 0, bytes.Length);
                        var length = BitConverter.ToInt32(bytes, 0);
                        bytes = new byte[length];
                        // byteLeft counts payload bytes read so far. Read is repeated until it
                        // reaches length, because one Read may return fewer bytes than requested.
                        int byteLeft = 0;

                        //粘包
                        while (byteLeft < length)
                        {
                            var leftCount = _scanMappedStream.Read(bytes, byteLeft, length - byteLeft);
                            byteLeft += leftCount;
                        }

                        // Type 1 carries a found volume, 3 carries progress and 2 marks
                        // completion. Any other code is ignored, but the buffer is still handed
                        // back in the finally.
                        switch (typeCode)
                        {
                            case 1://分区
                                try
                                {
                                    // The payload is deserialized into RecoveryVolume, whose
                                    // ProtoMember numbers define where vol_info and the health
                                    // flag sit.
                                    var res = SerializableHelper.Derialize<RecoveryVolume>(bytes);
                                    if (res?.vol_info != null)
                                    {
                                        // The health flag is copied from the wrapper onto the
                                        // volume, and Used_size is derived from the sizes. A
                                        // volume of 100 GiB with 30 GiB free gets 70 GiB used.
                                        res.vol_info.IsHealthy = res.Is_Helath;
                                        res.vol_info.Used_size = res.vol_info.Total_size - res.vol_info.Free_size;
                                        // The volume is added to the list before the event fires.
                                        // Handlers run on the reader task's thread, not the
                                        // caller's.
                                        _scanPartitions.Add(res.vol_info);
                                        this.ScanVolumeChanged?.Invoke(res.vol_info);
                                    }

                                }
                                catch (Exception e)
                                {
                                    LoggerHelper.Log.Error(e, "ParseVolume");
                                }
                                break;
                            case 3://进度
                                try
                                {
                                    var res = SerializableHelper.Derialize<ProgressInfo>(bytes);
                                    this.ScanProgressChanged?.Invoke(res);
                                }
                                catch (Exception e)
                                {
                                    LoggerHelper.Log.Error(e, "ParseProgress");
                                }
                                break;
                            case 2://完成
                                // This case has no try of its own. A payload that fails to parse
                                // goes to the outer catch, is logged, and the loop waits for
                                // another frame.
                                var result1 = SerializableHelper.Derialize<ScanResult>(bytes);
                                this.ScanCompleted?.Invoke(result1.Code);
                                // Dispose cancels the token and clears both handles. The finally
                                // below then has no handles to signal, and the outer finally
                                // disposes the token source.
                                Dispose();
                                return;
                        }
                    }
                    catch (Exception e)
                    {
                        LoggerHelper.Log.Error(e, "error");
                    }
                    finally
                    {
                        try
                        {
                            // Resetting the read event and setting the write event hands the
                            // buffer back to the service. This also happens after a parse error,
                            // so one bad frame does not stall the writer.
                            if (_scanReadEvent != IntPtr.Zero)
                            {
                                Win32Helper.ResetEvent(_scanReadEvent);
                            }

                            if (_scanWriteEvent != IntPtr.Zero)
                            {
                                Win32Helper.SetEvent(_scanWriteEvent);
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }
            finally
            {
                try
                {
                    // Taking _tokenLock here and in Dispose means the source is never cancelled
                    // after being disposed. Once it is null, Dispose skips the cancel.
                    lock (_tokenLock)
                    {
                        if (_cancelToken != null)
                        {
                            _cancelToken.Dispose();
                            _cancelToken = null;
                        }
                    }
                }
                catch
                {

                }
            }
        }


        /// <summary>
        /// 停止扫描磁盘
        /// </summary>
        public void StopScanDisk()
        {
            try
            {
                // Like ContinueScanDisk and ExitScanDisk, this sends one command over the pipe
                // without taking _startLock, and it ignores the reply.
                if (!CheckProcess())
                {
                    return;
                }

                InitPipe();

                // Command value 2 is sent here; ContinueScanDisk sends 3 and ExitScanDisk sends 4.
                var json = SerializableHelper.SerializeJsonCaseName(new RepairMsg()
                {
                    Cmd = 2
                });
         
                this.SendScanMsg(json, out DiskReturnResult<string> result);
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
        }

        /// <summary>
        /// 继续扫描磁盘
        /// </summary>
        public void ContinueScanDisk()
        {
            try
            {
                if (!CheckProcess())
                {
                    return;
                }

                InitPipe();

                var json = SerializableHelper.SerializeJsonCaseName(new RepairMsg()
                {
                    Cmd = 3
                });
                this.SendScanMsg(json, out DiskReturnResult<string> result);
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
        }

        /// <summary>
        /// 退出扫描磁盘
        /// </summary>
        public void ExitScanDisk()
        {
            try
            {
                if (!CheckProcess())
                {
                    return;
                }

                InitPipe();

                var json = SerializableHelper.SerializeJsonCaseName(new RepairMsg()
                {
                    Cmd = 4
                });
                this.SendScanMsg(json, out DiskReturnResult<string> result);
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
        }


        /// <summary>
        /// 发送扫描消息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <param name="result"></param>
        private void SendScanMsg<T>(string json, out DiskReturnResult<T> result)
        {
            // The result stays null if there is no write pipe, if any step throws, or if the reply
            // does not parse.
            result = null;
            try
            {
                // _writePipe belongs to the base class and is expected to be set up by InitPipe.
                if (_writePipe == null)
                {
                    return;
                }

                // The request is UTF-8 JSON encoded as Base64, then sent as UTF-8 bytes, with no
                // length prefix or terminator. "{}" goes out as the 4 bytes "e30=".
                var dataArray = Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(json)));

                LoggerHelper.Log.Info("WritePipe start write");
                _writePipe.Write(dataArray, 0, dataArray.Length);
                _writePipe.Flush();
                // WaitForPipeDrain blocks until the service has read everything written. Only then
                // is the reply read.
                _writePipe.WaitForPipeDrain();
                LoggerHelper.Log.Info("WritePipe end write");

                dataArray = new byte[ReveiveBufferSize];
                LoggerHelper.Log.Info("ReadPipe start read");
                // The reply is decoded as plain UTF-8 JSON, not Base64 like the request, and
                // parsed into DiskReturnResult<T>.
                var readCount = _readPipe.Read(dataArray, 0, dataArray.Length);
                LoggerHelper.Log.Info("ReadPipe end read");
                var data = Encoding.UTF8.GetString(dataArray, 0, readCount);
                result = data != null ? SerializableHelper.DerializeJson<DiskReturnResult<T>>(data) : null;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex, $"{ProcessName} pipe error");
            }
        }

        /// <summary>
        /// 资源释放
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [SecuritySafeCritical]
        public override void Dispose()
        {
            try
            {
                lock (_tokenLock)
                {
                    // Cancelling under _tokenLock keeps this from racing with the reader disposing
                    // the same source.
                    if (_cancelToken != null && !_cancelToken.IsCancellationRequested)
                    {
                        _cancelToken.Cancel();
                    }
                }
            }
            catch
            {

            }

            try
            {
                // Base resources are released before the mapping, view and event handles owned by
                // this class.
                base.Dispose();
                _scanMappedStream?.Dispose();
                _scanMappedFile?.Dispose();

                if (_scanWriteEvent != IntPtr.Zero)
                {
                    Win32Helper.CloseHandle(_scanWriteEvent);
                }

                if (_scanReadEvent != IntPtr.Zero)
                {
                    // Setting the read event before closing it releases a reader blocked in its
                    // infinite wait. The loop can then see the cancellation or the cleared fields
                    // and end.
                    Win32Helper.SetEvent(_scanReadEvent);
                    Win32Helper.CloseHandle(_scanReadEvent);
                }
            }
            catch
            {

            }

            // The fields are cleared even if a close above threw. Later checks then see no mapping
            // or handles, and a new Start can open fresh ones.
            _scanWriteEvent = IntPtr.Zero;
            _scanReadEvent = IntPtr.Zero;
            _scanMappedFile = null;
            _scanMappedStream = null;
        }

        /// <summary>
        /// Empties the list of volumes found by the reader task. Start calls it before each scan.
        /// </summary>
        public void Clear()
        {
            try
            {
                this._scanPartitions?.Clear();
            }
            catch
            {

            }
        }
    }


    /// <summary>
    /// 扫描大小状态
    /// </summary>
    public class ScanSize
    {
        /// <summary>
        /// 已扫描大小
        /// </summary>
        public double Total_read_size { get; set; }
    }

    /// <summary>
    /// Payload of a type 1 frame. ProtoContract and ProtoMember describe its binary form, and the
    /// DataMember names give its field names for contract-based serialization.
    /// </summary>
    [ProtoContract]
    public class RecoveryVolume
    {
        /// <summary>
        /// Protocol field 1 is the found volume.
        /// </summary>
        [DataMember(Name = "vol_info")]
        [ProtoMember(1)]
        public Volume vol_info { get; set; }

        /// <summary>
        /// Protocol field 2 is the health flag, copied onto the volume by the reader.
        /// </summary>
        [DataMember(Name = "is_healthy")]
        [ProtoMember(2)]
        public bool Is_Helath { get; set; }
    }

    //磁盘扫描方法
    public class RepairStareMethod
    {
        /// <summary>
        /// Start sends whatever Cmd the caller sets. Repair and the stop, continue and exit
        /// commands use 1, 2, 3 and 4.
        /// </summary>
        public sbyte Cmd { get; set; }
        /// <summary>
        /// 是否是未分配扫描
        /// </summary>
        public bool Is_unllocated { get; set; }
        /// <summary>
        /// 磁盘id
        /// </summary>
        public string Disk_id { get; set; }
        /// <summary>
        /// 扫描分区
        /// </summary>
        public List<ScanPartition> Scan_partition { get; set; }

        public int Scan { get; set; }
    }

    public class ScanPartition
    {
        /// <summary>
        /// 分区偏移
        /// </summary>
        public ulong Start_offset { get; set; }

        /// <summary>
        /// 分区大小
        /// </summary>
        public ulong Offset_length { get; set; }
    }

    //恢复丢失分区方法
    public class RepairLostMethod
    {
        /// <summary>
        /// Defaults to 1, the same value Repair sets explicitly.
        /// </summary>
        public sbyte Cmd { get; set; } = 1;

        /// <summary>
        /// 磁盘id
        /// </summary>
        public string Disk_id { get; set; }

        /// <summary>
        /// 需创建的分区
        /// </summary>
        public List<CreatePartition> Create_partitions { get; set; } = new List<CreatePartition>();

        /// <summary>
        /// 需删除的分区
        /// </summary>
        public List<DeletePartition> Delete_partitions { get; set; } = new List<DeletePartition>();
    }

    /// <summary>
    /// 创建分区
    /// </summary>
    public class CreatePartition
    {
        /// <summary>
        /// 分区偏移
        /// </summary>
        public ulong Start_offset { get; set; }

        /// <summary>
        /// 分区大小
        /// </summary>
        public ulong Offset_length { get; set; }

        /// <summary>
        /// 是否是主分区
        /// </summary>
        public bool Is_mainpartition { get; set; }

        /// <summary>
        /// 是否健康
        /// </summary>
        public bool Health { get; set; }
    }

    /// <summary>
    /// 删除分区
    /// </summary>
    public class DeletePartition
    {
        /// <summary>
        /// 分区偏移
        /// </summary>
        public ulong Start_offset { get; set; }
    }

    /// <summary>
    /// 消息
    /// </summary>
    public class RepairMsg
    {
        /// <summary>
        /// 消息内容
        /// </summary>
        public int Cmd { get; set; }
    }

}
