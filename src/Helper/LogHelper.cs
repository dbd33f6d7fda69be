/*
 * Logging front end that implements ILogBase by forwarding to the shared logger in LoggerHelper.
 * It is reached through one lazily created instance. Each message goes to the logger method that
 * matches its level. A static helper reads the last line of the most recently written log file so
 * it can be shown elsewhere.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TS.Base;

namespace WindowsPartitionManager.Helper
{
    public class LogHelper : ILogBase
    {
        private static LogHelper _instance;
        private static readonly object _objLock = new object();

        public static LogHelper Instance
        {
            get
            {
                // The outer check lets every call after the first return without taking the lock.
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        // Checking again inside the lock means two threads that both saw null on
                        // first use still create only one object.
                        if (_instance == null)
                        {
                            _instance = new LogHelper();
                        }
                    }
                }

                return _instance;
            }
        }

        public void Log(object msgObj, LogLevel level = LogLevel.Info)
        {
            // A null message is dropped here. A level outside the five cases below also falls
            // through the switch unlogged.
            if (msgObj == null)
            {
                return;
            }
            switch (level)
            {
                case LogLevel.Debug:
                    LoggerHelper.Log.Debug(msgObj);
                    break;
                case LogLevel.Info:
                    LoggerHelper.Log.Info(msgObj);
                    break;
                case LogLevel.Warn:
                    LoggerHelper.Log.Warn(msgObj);
                    break;
                case LogLevel.Error:
                    LoggerHelper.Log.Error(msgObj);
                    break;
                case LogLevel.Fatal:
                    LoggerHelper.Log.Fatal(msgObj);
                    break;
            }
        }

        [Obsolete]
        public void Error(string msg, Exception ex, LogLevel level = LogLevel.Error)
        {
            // When Error logging is disabled, the message and exception are never passed on.
            if (LoggerHelper.Log.IsErrorEnabled)
            {
                LoggerHelper.Log.Error(msg, ex);
            }
        }

        public void Info(string format, params object[] args)
        {
            // Skipping the call when Info is disabled also skips formatting the arguments into the
            // format string.
            if (LoggerHelper.Log.IsInfoEnabled)
            {
                LoggerHelper.Log.Info(format, args);
            }
        }

        [Obsolete]
        public void Error(string msg, Exception ex)
        {
            // This overload does not test IsErrorEnabled first, so the logger configuration alone
            // decides whether the entry is written.
            LoggerHelper.Log.Error(msg, ex);
        }

        /// <summary>
        /// 最新日志文件（程序目录下 Logs 里最后写入的 *.log）的最后一行；没有日志时为 null。
        /// The file is opened with sharing because NLog keeps it open for writing.
        /// </summary>
        public static string GetLastLogLine()
        {
            try
            {
                var logsDir = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Logs"));
                // The newest file is chosen by LastWriteTimeUtc rather than by name. With app.log
                // and app.1.log, whichever was written last wins. A missing Logs folder or a
                // folder with no *.log file gives null.
                var logFile = logsDir.Exists ? logsDir.GetFiles("*.log").OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault() : null;
                if (logFile == null)
                {
                    return null;
                }
                using (var reader = new StreamReader(new FileStream(logFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
                {
                    // The whole file is read, then split on both CR and LF with empty entries
                    // removed. A trailing newline therefore does not make the result empty:
                    // "a\r\nb\r\n" yields "b", and an empty file yields null.
                    return reader.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
                }
            }
            catch (IOException)
            {
                // The timer that calls this must not die on a file being rolled over.
                return null;
            }
        }
    }
}
