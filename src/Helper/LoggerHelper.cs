/*
 * Provides the NLog logger used across the program and manages a helper process named
 * PMUpdateService that sits beside the entry assembly. CheckProcess starts that process if needed,
 * with redirected standard input and output, and keeps its Process object in _debugProcess.
 * UploadLogZip then writes Base64-encoded JSON requests to that process's standard input on a
 * background task. UploadCollectLog first checks attached files against the DataCollectConfig
 * quota, format and size limits. Other members kill helper processes at exit, delete old zip files
 * beside the program, and log memory figures.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using NLog;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 日志助手类
    /// </summary>
    public static class LoggerHelper
    {
        /// <summary>
        /// 日志记录器
        /// </summary>
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 日志工具
        /// </summary>
        public static ILogger Log => _logger;

        #region 检测进程是否存在

        /// <summary>
        /// This is the process name without ".exe", as Process.GetProcessesByName expects. It is
        /// also used to build log messages.
        /// </summary>
        private static readonly string _processName = "PMUpdateService";
        /// <summary>
        /// Resolved once when the type is first used, from the directory of the entry assembly.
        /// </summary>
        private static readonly string _debugExePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "PMUpdateService.exe");
        /// <summary>
        /// Holds only the process this class started. UploadLogZip writes to its StandardInput, so
        /// it must be a started process before any upload task runs.
        /// </summary>
        private static Process _debugProcess = null;
        /// <summary>
        /// 检测进程是否正常启动
        /// </summary>
        /// <returns></returns>
        private static bool CheckExistProcess()
        {
            try
            {
                // Any process with this name counts, not only the one started here. Failures such
                // as access errors are swallowed and give false.
                var processs = Process.GetProcessesByName(_processName);
                if (processs != null && processs.Length > 0)
                {
                    // At least one matching process must still be running. If HasExited throws for
                    // a process that cannot be queried, the catch below returns false.
                    return processs.Any(p => !p.HasExited);
                }

            }
            catch
            {

            }

            return false;
        }

        /// <summary>
        /// 检测程序是否存在，不存在就启动
        /// </summary>
        /// <returns></returns>
        private static bool StartProcess()
        {
            try
            {
                if (!File.Exists(_debugExePath))
                {
                    _logger.Error($"{_processName}.exe not exists");
                    return false;
                }

                // Disposing only releases the old Process object's handle. It does not stop a
                // process that is still running.
                _debugProcess?.Dispose();

                // Redirecting standard input and output requires UseShellExecute to be false.
                // Output from the helper is decoded as UTF-8.
                _debugProcess = new Process
                {
                    StartInfo =
                    {
                        FileName = _debugExePath,
                        WorkingDirectory = Path.GetDirectoryName(_debugExePath),
                        CreateNoWindow = true,
                        UseShellExecute=false,
                        RedirectStandardOutput=true,
                        RedirectStandardInput=true,
                        Verb="runas",
                        StandardOutputEncoding=Encoding.UTF8
                    }
                };
                _debugProcess.Start();
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return false;
        }

        /// <summary>
        /// 检测进程是否正常启动
        /// </summary>
        public static bool CheckProcess()
        {
            // The running helper is reused only when this class holds its Process object. A
            // same-named process started some other way does not satisfy this, and a new one is
            // launched.
            if (_debugProcess != null && CheckExistProcess())
            {
                return true;
            }

            if (!StartProcess())
            {
                // Clearing the field matters if Start threw after the object was assigned.
                // Otherwise a later CheckProcess or upload would treat that unstarted object as
                // the live helper.
                _debugProcess = null;
                _logger.Error($"{_processName}.exe start failed...");
                return false;
            }

            // A successful Start does not prove the process stayed up, so it is looked up by name
            // again. A process that exits at once is reported here, while _debugProcess stays set.
            if (!CheckExistProcess())
            {
                _logger.Error($"{_processName}.exe Check Exist failed...");
                return false;
            }

            _logger.Info($"{_processName}.exe start successed ...");

            return true;
        }


        /// <summary>
        /// 程序退出之前关掉相关进程
        /// </summary>
        public static void Close()
        {
            Win32Helper.KillProcess(_processName, false);
            Win32Helper.KillProcess("ParseRecord", false);
            Win32Helper.KillProcess("ffmpeg", false);
        }

        /// <summary>  
        /// 上传log
        /// </summary>
        public static bool UploadCollectLog(CollectType type, params string[] attachedFiles)
        {
            try
            {
                // A null or empty file list is rejected before any configuration is read.
                if (attachedFiles == null || attachedFiles.Length == 0)
                {
                    return false;
                }

                //最大文件
                var maxLength = attachedFiles.Max(p => new FileInfo(p).Length);
                // Only the first file's extension decides the format. It is lowercased so it
                // matches the keys of SupportFormat.
                var ext = PathHelper.GetExtension(attachedFiles[0]).ToLowerInvariant();
                // The largest attached file is measured in bytes, while MinSize and MaxSize are in
                // megabytes. With MinSize 1 and MaxSize 5, the largest file must lie between
                // 1,048,576 and 5,242,880 bytes. Collection must also be supported, an entry for
                // the type must exist with Switch on and Num above zero, and the extension must be
                // listed.
                if (!DataCollectConfig.IsSupportCollect || !DataCollectConfig.Instance.GetCollectData(type, out var data) ||
                !data.Switch || data.Num <= 0 || data.SupportFormat == null ||
                    !data.SupportFormat.ContainsKey(ext) ||
                    maxLength < data.MinSize * 1024d * 1024d ||
                    maxLength > data.MaxSize * 1024d * 1024d)
                {
                    return false;
                }

                // Num is decremented before the upload is queued, so it goes down even if the
                // background send later fails.
                data.Num--;
                UploadLogZip(type, attachedFiles);
            }
            catch
            {
                // A file that cannot be measured (for example a missing one) is not sent.
                return false;
            }

            // True means the upload was handed to UploadLogZip, not that it was delivered.
            // UploadLogZip returns quietly when the helper cannot be started.
            return true;
        }

        /// <summary>  
        /// 上传log
        /// </summary>
        public static void UploadLogZip(CollectType type = CollectType.BugSplatUp, params string[] attachedFiles)
        {
            // Without a running helper there is no standard input to write to, so nothing is sent.
            if (!CheckProcess())
            {
                return;
            }

            // The write runs on a task so the caller is not blocked by the helper's input stream.
            // Errors are logged inside the task and never reach the caller.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    _logger.Info("start upload ...");

                    // The request is LogInfo serialized to JSON. CollectType goes through a byte
                    // cast into an int property, and Version comes from the property's own
                    // initializer.
                    var data = SerializableHelper.SerializeJson(new LogInfo()
                    {
                        CollectType = (byte)type,
                        // Several attached files go in one field, separated by '|', which no Windows path holds.
                        FilePath = attachedFiles?.Length > 0 ? string.Join("|", attachedFiles) : null
                    });
                    // With AutoFlush on, each Write reaches the helper immediately. The payload is
                    // Base64 of the UTF-8 JSON, with no separator written after it.
                    _debugProcess.StandardInput.AutoFlush = true;
                    _debugProcess.StandardInput.Write(Convert.ToBase64String(Encoding.UTF8.GetBytes(data)));
                }
                catch (Exception ex)
                {
                    _logger.Error(ex,"log upload failed");
                }

            }, TaskCreationOptions.PreferFairness);
        }


        /// <summary>
        /// 删除历史log
        /// </summary>
        public static void DeleteHistoryLog()
        {
            try
            {
                // Only zip files directly in the program directory are considered, not those in
                // subfolders.
                var zipFiles = Directory.GetFiles(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "*.zip");
                if (zipFiles != null && zipFiles.Length > 0)
                {
                    // Files last written at or before exactly one day ago, in local time, are
                    // deleted. At 10:00 a file from 09:00 yesterday goes and one from 11:00
                    // yesterday stays. A failed delete is ignored so the remaining files are still
                    // tried.
                    foreach (var item in zipFiles.Where(p => new FileInfo(p).LastWriteTime <= DateTime.Now.AddDays(-1)))
                    {
                        try
                        {
                            File.Delete(item);
                        }
                        catch
                        {
                        }
                    }

                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Writes one Info line with this process's memory and the machine's physical and page-file
        /// totals and free amounts, each formatted by SizeStringHelper. Any failure is swallowed so
        /// this diagnostic never throws to its caller.
        /// </summary>
        public static void WriteMemLog()
        {
            try
            {
                var sb = new StringBuilder();
                var value = Win32Helper.GetMemoryStatus();
                sb.Append("current progress memory: " + SizeStringHelper.ByteToString(ComputerHelper.GetCurrentProgressMemory()));
                sb.Append(",total memory: " + SizeStringHelper.ByteToString(value.ullTotalPhys));
                sb.Append(",available memory: " + SizeStringHelper.ByteToString(value.ullAvailPhys));
                sb.Append(",total virtual memory: " + SizeStringHelper.ByteToString(value.ullTotalPageFile));
                sb.Append(",available virtual memory: " + SizeStringHelper.ByteToString(value.ullAvailPageFile));
                _logger.Info(sb.ToString());
            }
            catch
            {

            }
        }

        #endregion
    }

    /// <summary>
    /// JSON body that UploadLogZip sends to the helper process.
    /// </summary>
    public class LogInfo
    {
        public int CollectType { get; set; }
        public string FilePath { get; set; }
        /// <summary>
        /// Filled per instance from the entry assembly as four dotted parts, such as 1.2.3.4.
        /// </summary>
        public string Version { get; set; } = Assembly.GetEntryAssembly().GetName().Version.ToString(4);
    }
}
