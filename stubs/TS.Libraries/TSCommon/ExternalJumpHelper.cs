// Stand-in for the maker's common library (TSCommon): opens the order page (setting "OrderUrl") in
// the default browser; nothing opens when it is not set.
using NLog;

namespace TSCommon
{
    /// <summary>
    ///     Jumps to the web shop.
    /// </summary>
    public static class ExternalJumpHelper
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        ///     Opens the order page; label names the place the user came from, for the log.
        /// </summary>
        public static void OpenOrder(string label)
        {
            string url = AppSetting.Instance().GetValue("OrderUrl");
            _logger.Info($"open order from {label}");
            if (url != null)
            {
                Common.OpenUrl(url);
            }
        }
    }
}
