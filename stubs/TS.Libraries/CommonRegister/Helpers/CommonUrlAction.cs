// Stand-in for the maker's registration library (CommonRegister.Helpers): the callbacks the register
// window raises (links, purchase, analytics, state changes). The stand-in has no register window, so
// nothing raises them.
using System;
using DllWrapper.Register;
using CommonRegister.ViewModels;

namespace CommonRegister.Helpers
{
    /// <summary>
    ///     Register window callbacks.
    /// </summary>
    public static class CommonUrlAction
    {
        public static event Action<object> BuyProductAction;

        public static event Action CustomerCenterAction;

        public static event Action SupportAction;

        public static event Action OrderFAQAction;

        public static event Action RegisterQueryAction;

        public static event Action ThanksRegisterAction;

        public static event Action UnRegisterSuccessAction;

        /// <summary>
        ///     Open an address in the browser.
        /// </summary>
        public static event Action<string> OpenBrowserAction;

        /// <summary>
        ///     Analytics event: category, action, label.
        /// </summary>
        public static event Action<string, string, string> GACollectAction;

        /// <summary>
        ///     Result of a register attempt, with the user's info.
        /// </summary>
        public static event Action<RegisterResult, RegisterInfoModel> RegisterStateChangedAction;
    }
}
