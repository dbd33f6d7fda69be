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
        /// <summary>
        ///     The user asked to buy.
        /// </summary>
        public static event Action<object> BuyProductAction;

        /// <summary>
        ///     The user asked for the customer center.
        /// </summary>
        public static event Action CustomerCenterAction;

        /// <summary>
        ///     The user asked for support.
        /// </summary>
        public static event Action SupportAction;

        /// <summary>
        ///     The user asked for the order FAQ.
        /// </summary>
        public static event Action OrderFAQAction;

        /// <summary>
        ///     The user asked to look up a registration.
        /// </summary>
        public static event Action RegisterQueryAction;

        /// <summary>
        ///     The user followed the link shown after registering.
        /// </summary>
        public static event Action ThanksRegisterAction;

        /// <summary>
        ///     The registration was removed.
        /// </summary>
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
