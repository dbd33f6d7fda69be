/*
 * Runs the WPF application's lifetime. The static constructor creates a named mutex, and OnStartup
 * uses it to keep a single instance running before it sets up language, crash reporting, logs,
 * upgrades and the driver. Crash reporting routes three unhandled-exception sources into the
 * BugSplat CrashReporter. IsExistError drops repeats by HResult, and OnBugSplatCallback gathers
 * logs and memory figures when a crash is handled. OnExit releases the mutex and disposes the
 * named-pipe clients. It then either relaunches the executable or ends the process, depending on
 * the IsRestart value that OnStartup reset to "False".
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using BugSplat;
using NLog;
using TS.MvvmLight.Threading;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager;

/// <summary>
///     App.xaml 的交互逻辑
/// </summary>
public partial class App
{
    private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Stays null when creating the named mutex throws, and then OnStartup skips the
    /// single-instance check.
    /// </summary>
    private static readonly Mutex _singleMutex = null;
    /// <summary>
    /// Holds the HResults already reported; the values are unused empty strings. All three
    /// exception handlers share it, and the synchronized IsExistError is its only reader and
    /// writer.
    /// </summary>
    private static readonly Dictionary<int, string> _errorDic = new();

    static App()
    {
        try
        {
            // Asks for initial ownership. If another process already holds this name, this process
            // does not own it, and the WaitOne in OnStartup decides what happens next.
            _singleMutex = new Mutex(true, "WindowsPartitionManager_Singleton");
        }
        catch
        {
        }
    }

    /// <summary>
    ///     启动
    /// </summary>
    /// <param name="e"></param>
    protected override void OnStartup(StartupEventArgs e)
    {
        // If any step fails, the exception is logged, the remaining steps are skipped and nothing
        // is rethrown.
        try
        {
            // Cleared on every start, so OnExit relaunches the executable only when a restart was
            // requested during this run.
            AppConfigHelper.Instance.IsRestart = "False";
            // Inside Windows PE (its MiniNT key exists) the backup tab shows the PE's restore page.
            using (RegistryKey miniNT = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\MiniNT"))
            {
                AppConfigHelper.Instance.IsPEStart = miniNT != null;
            }
            // Makes later relative paths resolve against the executable's folder instead of the
            // folder the process was launched from.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
            // The application stays alive after its windows close and ends only when Shutdown is
            // called, which then runs OnExit.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            AppDomain.CurrentDomain.AssemblyResolve += OnCurrentDomainAssemblyResolve;
            PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Off;
            DispatcherHelper.Initialize();
            SystemSleepManagement.PreventSleep(true);
            try
            {
                // WaitOne(0) returns at once. It returns true when this process owns the mutex and
                // false when another instance holds it, and it throws AbandonedMutexException for
                // an abandoned mutex, which the catch below handles.
                if (_singleMutex != null && !_singleMutex.WaitOne(0, false))
                {
                    var current = Process.GetCurrentProcess();
                    var processesByName = Process.GetProcessesByName(current.ProcessName);
                    // The first other process with the same name is brought to the foreground and
                    // this process kills itself. The return stops startup even if Kill fails.
                    foreach (var process in processesByName)
                        if (process.Id != current.Id)
                        {
                            try
                            {
                                Win32Helper.SetForegroundWindow(process);
                                current.Kill();
                            }
                            catch
                            {
                            }

                            return;
                        }
                }
            }
            catch
            {
                // Reached when the check throws. All other same-named processes are killed, and
                // this instance goes on starting.
                KillOldProcess();
            }

            //初始化语言资源
            _logger.Info("Init language ....");
            LanguageHelper.Instance.Init();
            _logger.Info("Init language end ....");
            // Overwrites WPF's cached private static field through reflection so menus drop with
            // normal alignment whatever the system setting is. If the field is not found, the ?.
            // skips the write.
            if (SystemParameters.MenuDropAlignment)
            {
                var systemParameters2Type = typeof(SystemParameters);
                systemParameters2Type.GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static)
                    ?.SetValue(null, false);
            }

            //初始化崩溃日志
            InitBugSplat();

            LoggerHelper.DeleteHistoryLog();
            if (MainAssemblyHelper.IsNXZ)
            {
                _logger.Info("beging EmbeddedPurchaseHelper Init");
                EmbeddedPurchaseHelper.Init();
                _logger.Info("end EmbeddedPurchaseHelper Init");
            }

            UpgradeHelper.Init();
            NamedPipeClient.Instance.Dispose();
            NamedPipeClientQuery.Instance.Dispose();
            NameClientDiskEnum.Instance.Dispose();
            NamedPipeDiskRepair.Instance.Dispose();
            NamePipeBaseLibrary.Instance.Dispose();
            BcdCreateHelper.DeleteBcd();
            NativeHelper.InstallDrive();
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
        }
    }

    /// <summary>
    /// Handles only RegisterAndLog and returns null for every other name. It extracts the DLL from
    /// the entry assembly's embedded resources into the executable's folder, overwriting any
    /// existing file, and loads it from there.
    /// </summary>
    private Assembly OnCurrentDomainAssemblyResolve(object sender, ResolveEventArgs args)
    {
        try
        {
            var dllName = new AssemblyName(args.Name).Name;
            if (!dllName.Equals("RegisterAndLog", StringComparison.OrdinalIgnoreCase)) return null;
            _logger.Info(dllName + ".dll start reload...");
            // A 4-byte IntPtr means a 32-bit process, so the chosen resource is the first whose
            // name contains both "86" and the DLL name; otherwise "64" is used.
            var bit = IntPtr.Size == 4 ? "86" : "64";
            var resName = Assembly.GetEntryAssembly().GetManifestResourceNames()
                .FirstOrDefault(p => p.Contains(bit) && p.Contains(dllName));
            using (var stream = Assembly.GetEntryAssembly().GetManifestResourceStream(resName))
            {
                var filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
                    $"{dllName}.dll");
                using (var fos = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    var buffer = new byte[stream.Length];

                    stream.Read(buffer, 0, buffer.Length);

                    fos.Write(buffer, 0, buffer.Length);
                    fos.Flush();
                }

                return Assembly.LoadFile(filePath);
            }
        }
        catch (Exception e)
        {
            // Any error, including no matching resource name, is logged, and resolution fails with
            // null.
            _logger.Error(e);
        }

        return null;
    }

    /// <summary>
    /// 杀死前一个进程
    /// </summary>
    private void KillOldProcess()
    {
        // Each kill failure is ignored on its own, so one process that cannot be killed does not
        // stop the others.
        try
        {
            var current = Process.GetCurrentProcess();
            var processesByName = Process.GetProcessesByName(current.ProcessName);
            foreach (var process in processesByName)
                if (process.Id != current.Id)
                    try
                    {
                        process.Kill();
                    }
                    catch
                    {
                    }
        }
        catch
        {
        }
    }

    /// <summary>
    ///     退出
    /// </summary>
    /// <param name="e"></param>
    protected override void OnExit(ExitEventArgs e)
    {
        base.OnExit(e);
        // Releasing before a possible relaunch lets the new instance own the mutex, instead of
        // finding it held and killing itself.
        ReleaseSingleMutex();
        try
        {
            GAHelper.SendGAReportSync(GACategory.CrashRate, GAction.Close, "null");
            NamedPipeClient.Instance.Dispose();
            NamedPipeClientQuery.Instance.Dispose();
            NameClientDiskEnum.Instance.Dispose();
            NamedPipeDiskRepair.Instance.Dispose();
            NamePipeBaseLibrary.Instance.Dispose();

            _logger.Info(MainAssemblyHelper.Title + " exit. ===============================");
            SystemSleepManagement.ResotreSleep();
        }
        finally
        {
            // Runs even when a report or disposal above throws. On restart it starts a new process
            // from the application's location and does not call Environment.Exit; otherwise the
            // process ends with code 0.
            if (AppConfigHelper.Instance.IsRestart == "True")
                Process.Start(ResourceAssembly.Location);
            else
                Environment.Exit(0);
        }
    }

    /// <summary>
    ///    初始化崩溃日志
    /// </summary>
    private void InitBugSplat()
    {
        _logger.Info("Init bugsplat ....");
        CrashReporter.Init("YOUR_BUGSPLAT_DATABASE", "4DDiG Partition Manager", MainAssemblyHelper.Version);
        // ExitOnError set to false keeps the process running after a report, and the app shows its
        // own warning dialog in OnBugSplatCallback.
        CrashReporter.QuietMode = true;
        CrashReporter.ExitOnError = false;
        CrashReporter.exceptionHandled += OnBugSplatCallback;
        // All three handlers pass through IsExistError before handing the exception to
        // CrashReporter on the UI thread.
        DispatcherUnhandledException += OnDispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += OnCurrentDomainUnhandledException;
        TaskScheduler.UnobservedTaskException += OnTaskSchedulerUnobservedTaskException;
        LoggerHelper.WriteMemLog();
        var bitInfo = IntPtr.Size == 4 ? "32-bit process" : "64-bit process";
        _logger.Info(
            $"{MainAssemblyHelper.Title}_{MainAssemblyHelper.Trademark} {MainAssemblyHelper.Version}  windows version:{Environment.OSVersion.Version}  OS bits:{bitInfo} started. ===============================");
    }

    /// <summary>
    /// bugslpat回调
    /// </summary>
    /// <param name="e"></param>
    private void OnBugSplatCallback(Exception e)
    {
        // Each step is best effort. Any exception ends the callback silently, so the later steps,
        // such as attaching logs or showing the dialog, are skipped.
        try
        {
            _logger.Fatal(e);
            SendMemoryBackUp();
            LogMemoryInfo(e);
            GABizHelper.GASendCrash();
            if (e.TargetSite != null) CrashReporter.UserDescription = e.TargetSite.Name;
            LoggerHelper.UploadLogZip(CollectType.BugSplatUp);
            var additionalFiles = new List<string>();
            var logsDir = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Logs");
            if (Directory.Exists(logsDir))
            {
                var files = Directory.GetFiles(logsDir, "*.*", SearchOption.AllDirectories);
                // Keeps files under Logs, subfolders included, last written within 48 hours of
                // now. For example, at 10:00 a file last written two days earlier at 09:00 is
                // dropped.
                additionalFiles = files?.Where(p => new FileInfo(p).LastWriteTime >= DateTime.Now.AddDays(-2)).ToList();
            }

            CrashReporter.AdditionalFiles = additionalFiles;
            DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Error_Tips"),
                LanguageHelper.GetString("Btn_Ok"), null, MessageIcon.Warn);
        }
        catch
        {
        }
    }

    /// <summary>
    /// 是否已经存在相同的异常
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static bool IsExistError(Exception e)
    {
        // Returns true when the exception or its direct inner exception has an HResult already
        // recorded; otherwise it records the new nonzero codes and returns false. Zero is never
        // stored, so an exception whose codes are both 0 is always reported. For example, a first
        // exception with HResult 5 returns false and stores 5, and a later one with inner HResult
        // 5 returns true. The Synchronized attribute serializes calls arriving from several
        // threads.
        if (e == null) return false;
        var exHResult = e.HResult;
        var innerExHResult = e.InnerException != null ? e.InnerException.HResult : 0;
        if ((exHResult != 0 && _errorDic.ContainsKey(exHResult))
            || (innerExHResult != 0 && _errorDic.ContainsKey(innerExHResult)))
            return true;
        if (exHResult != 0 && !_errorDic.ContainsKey(exHResult)) _errorDic.Add(exHResult, string.Empty);
        if (innerExHResult != 0 && !_errorDic.ContainsKey(innerExHResult))
            _errorDic.Add(innerExHResult, string.Empty);
        return false;
    }

    /// <summary>
    /// 全局异常处理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        // Set first, so WPF does not end the application even when the exception is filtered out
        // below.
        e.Handled = true;
        // Exceptions with this COM error code are dropped without logging.
        if (e.Exception is COMException {ErrorCode: -2147221040}) return;
        if (IsExistError(e.Exception)) return;
        // Out-of-memory is only logged and is never sent to the crash reporter.
        if (e.Exception is OutOfMemoryException)
        {
            _logger.Error(e.Exception);
            return;
        }
        // Runs the reporter's handler synchronously on the UI thread.
        DispatcherHelper.SyncRunOnUI(() =>
        {
            CrashReporter.DispatcherUnhandledExceptionHandler(sender, e);
        });
    }

    /// <summary>
    /// App域下线程异常处理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnCurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // Thread aborts are ignored. ExceptionObject may not be an Exception, in which case the as
        // cast gives null, and IsExistError returns false, so it is still reported.
        if (e.ExceptionObject is ThreadAbortException) return;
        if (IsExistError(e.ExceptionObject as Exception)) return;
        DispatcherHelper.SyncRunOnUI(() =>
        {
            CrashReporter.AppDomainUnhandledExceptionHandler(sender, e);
        });
    }

    /// <summary>
    /// 任务线程异常处理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnTaskSchedulerUnobservedTaskException(object sender,
        UnobservedTaskExceptionEventArgs e)
    {
        // Only repeats by HResult are dropped; this method never marks the exception observed.
        if (IsExistError(e.Exception)) return;
        DispatcherHelper.SyncRunOnUI(() =>
        {
            CrashReporter.TaskSchedulerUnobservedTaskExceptionHandler(sender, e);
        });
    }

    /// <summary>
    /// 记录内存日志
    /// </summary>
    /// <param name="ex"></param>
    private static void LogMemoryInfo(Exception ex)
    {
        try
        {
            if (ex == null) return;
            // Out-of-memory is logged at Fatal again here, before the memory snapshot.
            if (ex is OutOfMemoryException) _logger.Fatal(ex);
            LoggerHelper.WriteMemLog();
        }
        catch
        {
        }
    }

    /// <summary>
    ///     发送内存备份信息
    /// </summary>
    private void SendMemoryBackUp()
    {
        try
        {
            //判断是不备份状态crash了，是的话发送相关统计信息
            if (Current.Resources["Locator"] is ViewModelLocator locator &&
                locator.LastMain != null && locator.LastMain.OperateType == OperateType.DataBackup)
            {
                var memoryInfo = Win32Helper.GetMemoryStatus();
                var dic = new Dictionary<string, string>();
                dic.Add("Label1", "FileBackUp");
                dic.Add("Label2",
                    SizeStringHelper.ByteToString(ComputerHelper.GetCurrentProgressMemory(), 0, SizeUnit.B) ?? "");
                dic.Add("Label3", SizeStringHelper.ByteToString(memoryInfo.ullTotalPhys, 0, SizeUnit.B) ?? "");
                dic.Add("Label4", SizeStringHelper.ByteToString(memoryInfo.ullAvailPhys, 0, SizeUnit.B) ?? "");
                dic.Add("Label5", SizeStringHelper.ByteToString(memoryInfo.ullTotalPageFile, 0, SizeUnit.B) ?? "");
                dic.Add("Label6", SizeStringHelper.ByteToString(memoryInfo.ullAvailPageFile, 0, SizeUnit.B) ?? "");
                GAHelper.SendMultiGAReport(GACategory.BackupInformation, GAction.BackUpCrashMemory, dic);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    ///     释放Mutex
    /// </summary>
    private static void ReleaseSingleMutex()
    {
        try
        {
            // Errors are ignored, such as releasing a mutex this thread does not own.
            _singleMutex?.ReleaseMutex();
            _singleMutex?.Dispose();
        }
        catch
        {
        }
    }
}
