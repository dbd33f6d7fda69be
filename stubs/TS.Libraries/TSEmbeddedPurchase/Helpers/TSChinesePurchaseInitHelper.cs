// Stand-in for the maker's in-app purchase library (TSEmbeddedPurchase.Helpers): the callback for a
// completed purchase. The stand-in sells nothing, so it never raises it.
using System;

namespace TSEmbeddedPurchase.Helpers
{
    /// <summary>
    ///     Purchase callbacks.
    /// </summary>
    public static class TSChinesePurchaseInitHelper
    {
        /// <summary>
        ///     Raised after the user has paid and been registered.
        /// </summary>
        public static event Action UserRegisterSuccesFunc;
    }
}
