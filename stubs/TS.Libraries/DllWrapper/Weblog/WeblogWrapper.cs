// Stand-in for the maker's native analytics wrapper (DllWrapper.Weblog): usage reports. The
// stand-in sends nothing anywhere and returns at once; each report is only written to the trace log.
using System.Collections.Generic;
using NLog;

namespace DllWrapper.Weblog
{
    /// <summary>
    ///     Usage reports (not sent).
    /// </summary>
    public class WeblogWrapper
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private static readonly WeblogWrapper _instance = new WeblogWrapper();

        private WeblogWrapper()
        {
        }

        /// <summary>
        ///     The reporter.
        /// </summary>
        public static WeblogWrapper Instance()
        {
            return _instance;
        }

        /// <summary>
        ///     Would queue one event report; only traces it.
        /// </summary>
        public void GAReportAsyn(int pid, string category, string action, string label, string dimension, string mail)
        {
            Trace(category, action, label);
        }

        /// <summary>
        ///     Would queue one event report to the given measurement; only traces it.
        /// </summary>
        public void GAReportAsyn(string measurementId, int pid, string category, string action, string label, string dimension, string mail)
        {
            Trace(category, action, label);
        }

        /// <summary>
        ///     Would send one event report and wait; only traces it.
        /// </summary>
        public void GAReport(int pid, string category, string action, string label, string dimension, string mail)
        {
            Trace(category, action, label);
        }

        /// <summary>
        ///     Would send one event report to the given measurement and wait; only traces it.
        /// </summary>
        public void GAReport(string measurementId, int pid, string category, string action, string label, string dimension, string mail)
        {
            Trace(category, action, label);
        }

        /// <summary>
        ///     Would queue one event report with several labels; only traces it.
        /// </summary>
        public void MultiLabelGAReportAsyn(int pid, string category, string action, Dictionary<string, string> labels, string dimension, string mail)
        {
            Trace(category, action, labels == null ? null : string.Join(",", labels));
        }

        /// <summary>
        ///     Writes the report to the trace log.
        /// </summary>
        private static void Trace(string category, string action, string label)
        {
            _logger.Trace($"report not sent: {category}/{action}/{label}");
        }
    }
}
