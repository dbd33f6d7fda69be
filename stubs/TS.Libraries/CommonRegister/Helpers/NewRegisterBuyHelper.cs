// Stand-in for the maker's registration library (CommonRegister.Helpers): the registration state
// and the register window. The stand-in is never registered: it has no register window (showing it
// is refused and changes nothing), and only a test's own call can set the state.
using NLog;
using TSCommon;
using CommonRegister.ViewModels;

namespace CommonRegister.Helpers
{
    /// <summary>
    ///     Registration state and register window.
    /// </summary>
    public static class NewRegisterBuyHelper
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        ///     Whether the product is registered; false.
        /// </summary>
        public static bool IsRegisted { get; private set; }

        /// <summary>
        ///     The registered user; none, as nobody registers here.
        /// </summary>
        public static RegisterInfoModel UserInfo => null;

        /// <summary>
        ///     The account server domain in use.
        /// </summary>
        public static string AccountDomain { get; set; }

        /// <summary>
        ///     Account server domain for the Chinese build (setting "AccountCnDomain").
        /// </summary>
        public static string CnDomain => AppSetting.Instance().GetValue("AccountCnDomain");

        /// <summary>
        ///     Account server domain for the other builds (setting "AccountOutsideDomain").
        /// </summary>
        public static string OutsideDomain => AppSetting.Instance().GetValue("AccountOutsideDomain");

        /// <summary>
        ///     Refused: there is no register window; nothing is shown and the state stays unregistered.
        /// </summary>
        public static void ShowRegister()
        {
            _logger.Warn("register window is not available; the product stays unregistered");
        }

        /// <summary>
        ///     Closes the register window; none is ever open.
        /// </summary>
        public static void CloseRegisterWin()
        {
        }

        /// <summary>
        ///     Test-only: sets the registration state.
        /// </summary>
        internal static void SetRegisteredForTest(bool isRegistered)
        {
            IsRegisted = isRegistered;
        }
    }
}
