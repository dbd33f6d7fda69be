/*
 * Client half of a request/response channel over a pair of named pipes. Every command method
 * follows the same path: it wraps a payload in a PipeMsg tagged with a PipeMsgCmd code, serializes
 * it to JSON, and hands the JSON to the base class's string SendMsg, which fills a typed
 * PipeReturnResult. One shared instance is created lazily through Instance. Slow operations run on
 * LongRunning tasks, and quick queries block the caller. RefreshDiskInfo fills a cached disk list
 * that DiskInfos hands out as deep copies. The classes after the client are payload shapes that
 * travel in the Data field of those messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TS.Json;
using WindowsPartitionManager.Models;
using DiskInfo = WindowsPartitionManager.Models.DiskInfo;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Supplies pipe names and launch details to NamedPipeBase through overrides. It also adds one
    /// wrapper method per server command. Each wrapper logs any exception and turns it into a
    /// failure value instead of letting it reach the caller.
    /// </summary>
    public class NamedPipeClient : NamedPipeBase
    {
        private static readonly object _objLock = new object();
        private static NamedPipeClient _instance;

        /// <summary>
        /// Fixed name of the process on the other end of the pipes. It is consumed by the base
        /// class, not by code in this file.
        /// </summary>
        public override string ProcessName => "PartitionManagerService";

        /// <summary>
        /// The suffix is this process's PID, so each client process gets its own pipe pair and two
        /// clients running at once cannot collide. For example, PID 4120 gives ClientToServer_4120.
        /// </summary>
        public override string WritePipeName => $"ClientToServer_{Win32Helper.CurrentProcessPid}";

        /// <summary>
        /// Pairs with WritePipeName and carries the same PID suffix, so the reply pipe always
        /// matches the request pipe of the same process.
        /// </summary>
        public override string ReadPipeName => $"ServerToClient_{Win32Helper.CurrentProcessPid}";

        /// <summary>
        /// 写数据的管道名称（静态），用于在 \\.\pipe\ 下查看这个管道
        /// </summary>
        public static string PipeName => Instance.WritePipeName;

        /// <summary>
        /// The PID follows the fixed token, which ties these arguments to the PID in the pipe names
        /// above. The interpolation around a literal produces that literal unchanged.
        /// </summary>
        public override string Arguments => $"{"telriRel_Partition_Manager_Win"} {Win32Helper.CurrentProcessPid}";

        /// <summary>
        /// Stored as a long of 0 or 1 rather than a bool, so the Interlocked calls in IsExcuting
        /// can read and swap it atomically.
        /// </summary>
        private long _isExcuting = 0;

        /// <summary>
        /// Lazy, thread-safe singleton. The private constructor forces every caller through this
        /// getter.
        /// </summary>
        public static NamedPipeClient Instance
        {
            get
            {
                // The unlocked first check keeps the common path lock-free once the instance
                // exists.
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        // Repeated inside the lock because another thread may have created the
                        // instance between the first check and taking the lock. Without it, two
                        // instances could be built and one of them lost.
                        if (_instance == null)
                        {
                            _instance = new NamedPipeClient();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Private, so the only instance is the one Instance creates.
        /// </summary>
        private NamedPipeClient()
        {
            // JsConfig settings are static. They apply process-wide from the first Instance access
            // onward, not just to this client.
            JsConfig.IncludeNullValues = true;
            JsConfig.TreatEnumAsInteger = true;
        }


        /// <summary>
        /// Flag shared across threads. Interlocked.Read gives an untorn 64-bit read even in a
        /// 32-bit process, and Exchange stores 1 for true and 0 for false.
        /// </summary>
        public bool IsExcuting
        {
            get => Interlocked.Read(ref _isExcuting) == 1;
            set => Interlocked.Exchange(ref _isExcuting, value ? 1 : 0);
        }

        /// <summary>
        /// False both before any successful RefreshDiskInfo, when the field is still null, and when
        /// the last refresh returned an empty list.
        /// </summary>
        public bool HasDisk => _diskInfos != null && _diskInfos.Count > 0;

        /// <summary>
        /// Cache of the last successful RefreshDiskInfo result, with partitions already enriched.
        /// It is replaced as a whole list reference, never edited in place by this class.
        /// </summary>
        public List<DiskInfo> _diskInfos;

        /// <summary>
        /// Returns a fresh list of deep copies, so callers can modify disks and partitions without
        /// disturbing the cache. It returns null before the first successful refresh.
        /// </summary>
        public List<DiskInfo> DiskInfos => _diskInfos?.Select(p => p.DeepCopy())?.ToList();

        /// <summary>
        /// Generic entry point that every command wrapper uses. Only serialization happens here;
        /// sending and decoding the typed reply happen in the base string overload.
        /// </summary>
        public void SendMsg<P, T>(PipeMsg<P> msg, out PipeReturnResult<T> result)
        {
            string json = SerializableHelper.SerializeJsonCaseName(msg);
            SendMsg(json, out result);
        }

        /// <summary>
        /// Fetches the disk list with the Enum command and post-processes it before caching. The
        /// task result is true only when a reply with non-null Data arrived and processing
        /// finished. On false, the previous cache stays in place.
        /// </summary>
        public Task<bool> RefreshDiskInfo()
        {
            // LongRunning asks the scheduler for a dedicated thread, because SendMsg blocks until
            // the server replies. This keeps thread-pool threads free during the wait.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    PipeReturnResult<List<DiskInfo>> res;
                    // The Enum command carries no payload. The string Data field stays null.
                    PipeMsg<string> msg = new PipeMsg<string>() { Cmd = PipeMsgCmd.Enum };
                    SendMsg(msg, out res);
                    // A missing reply or missing disk list counts as failure, and _diskInfos is
                    // left untouched.
                    if (res == null || res.Data == null)
                        return false;
                    // Disks whose Partitions list is null are kept in the cache as they are. Their
                    // IsAllBitLocker flag is not set here.
                    foreach (var diskinfo in res.Data)
                    {
                        if (diskinfo.Partitions != null)
                        {
                            // True only when the disk has at least one partition and every
                            // partition's BitLocker status is something other than None. A disk
                            // with an empty partition list gets false rather than the vacuous true
                            // that All would give.
                            diskinfo.IsAllBitLocker = diskinfo.Partitions.Count > 0 && diskinfo.Partitions.All(p => p.Bitlocker_status != BitLockerStatus.None);
                            foreach (var part in diskinfo.Partitions)
                            {
                                // A blank or whitespace mount point is replaced with a
                                // placeholder, so every partition shown has a non-empty mount
                                // point string.
                                if (string.IsNullOrWhiteSpace(part.Mount_point))
                                {
                                    part.Mount_point = "*:";
                                }
                                // Back-reference from each partition to the disk that contains it.
                                // It is set on the reply objects before they are cached.
                                part.OwerDisk = diskinfo;
                                // Unallocated space is reported as entirely free. For example, a
                                // 50 GB unallocated area gets Free_size 50 and Used_size 0,
                                // whatever the server sent for free size.
                                if (part.Partition_type == PartitionType.Unallocated)
                                {
                                    part.Free_size = part.Total_size;
                                    part.Used_size = 0.0;
                                }
                                else
                                {
                                    // Used space is derived rather than trusted from the reply.
                                    // For example, Total_size 200 with Free_size 30 gives
                                    // Used_size 170.
                                    part.Used_size = part.Total_size - part.Free_size;
                                }
                                // Marks Normal partitions whose free space is strictly under 10%
                                // of the total. Total 100 with Free 8 is flagged. Free 10 is not,
                                // because the comparison is strict. Other partition types are
                                // never flagged.
                                part.IsOverLimit = part.Partition_type == PartitionType.Normal && part.Free_size < part.Total_size * 0.1;
                            }
                        }
                    }
                    // Assigned only after all enrichment is done. Readers of the field therefore
                    // see either the old list or the fully processed new one, never a
                    // half-processed list.
                    _diskInfos = res.Data;
                    return true;
                }
                catch (Exception ex)
                {
                    // Any failure during the call or the processing is logged and ends in false.
                    // The cache keeps its previous value because the assignment above was not
                    // reached.
                    LoggerHelper.Log.Error(ex);
                }
                return false;
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Sends StartMigrate on a dedicated thread. The reply, including a null one, is returned
        /// unchanged. Only an exception produces the Failed_Unkonow result.
        /// </summary>
        public Task<PipeReturnResult<string>> StartMigrated(StartMigrateMsg migrateStartInfo)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    PipeReturnResult<string> res;
                    PipeMsg<StartMigrateMsg> msg = new PipeMsg<StartMigrateMsg>() { Cmd = PipeMsgCmd.StartMigrate, Data = migrateStartInfo };
                    SendMsg(msg, out res);
                    return res;
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex);
                }
                return new PipeReturnResult<string>() { Error_code = ErrorCode.Failed_Unkonow };
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Starts a disk clone with the DiskClone command on a dedicated thread. The server's reply
        /// is passed through, and an exception becomes Failed_Unkonow with null Data.
        /// </summary>
        public Task<PipeReturnResult<string>> StartCloneDisk(DiskCloneMsg diskCloneInfo)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    PipeReturnResult<string> res;
                    PipeMsg<DiskCloneMsg> msg = new PipeMsg<DiskCloneMsg>() { Cmd = PipeMsgCmd.DiskClone, Data = diskCloneInfo };
                    SendMsg(msg, out res);
                    return res;
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex);
                }
                return new PipeReturnResult<string>() { Error_code = ErrorCode.Failed_Unkonow, Data = null };
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Synchronous command. The server's Data is replaced with a success flag derived from the
        /// error code, so Data is true exactly when Error_code is None.
        /// </summary>
        public PipeReturnResult<bool> SetStartDisk(SetStartDiskMsg setStartInfo)
        {
            try
            {
                PipeReturnResult<bool> res;
                PipeMsg<SetStartDiskMsg> msg = new PipeMsg<SetStartDiskMsg>() { Cmd = PipeMsgCmd.SetStartDisk, Data = setStartInfo };
                SendMsg(msg, out res);
                res.Data = res.Error_code == ErrorCode.None;
                return res;
            }
            catch (Exception ex)
            {
                // Any exception, including one raised while reading the reply, ends in the
                // Failed_Unkonow result with Data false below.
                LoggerHelper.Log.Error(ex);
            }
            return new PipeReturnResult<bool>() { Error_code = ErrorCode.Failed_Unkonow, Data = false };
        }

        /// <summary>
        /// Sends PartitionClone on a dedicated thread. A non-null reply gets its Data recomputed
        /// from Error_code, and a null reply is returned as null.
        /// </summary>
        public Task<PipeReturnResult<bool>> StartClonePartition(PartitionCloneMsg partitionCloneInfo, bool isSmallToLarge = true)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    PipeReturnResult<bool> res;
                    PipeMsg<PartitionCloneMsg> msg = new PipeMsg<PartitionCloneMsg>() { Cmd = PipeMsgCmd.PartitionClone, Data = partitionCloneInfo };
                    SendMsg(msg, out res);
                    if (res != null)
                    {
                        // Data reflects only whether Error_code is None. Whatever boolean the
                        // server sent is discarded.
                        res.Data = res.Error_code == ErrorCode.None;
                    }
                    return res;
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex);
                }
                return new PipeReturnResult<bool>() { Error_code = ErrorCode.Failed_Unkonow, Data = false };
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 分区体检
        /// </summary>
        /// <param name="partitionAnalysMsg"></param>
        /// <returns></returns>
        public PipeReturnResult<ClusterAreaInfoCollection> PartitionAnalys(PartitionAnalysMsg partitionAnalysMsg)
        {
            try
            {
                // Unlike most wrappers here, an exception in this method yields null rather than a
                // failure result, so callers must check for null.
                PipeReturnResult<ClusterAreaInfoCollection> res;
                PipeMsg<PartitionAnalysMsg> msg = new PipeMsg<PartitionAnalysMsg>() { Cmd = PipeMsgCmd.PartitionAnalys, Data = partitionAnalysMsg };
                SendMsg(msg, out res);
                return res;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// Asks the server to compute an automatic layout preview for a disk clone and returns the
        /// reply unchanged. An exception yields null rather than a failure object.
        /// </summary>
        public PipeReturnResult<DiskInfo> CalcDiskPreview(DiskCloneMsg diskCloneMsg)
        {
            try
            {
                PipeReturnResult<DiskInfo> res;
                PipeMsg<DiskCloneMsg> msg = new PipeMsg<DiskCloneMsg>() { Cmd = PipeMsgCmd.CalcDiskAutoPreview, Data = diskCloneMsg };
                SendMsg(msg, out res);
                return res;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// Sends the list of disk indexes for AutoMountPoint. Data is taken from the server as is,
        /// not derived from the error code.
        /// </summary>
        public PipeReturnResult<bool> SetAutoMountDisk(List<int> diskIndexs)
        {
            try
            {
                PipeReturnResult<bool> res;
                PipeMsg<List<int>> msg = new PipeMsg<List<int>>() { Cmd = PipeMsgCmd.AutoMountPoint, Data = diskIndexs };
                SendMsg(msg, out res);
                return res;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return new PipeReturnResult<bool>() { Error_code = ErrorCode.Failed_Unkonow, Data = false };
        }

        /// <summary>
        /// Synchronous disk clean. As in SetStartDisk, Data is overwritten to mean Error_code ==
        /// None.
        /// </summary>
        public PipeReturnResult<bool> DiskClean(DiskCleanMsg diskCleanMsg)
        {
            try
            {
                PipeReturnResult<bool> res;
                PipeMsg<DiskCleanMsg> msg = new PipeMsg<DiskCleanMsg>() { Cmd = PipeMsgCmd.DiskClean, Data = diskCleanMsg };
                SendMsg(msg, out res);
                res.Data = res.Error_code == ErrorCode.None;
                return res;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return new PipeReturnResult<bool>() { Error_code = ErrorCode.Failed_Unkonow, Data = false };
        }

        /// <summary>
        /// Brings a disk online by id. Data is rewritten from the error code, and an exception
        /// gives Failed_Unkonow with Data false.
        /// </summary>
        public PipeReturnResult<bool> DiskOnline(DiskOnlineMsg diskOnlineMsg)
        {
            try
            {
                PipeReturnResult<bool> res;
                PipeMsg<DiskOnlineMsg> msg = new PipeMsg<DiskOnlineMsg>() { Cmd = PipeMsgCmd.DiskOnline, Data = diskOnlineMsg };
                SendMsg(msg, out res);
                res.Data = res.Error_code == ErrorCode.None;
                return res;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return new PipeReturnResult<bool>() { Error_code = ErrorCode.Failed_Unkonow, Data = false };
        }

        /// <summary>
        /// Query with no payload. Only the MultiSystem command code is sent, and the boolean answer
        /// comes from the server's Data.
        /// </summary>
        public PipeReturnResult<bool> IsMultiSystem()
        {
            try
            {
                PipeReturnResult<bool> res;
                PipeMsg<DiskOnlineMsg> msg = new PipeMsg<DiskOnlineMsg>() { Cmd = PipeMsgCmd.MultiSystem };
                SendMsg(msg, out res);
                return res;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return new PipeReturnResult<bool>() { Error_code = ErrorCode.Failed_Unkonow, Data = false };
        }

        /// <summary>
        /// Collapses the reply to a single bool. It returns true only when Error_code is None. The
        /// integer Data is ignored, and an exception gives false.
        /// </summary>
        public bool CheckFileSystemSize(ChekcFileSystemMsg chekcFileSystemMsg)
        {
            try
            {
                PipeReturnResult<int> res;
                PipeMsg<ChekcFileSystemMsg> msg = new PipeMsg<ChekcFileSystemMsg>() { Cmd = PipeMsgCmd.CheckFileSystemSize, Data = chekcFileSystemMsg };
                SendMsg(msg, out res);
                return res.Error_code == ErrorCode.None;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return false;
        }

        /// <summary>
        /// Returns the server's integer reply for a volume id. An exception yields null, so callers
        /// must null-check before reading Data.
        /// </summary>
        public PipeReturnResult<int> GetVolumeNumber(VolumeNumberGetMsg volumeNumberGetMsg)
        {
            try
            {
                PipeReturnResult<int> res;
                PipeMsg<VolumeNumberGetMsg> msg = new PipeMsg<VolumeNumberGetMsg>() { Cmd = PipeMsgCmd.GetVolumeNumber, Data = volumeNumberGetMsg };
                SendMsg(msg, out res);
                return res;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return null;
        }


        /// <summary>
        /// Returns true only for a non-null reply whose Error_code is None. A null reply is logged
        /// at Info level before false is returned.
        /// </summary>
        public bool DeleteShadowCopy(List<string> partIds)
        {
            try
            {
                PipeReturnResult<int> res;
                PipeMsg<List<string>> msg = new PipeMsg<List<string>>() { Cmd = PipeMsgCmd.DeleteShadowCopy, Data = partIds };
                SendMsg(msg, out res);
                if (res == null)
                {
                    LoggerHelper.Log.Info("DeleteShadowCopy Result Data is Null");
                    return false;
                }
                return res.Error_code == ErrorCode.None;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return false;
        }

        /// <summary>
        /// Sends the whole DiskInfo for a partition-table format conversion on a dedicated thread.
        /// Data is recomputed from Error_code when a reply exists.
        /// </summary>
        public Task<PipeReturnResult<bool>> StartConvertFormat(DiskInfo diskInfo)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    PipeReturnResult<bool> res;
                    PipeMsg<DiskInfo> msg = new PipeMsg<DiskInfo>() { Cmd = PipeMsgCmd.DiskConvertFormat, Data = diskInfo };
                    SendMsg(msg, out res);
                    if (res != null)
                    {
                        res.Data = res.Error_code == ErrorCode.None;
                    }
                    return res;
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex);
                }
                return new PipeReturnResult<bool>() { Error_code = ErrorCode.Failed_Unkonow, Data = false };
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Starts a burn job on a dedicated thread. The result has the same shape as
        /// StartConvertFormat: Data means success, and a null reply stays null.
        /// </summary>
        public Task<PipeReturnResult<bool>> StartPEBurn(StartBurnMsg startBurnMsg)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    PipeReturnResult<bool> res;
                    PipeMsg<StartBurnMsg> msg = new PipeMsg<StartBurnMsg>() { Cmd = PipeMsgCmd.PEStartBurn, Data = startBurnMsg };
                    SendMsg(msg, out res);
                    if (res != null)
                    {
                        res.Data = res.Error_code == ErrorCode.None;
                    }
                    return res;
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex);
                }
                return new PipeReturnResult<bool>() { Error_code = ErrorCode.Failed_Unkonow, Data = false };
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// The boolean message type only carries the command code. Its Data stays at the default
        /// false and is not meaningful.
        /// </summary>
        public PipeReturnResult<ISODeviceInfo> GetBurnDeviceInfo()
        {
            try
            {
                PipeReturnResult<ISODeviceInfo> res;
                PipeMsg<bool> msg = new PipeMsg<bool>() { Cmd = PipeMsgCmd.GetBurnDevice };
                SendMsg(msg, out res);
                return res;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return new PipeReturnResult<ISODeviceInfo>() { Error_code = ErrorCode.Failed_Unkonow, Data = null };
        }


        /// <summary>
        /// Pass-through of the DestoryBurn reply. The failure result leaves Data at its default of
        /// false.
        /// </summary>
        public PipeReturnResult<bool> DestoryBurnTask()
        {
            try
            {
                PipeReturnResult<bool> res;
                PipeMsg<bool> msg = new PipeMsg<bool>() { Cmd = PipeMsgCmd.DestoryBurn };
                SendMsg(msg, out res);
                return res;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return new PipeReturnResult<bool> { Error_code = ErrorCode.Failed_Unkonow };
        }

        /// <summary>
        /// 擦除文件加密
        /// </summary>
        /// <param name="deleteBitLockerPartInfo"></param>
        /// <returns></returns>
        public PipeReturnResult<bool> DeleteBitLockerPart(DeleteBitLockerPartInfo deleteBitLockerPartInfo)
        {
            // Pass-through of the server's reply. On exception, Data is left at its default of
            // false alongside Failed_Unkonow.
            try
            {
                PipeReturnResult<bool> res;
                PipeMsg<DeleteBitLockerPartInfo> msg = new PipeMsg<DeleteBitLockerPartInfo>() { Cmd = PipeMsgCmd.DeleteBitLocker, Data = deleteBitLockerPartInfo };
                SendMsg(msg, out res);
                return res;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return new PipeReturnResult<bool> { Error_code = ErrorCode.Failed_Unkonow };
        }

        /// <summary>
        /// 通过任务创建CommonMsg
        /// </summary>
        /// <param name="task"></param>
        /// <param name="msg"></param>
        public static CommonMsg CreateMsg(TaskInfo task, CommonMsg msg = null)
        {
            // Builds the shared before/after payload for a partition operation without touching
            // the pipe. Exceptions are not caught here, so null task members surface to the
            // caller. If a msg is passed in, it is filled and returned, which lets derived message
            // types such as SplitMsg reuse this step.
            msg = msg ?? new CommonMsg();
            // Disk_info_old is always overwritten, even when the supplied msg already had one.
            // This differs from the two volume fields below.
            msg.Disk_info_old = task.SourceDisk.CopyWithoutVolume();
            if (task.Type == PartitionOperationType.Create || task.Type == PartitionOperationType.Split)
            {
                // For Create and Split, Disk_info_new is the task's own TargetDisk object, not a
                // copy. The Volume_number assignment below therefore also writes into
                // task.TargetDisk for those two types.
                msg.Disk_info_new = task.TargetDisk;
            }
            else
            {
                msg.Disk_info_new = task.TargetDisk.CopyWithoutVolume();
            }
            // Existing volume values on a supplied msg win. A deep copy from the task is used only
            // when the field is still null.
            msg.Volume_info_old = msg.Volume_info_old ?? task.Source.DeepCopy();
            msg.Volume_info_new = msg.Volume_info_new ?? task.Target.DeepCopy();
            // Set to the target disk's partition count, read from task.TargetDisk. For example, a
            // target disk with 4 partitions gives Volume_number 4.
            msg.Disk_info_new.Volume_number = task.TargetDisk.Partitions.Count;
            return msg;
        }

        /// <summary>
        /// Starts a partition file scan on a dedicated thread. Data is converted to the success
        /// flag derived from Error_code when a reply arrives.
        /// </summary>
        public Task<PipeReturnResult<bool>> ScanPartFile(ScanPartFileMsg scanPartFileMsg)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    PipeReturnResult<bool> res;
                    PipeMsg<ScanPartFileMsg> msg = new PipeMsg<ScanPartFileMsg>() { Cmd = PipeMsgCmd.ScanPartFile, Data = scanPartFileMsg };
                    SendMsg(msg, out res);
                    if (res != null)
                    {
                        res.Data = res.Error_code == ErrorCode.None;
                    }
                    return res;
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex);
                }
                return new PipeReturnResult<bool> { Error_code = ErrorCode.Failed_Unkonow, Data = false };
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 检查断点文件是否存在
        /// </summary>
        /// <returns></returns>
        public PipeReturnResult<bool> CheckConvert()
        {
            // Synchronous query with no payload. The server's boolean Data is returned untouched.
            try
            {
                PipeReturnResult<bool> res;
                PipeMsg<string> msg = new PipeMsg<string> { Cmd = PipeMsgCmd.CheckPartConvert };
                SendMsg(msg, out res);
                return res;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return new PipeReturnResult<bool> { Error_code = ErrorCode.Failed_Unkonow };
        }

        /// <summary>
        /// 开始格式化转化
        /// </summary>
        /// <param name="convertFileSystemMsg"></param>
        /// <returns></returns>
        public Task<PipeReturnResult<bool>> StartConvert(ConvertFileSystemMsg convertFileSystemMsg)
        {
            // Runs on a dedicated thread. The reply is passed through without recomputing Data
            // from the error code.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    PipeReturnResult<bool> res;
                    PipeMsg<ConvertFileSystemMsg> msg = new PipeMsg<ConvertFileSystemMsg> { Cmd = PipeMsgCmd.StartConvert, Data = convertFileSystemMsg };
                    SendMsg(msg, out res);
                    return res;
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex);
                }
                return new PipeReturnResult<bool> { Error_code = ErrorCode.Failed_Unkonow };
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 直接返回，检查节点中是否有数据（返回从NTFS转过去的文件列表）
        /// </summary>
        /// <returns></returns>
        public PipeReturnResult<List<NTFSLargeFileInfo>> GetPartFiles()
        {
            // Synchronous request with no payload. It returns the server's list unchanged, and on
            // exception returns Failed_Unkonow with null Data.
            try
            {
                PipeReturnResult<List<NTFSLargeFileInfo>> res;
                PipeMsg<string> msg = new PipeMsg<string> { Cmd = PipeMsgCmd.GetFileInfo };
                SendMsg(msg, out res);
                return res;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return new PipeReturnResult<List<NTFSLargeFileInfo>> { Error_code = ErrorCode.Failed_Unkonow };
        }

        /// <summary>
        /// 开始移动文件
        /// </summary>
        /// <param name="nTFSLargeFileInfos"></param>
        /// <returns></returns>
        public Task<PipeReturnResult<List<string>>> MovePartFiles(List<NTFSLargeFileInfo> nTFSLargeFileInfos)
        {
            // Sends the selected files for moving on a dedicated thread. The list of strings in
            // the reply is returned unchanged.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    PipeReturnResult<List<string>> res;
                    PipeMsg<List<NTFSLargeFileInfo>> msg = new PipeMsg<List<NTFSLargeFileInfo>> { Cmd = PipeMsgCmd.MoveLargeFile, Data = nTFSLargeFileInfos };
                    SendMsg(msg, out res);
                    return res;
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex);
                }
                return new PipeReturnResult<List<string>> { Error_code = ErrorCode.Failed_Unkonow };
            }, TaskCreationOptions.LongRunning);
        }




        #region 更新的查询


        /// <summary>
        /// The message type parameter only carries the UpdateCheck command. No payload is attached.
        /// </summary>
        public Task<PipeReturnResult<UpdateCheckInfo>> GetUpdateCheckInfo()
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    PipeReturnResult<UpdateCheckInfo> res;
                    PipeMsg<List<NTFSLargeFileInfo>> msg = new PipeMsg<List<NTFSLargeFileInfo>> { Cmd = PipeMsgCmd.UpdateCheck };
                    SendMsg(msg, out res);
                    return res;
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex);
                }
                return new PipeReturnResult<UpdateCheckInfo> { Error_code = ErrorCode.Failed_Unkonow, Data = null };
            }, TaskCreationOptions.LongRunning);
        }


        #endregion


        /// <summary>
        /// Sends the DestroyConvert command with no payload and returns the reply as is.
        /// </summary>
        public PipeReturnResult<bool> DestroyMemory()
        {
            try
            {
                PipeReturnResult<bool> res;
                PipeMsg<string> msg = new PipeMsg<string> { Cmd = PipeMsgCmd.DestroyConvert };
                SendMsg(msg, out res);
                return res;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return new PipeReturnResult<bool> { Error_code = ErrorCode.Failed_Unkonow };
        }


        /// <summary>
        /// Runs on a dedicated thread. On exception, Data is set to -1 in addition to the error
        /// code, so an int reply built here is never left at its default 0.
        /// </summary>
        public Task<PipeReturnResult<int>> Win11Update(Win11Update win11Update)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    PipeReturnResult<int> res;
                    PipeMsg<Win11Update> msg = new PipeMsg<Win11Update>() { Cmd = PipeMsgCmd.Win11Update, Data = win11Update };
                    SendMsg(msg, out res);
                    return res;
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex);
                }
                // Failure result built only when SendMsg or message construction throws.
                return new PipeReturnResult<int>()
                {
                    Error_code = ErrorCode.Failed_Unkonow,
                    Data = -1
                };
            }, TaskCreationOptions.LongRunning);
        }
    }

    /// <summary>
    /// Before/after snapshot of one disk and one partition, filled by NamedPipeClient.CreateMsg.
    /// The derived classes below add fields specific to each operation.
    /// </summary>
    public class CommonMsg
    {
        /// <summary>
        /// 旧的磁盘
        /// </summary>
        public DiskInfo Disk_info_old { get; set; }
        /// <summary>
        /// 旧的分区
        /// </summary>
        public PartitionInfo Volume_info_old { get; set; }
        /// <summary>
        /// 新的磁盘
        /// </summary>
        public DiskInfo Disk_info_new { get; set; }
        /// <summary>
        /// 新的分区
        /// </summary>
        public PartitionInfo Volume_info_new { get; set; }

    }


    /// <summary>
    /// Adds the convert-partition offset list to the common before/after payload.
    /// </summary>
    public class CreateMsg : CommonMsg
    {
        public List<ConvertPartInfo> convertor_part_offset { get; set; }
    }
    /// <summary>
    /// Common before/after payload plus the quick-format choice.
    /// </summary>
    public class FormatMsg : CommonMsg
    {
        /// <summary>
        /// 是否快速格式化
        /// </summary>
        public bool Is_quick { get; set; }
    }
    /// <summary>
    /// Adds the second partition produced by a split, and the convert-partition offsets, to the
    /// common payload.
    /// </summary>
    public class SplitMsg : CommonMsg
    {
        public PartitionInfo Add_volume_indo_new { get; set; }
        public List<ConvertPartInfo> convertor_part_offset { get; set; }
    }
    /// <summary>
    /// Adds the partition being merged in and the last partition's details to the common payload.
    /// </summary>
    public class MergeMsg : CommonMsg
    {
        public PartitionInfo Merget_volume_info_old { get; set; }
        /// <summary>
        /// 最后一个分区的信息
        /// </summary>
        public PartitionInfo last_part_info { get; set; }
    }
    /// <summary>
    /// Stand-alone payload, not derived from CommonMsg. It carries the disk id and three partition
    /// snapshots.
    /// </summary>
    public class PrimaryConvertLogicalMsg
    {
        public string Disk_id { get; set; }
        public PartitionInfo Last_part_info { get; set; }
        public PartitionInfo Target_part_info { get; set; }
        public PartitionInfo Target_part_info_new { get; set; }
    }
    /// <summary>
    /// Disk before and after, plus the ids of the partitions whose layout changes.
    /// </summary>
    public class ResizeExtendMsg
    {
        public List<string> Revise_part_ids { get; set; }
        public DiskInfo Disk_info_old { get; set; }
        public DiskInfo Disk_info_new { get; set; }
    }

    /// <summary>
    /// Disk before and after, plus one RevisePartInfo entry for each partition being resized or
    /// moved.
    /// </summary>
    public class ResizeMsg
    {
        public List<RevisePartInfo> resize_parts { get; set; }
        public DiskInfo Disk_info_old { get; set; }
        public DiskInfo Disk_info_new { get; set; }
    }

    /// <summary>
    /// Per-partition resize entry. Offsets are long values and sizes are double values, in whatever
    /// units the server uses.
    /// </summary>
    public class RevisePartInfo
    {
        public string Volume_id { get; set; }
        public FileSystemType Filesys_type { get; set; }
        public long Source_start_offset { get; set; }
        public double Source_part_size { get; set; }
        public long Target_start_offset { get; set; }
        public double Target_part_size { get; set; }
        public string Target_part_letter { get; set; }
        public string Target_part_label { get; set; }
        public bool Is_Set_Vmemory { get; set; }
        /// <summary>
        /// Starts as false for every new entry.
        /// </summary>
        public bool IsCurrProgress { get; set; } = false;
        /// <summary>
        /// 调整后的分区信息（服务返回，带 Compress_size）
        /// </summary>
        public PartitionInfo Target { get; set; }
        /// <summary>
        /// 该分区的执行结果（服务返回，失败统计用）
        /// </summary>
        public int Origin_partition_return { get; set; }
    }

    /// <summary>
    /// Payload of StartMigrated, with source and target disk ids plus flags describing the source
    /// system.
    /// </summary>
    public class StartMigrateMsg
    {
        public string Source_disk_id { get; set; }
        public string Target_disk_id { get; set; }
        public double Source_compress_size { get; set; }
        public bool Is_win7 { get; set; }
        public bool Is_os64 { get; set; }
        public PartitionTableType Source_disk_type { get; set; }
    }

    /// <summary>
    /// Payload of StartClonePartition, with source and target locations given as disk id, partition
    /// id and start offset.
    /// </summary>
    public class PartitionCloneMsg
    {
        public string Source_disk_id { get; set; }
        public string Source_partition_id { get; set; }
        public long Source_start_offset { get; set; }
        public string Target_disk_id { get; set; }
        public string Target_partition_id { get; set; }
        public long Target_start_offset { get; set; }
        public double Target_part_length { get; set; }
        public bool Is_exsiting { get; set; }
        public bool Is_mainpartition { get; set; }
    }

    /// <summary>
    /// Payload of StartCloneDisk and CalcDiskPreview. The target is a full DiskInfo layout, not
    /// just an id.
    /// </summary>
    public class DiskCloneMsg
    {
        public string Source_disk_id { get; set; }
        public DiskInfo Target_disk_info { get; set; }
    }

    /// <summary>
    /// Payload of SetStartDisk, identifying the target partitions by letter, id and disk index.
    /// </summary>
    public class SetStartDiskMsg
    {
        public string Target_part_letter { get; set; }
        public string Target_bootpart_letter { get; set; }
        public string Target_bootpart_id { get; set; }
        public string Target_esp_id { get; set; }
        public int Target_disk_index { get; set; }
        public string Source_part_letter { get; set; }
        public bool Is_win7 { get; set; }
        public bool Is_mbr { get; set; }
    }

    /// <summary>
    /// A list of partition ids together with the disk they belong to.
    /// </summary>
    public class CompressSizeMsg
    {
        //要缩小的分区ID
        public List<string> Volume_id { get; set; }
        /// <summary>
        /// The disk that the listed Volume_id entries belong to.
        /// </summary>
        public DiskInfo Disk_info { get; set; }
    }

    /// <summary>
    /// Payload of DiskClean. Is_mbr is sent alongside the disk id.
    /// </summary>
    public class DiskCleanMsg
    {
        public string Disk_id { get; set; }
        public bool Is_mbr { get; set; }
    }

    /// <summary>
    /// Payload of DiskOnline. Only the disk id is sent.
    /// </summary>
    public class DiskOnlineMsg
    {
        public string Disk_id { get; set; }
    }

    /// <summary>
    /// Pair of flags, with no disk or partition data.
    /// </summary>
    public class BackupMsg
    {
        public bool Is_backup { get; set; }
        /// <summary>
        /// 是否是控制面板启动的
        /// </summary>
        public bool Is_first { get; set; }
    }

    /// <summary>
    /// Payload of CheckFileSystemSize. Offset and size are unsigned 64-bit values, and the file
    /// system type travels as a plain int.
    /// </summary>
    public class ChekcFileSystemMsg
    {
        public string Disk_id { get; set; }
        public ulong Start_offset { get; set; }
        public ulong Part_size { get; set; }
        public int Filesystem_type { get; set; }
    }

    /// <summary>
    /// Partition id with its index and free space.
    /// </summary>
    public class VolumeInfo
    {
        public string Volume_id { get; set; }
        public int Part_index { get; set; }
        public double Free_space { get; set; }
    }

    /// <summary>
    /// Payload of GetVolumeNumber, a single partition id.
    /// </summary>
    public class VolumeNumberGetMsg
    {
        public string Volume_id { get; set; }
    }

    /// <summary>
    /// Payload of PartitionAnalys. Block_count and the file system type travel with the partition
    /// id.
    /// </summary>
    public class PartitionAnalysMsg
    {
        public string Volume_id { get; set; }
        public long Block_count { get; set; }
        public FileSystemType filesystem_type { get; set; }
    }


    /// <summary>
    /// Disk id paired with an Is_mbr flag, the same shape as DiskCleanMsg.
    /// </summary>
    public class InitDiskTypeMsg
    {
        public string Disk_id { get; set; }
        public bool Is_mbr { get; set; }
    }
}
