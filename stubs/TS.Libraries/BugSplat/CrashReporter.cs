// Stand-in for the crash reporter library (no package of it is served): it sends nothing over the
// network. It writes each unhandled exception to the NLog log with the report details the program
// set, raises exceptionHandled, and marks the exception handled unless ExitOnError is set.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Threading;
using NLog;

namespace BugSplat
{
    /// <summary>
    ///     Crash reporter.
    /// </summary>
    public static class CrashReporter
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private static string _database;
        private static string _application;
        private static string _version;

        /// <summary>
        ///     Raised for each reported exception, before it is logged.
        /// </summary>
        public static event Action<Exception> exceptionHandled;

        /// <summary>
        ///     Report without asking the user (no dialog either way here).
        /// </summary>
        public static bool QuietMode { get; set; }

        /// <summary>
        ///     Leave the exception unhandled, so the program ends.
        /// </summary>
        public static bool ExitOnError { get; set; }

        /// <summary>
        ///     The user's description of the crash (written to the log).
        /// </summary>
        public static string UserDescription { get; set; }

        /// <summary>
        ///     Files that go with the report (named in the log).
        /// </summary>
        public static List<string> AdditionalFiles { get; set; }

        /// <summary>
        ///     Names the report database, application and version (written to the log).
        /// </summary>
        public static void Init(string database, string application, string version)
        {
            _database = database;
            _application = application;
            _version = version;
        }

        /// <summary>
        ///     Reports an exception of the UI thread; handled unless ExitOnError is set.
        /// </summary>
        public static void DispatcherUnhandledExceptionHandler(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Report(e.Exception);
            e.Handled = !ExitOnError;
        }

        /// <summary>
        ///     Reports an exception no thread caught.
        /// </summary>
        public static void AppDomainUnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            // An AppDomain exception cannot be marked handled.
            Report(e.ExceptionObject as Exception);
        }

        /// <summary>
        ///     Reports an unobserved task exception; observed unless ExitOnError is set.
        /// </summary>
        public static void TaskSchedulerUnobservedTaskExceptionHandler(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Report(e.Exception);
            if (!ExitOnError)
            {
                e.SetObserved();
            }
        }

        /// <summary>
        ///     Raises exceptionHandled and logs the report; nothing is sent.
        /// </summary>
        private static void Report(Exception exception)
        {
            exceptionHandled?.Invoke(exception);
            string files = AdditionalFiles == null ? string.Empty : string.Join(", ", AdditionalFiles);
            _logger.Fatal(exception, $"crash report ({_database}/{_application} {_version}, not sent): {UserDescription} files: {files}");
        }
    }
}
