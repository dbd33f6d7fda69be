// Stand-in for the maker's common library (TS.Common.Helper): the feedback dialog. The maker's
// dialog is not available; the stand-in shows nothing and logs the request.
using NLog;

namespace TS.Common.Helper
{
    /// <summary>
    ///     Feedback dialog.
    /// </summary>
    public static class FeedBackCommonHeplers
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        ///     Prepares the dialog's look; nothing to prepare here.
        /// </summary>
        public static void FeedBackInitTheme()
        {
        }

        /// <summary>
        ///     Would show the feedback dialog; shows nothing.
        /// </summary>
        public static void ShowFeedBackDialog()
        {
            _logger.Info("feedback dialog is not available");
        }
    }
}
