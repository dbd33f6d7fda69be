// Stand-in for the maker's in-app purchase library (TSEmbeddedPurchase.Helpers): the purchase
// dialog. The stand-in sells nothing: it shows no dialog and the product stays unpaid.
using NLog;

namespace TSEmbeddedPurchase.Helpers
{
    /// <summary>
    ///     Purchase dialog.
    /// </summary>
    public static class TSChinesePurchaseBaseHelper
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        ///     Shows nothing; the answer is always unpaid.
        /// </summary>
        public static void ShowPurchaseDialog()
        {
            _logger.Warn("purchase dialog is not available; the product stays unpaid");
        }
    }
}
