using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Text;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 命名管道客户端基类。
    /// Each subclass names a service process and a pair of pipes. The service is started from the
    /// folder of the entry assembly with the subclass's Arguments and creates both pipes; the
    /// client writes requests into WritePipeName and reads replies from ReadPipeName.
    /// A request is the UTF-8 bytes of the Base64 text of the UTF-8 JSON, written once; the reply is
    /// plain UTF-8 JSON taken from a single Read of at most ReveiveBufferSize bytes.
    /// </summary>
    public abstract class NamedPipeBase : IDisposable
    {
        #region 字段
        /// <summary>
        /// 连接管道的超时时间（毫秒）
        /// </summary>
        private const int PipeConnectTimeout = 5000;

        /// <summary>
        /// 一次请求与应答的同步锁
        /// </summary>
        protected readonly object _synLock = new object();

        /// <summary>
        /// 写数据的管道
        /// </summary>
        protected NamedPipeClientStream _writePipe;

        /// <summary>
        /// 读数据的管道
        /// </summary>
        protected NamedPipeClientStream _readPipe;
        #endregion

        #region 一些必要的属性
        /// <summary>
        /// 服务进程名称（不带.exe）
        /// </summary>
        public abstract string ProcessName { get; }

        /// <summary>
        /// 写数据的管道名称
        /// </summary>
        public abstract string WritePipeName { get; }

        /// <summary>
        /// 读数据的管道名称
        /// </summary>
        public abstract string ReadPipeName { get; }

        /// <summary>
        /// 启动服务的参数
        /// </summary>
        public abstract string Arguments { get; }

        /// <summary>
        /// 接收缓冲区大小，一次应答必须在这个大小以内
        /// </summary>
        public virtual uint ReveiveBufferSize => 4 * 1024 * 1024;
        #endregion

        #region 进程
        /// <summary>
        /// 检测服务进程是否存在
        /// </summary>
        /// <returns></returns>
        protected bool CheckExistProcess()
        {
            return Process.GetProcessesByName(ProcessName).Length > 0;
        }

        /// <summary>
        /// 检测服务进程是否存在，不存在就启动
        /// </summary>
        /// <returns></returns>
        protected bool CheckProcess()
        {
            if (CheckExistProcess())
            {
                return true;
            }

            try
            {
                // Pipes to a service that has gone are dead, so they are dropped before a new
                // service is started; InitPipe connects again.
                ClosePipe();

                string exePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), $"{ProcessName}.exe");
                using (Process process = Process.Start(new ProcessStartInfo
                {
                    FileName = exePath,
                    WorkingDirectory = Path.GetDirectoryName(exePath),
                    Arguments = Arguments,
                    CreateNoWindow = true,
                    UseShellExecute = false
                }))
                {
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Error(ex, $"{ProcessName}.exe start failed");
                return false;
            }

            return true;
        }
        #endregion

        #region 管道
        /// <summary>
        /// 连接管道，已连接的管道保持不变
        /// </summary>
        protected void InitPipe()
        {
            // The service creates the pipes after it starts, so Connect waits for them up to the
            // timeout and throws TimeoutException if they do not appear.
            if (_writePipe == null || !_writePipe.IsConnected)
            {
                _writePipe?.Dispose();
                _writePipe = new NamedPipeClientStream(".", WritePipeName, PipeDirection.Out);
                _writePipe.Connect(PipeConnectTimeout);
            }

            if (_readPipe == null || !_readPipe.IsConnected)
            {
                _readPipe?.Dispose();
                _readPipe = new NamedPipeClientStream(".", ReadPipeName, PipeDirection.In);
                _readPipe.Connect(PipeConnectTimeout);
            }
        }

        /// <summary>
        /// 发送管道消息
        /// Result stays null if the service cannot be started or any pipe error occurs. On a pipe
        /// error the pipes are disposed, so the next message connects again.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <param name="result"></param>
        protected virtual void SendMsg<T>(string json, out PipeReturnResult<T> result)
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
                    result = SendMsg<T>(json);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex, "named pipe");
                    Dispose();
                }
            }
        }

        /// <summary>
        /// 写入一次请求并读取一次应答
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        protected PipeReturnResult<T> SendMsg<T>(string json)
        {
            WriteMsg(json);

            byte[] bytesRead = new byte[ReveiveBufferSize];
            // Blocks until the service answers; 0 bytes means the service closed the pipe.
            int byteRead = _readPipe.Read(bytesRead, 0, bytesRead.Length);
            if (byteRead <= 0)
            {
                return null;
            }

            return SerializableHelper.DerializeJson<PipeReturnResult<T>>(Encoding.UTF8.GetString(bytesRead, 0, byteRead));
        }

        /// <summary>
        /// 同步发送消息，返回应答的数据
        /// </summary>
        /// <typeparam name="P">请求数据的类型</typeparam>
        /// <typeparam name="R">应答数据的类型</typeparam>
        /// <param name="msg"></param>
        /// <returns>应答的数据，没有应答时为默认值</returns>
        public R SendMsgSync<P, R>(PipeMsg<P> msg)
        {
            SendMsg(SerializableHelper.SerializeJsonCaseName(msg), out PipeReturnResult<R> result);
            return result == null ? default(R) : result.Data;
        }

        /// <summary>
        /// 同步发送统计信息
        /// </summary>
        /// <param name="cmd">命令</param>
        /// <param name="targetType">统计目标</param>
        /// <param name="content">统计内容</param>
        public void SendMsgSync(PipeMsgCmd cmd, RegistTargetType targetType, string content)
        {
            SendMsgSync<RegistActionStatisticsMsg, string>(new PipeMsg<RegistActionStatisticsMsg>
            {
                Cmd = cmd,
                Data = new RegistActionStatisticsMsg { Target_type = targetType, Content = content }
            });
        }

        /// <summary>
        /// 写入一次请求：UTF-8 JSON 的 Base64 文本，以 UTF-8 写出
        /// </summary>
        /// <param name="json"></param>
        protected void WriteMsg(string json)
        {
            byte[] bytesSend = Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(json)));
            _writePipe.Write(bytesSend, 0, bytesSend.Length);
            _writePipe.Flush();
            // Blocks until the service has read everything written.
            _writePipe.WaitForPipeDrain();
        }
        #endregion

        #region 资源释放
        /// <summary>
        /// 关闭管道。
        /// Takes no lock, so it also ends a Read or Write that another thread is blocked in.
        /// </summary>
        public virtual void Dispose()
        {
            ClosePipe();
        }

        /// <summary>
        /// 关闭并清空两个管道
        /// </summary>
        private void ClosePipe()
        {
            _writePipe?.Dispose();
            _readPipe?.Dispose();
            _writePipe = null;
            _readPipe = null;
        }
        #endregion
    }
}
