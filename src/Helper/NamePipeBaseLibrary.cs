using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using TS.MvvmLight.Messaging;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 备份还原核心（WindowsPartitionManager-c.exe）的命名管道客户端
    /// 单例
    /// Unlike the other pipe clients, one request is answered by several messages: zero or more
    /// with Status Excuting, then one with Status Finish. Start only writes the request; a reader
    /// task takes each reply from the read pipe and broadcasts it through the Messenger with the
    /// token ModuleIdType.BackUpAndRestore, where the backup and restore view models listen.
    /// </summary>
    public class NamePipeBaseLibrary : NamedPipeBase
    {
        private static NamePipeBaseLibrary _instance;

        private static readonly object _objLock = new object();

        /// <summary>
        /// The read pipe the reader task is reading. When InitPipe has made a new read pipe, a new
        /// reader is started for it.
        /// </summary>
        private Stream _receivePipe;

        #region 一些必要的属性
        /// <summary>
        /// 备份还原核心进程名称
        /// </summary>
        public override string ProcessName => "WindowsPartitionManager-c";

        /// <summary>
        ///     写数据的管道名称
        /// </summary>
        public override string WritePipeName => $"windows_partition_manager_c_receive_{Win32Helper.CurrentProcessPid}";

        /// <summary>
        ///     读数据的管道名称
        /// </summary>
        public override string ReadPipeName => $"windows_partition_manager_c_return_{Win32Helper.CurrentProcessPid}";

        /// <summary>
        ///     启动服务的参数
        /// </summary>
        public override string Arguments => $"telriRel_Partition_Manager_Win {Win32Helper.CurrentProcessPid}";

        /// <summary>
        /// 获取全局唯一实例
        /// </summary>
        public static NamePipeBaseLibrary Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new NamePipeBaseLibrary();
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
        private NamePipeBaseLibrary()
        {
            // Enums travel as integers and null members are written out, as for the other pipes.
            TS.Json.JsConfig.IncludeNullValues = true;
            TS.Json.JsConfig.TreatEnumAsInteger = true;
        }
        #endregion

        /// <summary>
        /// 检测备份还原核心进程是否存在
        /// </summary>
        /// <returns></returns>
        public new bool CheckExistProcess()
        {
            return base.CheckExistProcess();
        }

        /// <summary>
        /// 发送开始或停止命令。回复通过 Messenger 以 ModuleIdType.BackUpAndRestore 广播
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sendInfo"></param>
        /// <returns>false 表示命令没有发出</returns>
        public bool Start<T>(BaseLibCommunicationSendInfo<T> sendInfo)
        {
            lock (_synLock)
            {
                if (!CheckProcess())
                {
                    return false;
                }

                try
                {
                    InitPipe();
                    if (_receivePipe != _readPipe)
                    {
                        _receivePipe = _readPipe;
                        Stream readPipe = _readPipe;
                        Task.Factory.StartNew(() => OnReadMessage(readPipe), TaskCreationOptions.LongRunning);
                    }

                    WriteMsg(SerializableHelper.SerializeJsonCaseName(sendInfo));
                    return true;
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex, "named pipe");
                    Dispose();
                }
            }

            return false;
        }

        /// <summary>
        /// 读取回复并广播，直到管道关闭
        /// </summary>
        /// <param name="readPipe"></param>
        private void OnReadMessage(Stream readPipe)
        {
            try
            {
                byte[] buffer = new byte[ReveiveBufferSize];
                while (true)
                {
                    // Each Read returns one reply as plain UTF-8 JSON; 0 bytes means the core
                    // closed the pipe, and the next Start connects again.
                    int byteRead = readPipe.Read(buffer, 0, buffer.Length);
                    if (byteRead <= 0)
                    {
                        break;
                    }

                    // A reply that cannot be parsed, or a handler that throws, is logged and the
                    // next reply is still read.
                    try
                    {
                        BaseLibCommunicationInfo<string> info = SerializableHelper.DerializeJson<BaseLibCommunicationInfo<string>>(Encoding.UTF8.GetString(buffer, 0, byteRead));
                        if (info != null)
                        {
                            Messenger.Default.Send(info, ModuleIdType.BackUpAndRestore);
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Log.Error(ex, $"{ProcessName} message");
                    }
                }
            }
            catch (Exception ex)
            {
                // Dispose, or a new read pipe from InitPipe, ends the Read with an exception.
                LoggerHelper.Log.Info($"{ProcessName} read end:{ex.Message}");
            }
            finally
            {
                // The next Start reads again, even if it keeps this pipe.
                lock (_synLock)
                {
                    if (_receivePipe == readPipe)
                    {
                        _receivePipe = null;
                    }
                }
            }
        }
    }
}
