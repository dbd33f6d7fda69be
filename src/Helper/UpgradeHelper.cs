using NLog;
using TSCommon;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Software update checks. Downloading and installing a new version is the separate
    /// updater's work (it tells MainWindowVM before it restarts the program); this program only
    /// offers the way to the current version.
    /// </summary>
    public static class UpgradeHelper
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Logs the running version, the one later checks compare against.
        /// </summary>
        public static void Init()
        {
            _logger.Info($"current version {MainAssemblyHelper.Version}");
        }

        /// <summary>
        /// Check at start-up. It must not open anything unasked, and finding a newer version is
        /// left to the updater, so it only logs.
        /// </summary>
        public static void CheckUpdateWithAutoCheck()
        {
            _logger.Info($"automatic update check is left to the updater, version {MainAssemblyHelper.Version}");
        }

        /// <summary>
        /// Check asked for from the menu: opens the product's web site, where the current version
        /// is offered.
        /// </summary>
        public static void CheckUpdateWithMenu()
        {
            __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.OfficialWebSite, string.Empty);
        }
    }
}
