using System;
using System.Diagnostics;
using NLog;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Opens web pages in the default browser.
    /// </summary>
    public static class WebSiteHelper
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Opens the address; failures are logged.
        /// </summary>
        public static void OpenWebSite(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"open {url}");
            }
        }
    }
}
