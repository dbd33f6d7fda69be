/*
 * Client for the service process named by ProcessName, reached over a pair of named pipes whose
 * names carry the current process id and shared through one lazily created instance. Each public
 * method builds a PipeMsg with a single PipeMsgCmd. The generic SendMsg serializes it to JSON and
 * passes it to the overridden SendMsg. That method holds _synLock, calls CheckExistProcess and
 * InitPipe, then hands the JSON to the base class's SendMsg<T>. Stop commands run on long-running
 * tasks and report only whether a reply came back. Query methods return the reply, null, or a
 * Failed_Unkonow result. The progress types below carry the reply data.
 */
using System;
using System.Threading.Tasks;
using TS.Json;
using TS.Base;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 管道传输客户端
    /// </summary>
    public class NamedPipeClientQuery : NamedPipeBase
    {
        private static NamedPipeClientQuery _instance;
        private static readonly object _objLock = new object();

        /// <summary>
        /// Name of the service process that CheckExistProcess looks for before every send.
        /// </summary>
        public override string ProcessName => "PartitionManagerService";

        /// <summary>
        /// 命名管道名称
        /// </summary>
        public override string WritePipeName => $"ClientToServerQuick_{Win32Helper.CurrentProcessPid}";
        /// <summary>
        /// 命名管道名称
        /// </summary>
        public override string ReadPipeName => $"ServerToClientQuick_{Win32Helper.CurrentProcessPid}";

        /// <summary>
        /// 命名管道参数是
        /// </summary>
        public override string Arguments => $"telriRel_Partition_Manager_Win {Win32Helper.CurrentProcessPid}";

        /// <summary>
        /// 管道工具
        /// </summary>
        public static NamedPipeClientQuery Instance
        {
            get
            {
                // The outer check avoids the lock once the instance exists.
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        // The second check inside the lock stops two threads that both saw null
                        // from creating two instances.
                        if (_instance == null)
                        {
                            _instance = new NamedPipeClientQuery();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        private NamedPipeClientQuery()
        {
            // These JsConfig settings are set on the type, so they apply to the whole process from
            // the moment the instance is first created, not only to pipe messages.
            JsConfig.IncludeNullValues = true;
            JsConfig.TreatEnumAsInteger = true;
        }


        /// <summary>
        /// 发送消息
        /// </summary>
        /// <typeparam name="P"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="msg"></param>
        /// <param name="result"></param>
        public void SendMsg<P, T>(PipeMsg<P> msg, out PipeReturnResult<T> result)
        {
            // Exceptions from serialization are thrown from here, outside the try in the override.
            // That is the path by which the callers' catch blocks are reached.
            var json = SerializableHelper.SerializeJsonCaseName(msg);
            SendMsg(json, out result);
        }

        /// <summary>
        /// 发送管道消息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <param name="result"></param>
        protected override void SendMsg<T>(string json, out PipeReturnResult<T> result)
        {
            // The result stays null unless a reply is received, and callers read null as no reply.
            result = null;
            // _synLock serializes whole request and reply exchanges, so concurrent callers do not
            // interleave on the same pipes.
            lock (_synLock)
            {
                // If the service is not running, the call returns with a null result and nothing
                // is sent.
                if (!CheckExistProcess())
                {
                    return;
                }

                try
                {
                    // The pipes are prepared before every send. Any exception from InitPipe or the
                    // exchange is logged and leaves the result null.
                    InitPipe();
                    result = SendMsg<T>(json);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex, "named pipe");
                }
            }
        }

        /// <summary>
        /// 停止迁移
        /// </summary>
        public Task<bool> StopMigrated()
        {
            // LongRunning gives the blocking pipe exchange a dedicated thread. True only means
            // some reply arrived; its error code is not examined.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    this.SendMsg(new PipeMsg<string> { Cmd = PipeMsgCmd.StopMigrate }, out PipeReturnResult<string> result);
                    if (result != null)
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex);
                }
                return false;
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 停止克隆
        /// </summary>
        public Task<bool> StopClone()
        {
            // Same pattern as StopMigrated, sending StopClone instead.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    this.SendMsg(new PipeMsg<string> { Cmd = PipeMsgCmd.StopClone }, out PipeReturnResult<string> result);
                    if (result != null)
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex);
                }
                return false;
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 获取进度信息
        /// </summary>
        /// <returns></returns>
        public TaskProgressInfo GetProgressInfo()
        {
            try
            {
                // Both a missing reply and a reply without Data collapse to null, so callers
                // cannot tell them apart.
                this.SendMsg(new PipeMsg<string> { Cmd = PipeMsgCmd.MigrateInfo }, out PipeReturnResult<TaskProgressInfo> result);
                if (result == null || result.Data == null)
                {
                    return null;
                }

                return result.Data;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// 获取克隆进度信息
        /// </summary>
        /// <returns></returns>
        public PipeReturnResult<CloneProgressInfo> GetCloneProgressInfo()
        {
            try
            {
                this.SendMsg(new PipeMsg<string> { Cmd = PipeMsgCmd.CloneInfo }, out PipeReturnResult<CloneProgressInfo> result);
                // A reply is returned as received. When none arrives this is null, not the
                // Failed_Unkonow object, which is returned only when an exception escapes SendMsg.
                return result;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return new PipeReturnResult<CloneProgressInfo> { Error_code=ErrorCode.Failed_Unkonow, Data = null };
        }

        /// <summary>
        /// 停止扫描
        /// </summary>
        public PipeReturnResult<bool> StopScan()
        {
            try
            {
                this.SendMsg(new PipeMsg<string> { Cmd = PipeMsgCmd.StopScanPartFile }, out PipeReturnResult<bool> result);
                // As with the clone query, no reply gives null here, and the fallback below
                // applies only after an exception.
                return result;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }

            return new PipeReturnResult<bool> { Error_code=ErrorCode.Failed_Unkonow };
        }

        /// <summary>
        /// 获取迁移大小
        /// </summary>
        public PipeReturnResult<double> GetMovedSize()
        {
            try
            {
                this.SendMsg(new PipeMsg<string> { Cmd = PipeMsgCmd.GetMovedSize }, out PipeReturnResult<double> result);
                return result;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }

            // On the exception path Data is 0, the same value a reply reporting nothing moved
            // would carry.
            return new PipeReturnResult<double> { Error_code=ErrorCode.Failed_Unkonow, Data = 0 };
        }

        /// <summary>
        /// 获取转换状态
        /// </summary>
        /// <returns></returns>
        public PipeReturnResult<TaskStep> GetConvertStatus()
        {
            try
            {
                this.SendMsg(new PipeMsg<string> { Cmd = PipeMsgCmd.GetConvertStatus }, out PipeReturnResult<TaskStep> result);
                // The reply may be null when the service is not running or the pipe exchange
                // fails.
                return result;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return new PipeReturnResult<TaskStep> { Error_code=ErrorCode.Failed_Unkonow};
        }

        #region 数据恢复

        /// <summary>
        /// 停止数据解析
        /// </summary>
        public Task<bool> StopDataParse()
        {
            // Same pattern as StopMigrated, for the data-parse command.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    this.SendMsg(new PipeMsg<string> { Cmd = PipeMsgCmd.StopDataParse }, out PipeReturnResult<string> result);
                    if (result != null)
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex);
                }
                return false;
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 获取数据恢复进度信息
        /// </summary>
        /// <returns></returns>
        public DataParseProgressInfo GetDataParseProgressInfo()
        {
            try
            {
                // As in GetProgressInfo, a missing reply and a reply without Data both become
                // null.
                this.SendMsg(new PipeMsg<string> { Cmd = PipeMsgCmd.GetDataParseProgress }, out PipeReturnResult<DataParseProgressInfo> result);
                if (result == null || result.Data == null)
                {
                    return null;
                }

                return result.Data;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex);
            }
            return null;
        }

        #endregion
    }

    /// <summary>
    /// 进度信息
    /// </summary>
    public class TaskProgressInfo
    {
        /// <summary>
        /// 当前值
        /// </summary>
        public long Current_byte { get; set; }

        /// <summary>
        /// 剩余大小
        /// </summary>
        public long Remainder_byte { get; set; }

        /// <summary>
        /// 总大小
        /// </summary>
        public long Total_byte { get; set; }

        /// <summary>
        ///迁移进度
        /// </summary>
        public TaskStep Migration_step { get; set; }

        /// <summary>
        ///分区操作进度
        /// </summary>
        public TaskStep Part_operate_step { get; set; }


        /// <summary>
        ///坏扇区错误
        /// </summary>
        public string Badclust_error { get; set; }
    }

    /// <summary>
    /// 克隆进度信息
    /// </summary>
    public class CloneProgressInfo
    {
        /// <summary>
        /// 已克隆大小
        /// </summary>
        public long ClonedSize { get; set; }

        /// <summary>
        /// 克隆盘符
        /// </summary>
        public string Letter { get; set; }

        /// <summary>
        /// 克隆状态
        /// </summary>
        public CloneStep VolumeshaodwsStatus { get; set; }
    }

    /// <summary>
    /// 数据恢复进度
    /// </summary>
    public class DataParseProgressInfo
    {
        /// <summary>
        /// 已写入大小
        /// </summary>
        public double Writed_bytes { get; set; }
    }

}
