using TSCommon;
using TSEmbeddedPurchase.Helpers;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Hooks the program up to the in-app purchase library of the NXZ build and reports its state
    /// for the GA dimensions.
    /// </summary>
    public static class EmbeddedPurchaseHelper
    {
        /// <summary>
        /// The user has paid through the in-app purchase; false until the library reports a
        /// purchase.
        /// </summary>
        public static bool IsBuyVersion { get; private set; }

        /// <summary>
        /// The purchase library has this computer's product information (its PID).
        /// </summary>
        public static bool IsComputerInformation { get; private set; }

        /// <summary>
        /// Gives the library the product id and listens for a completed purchase.
        /// </summary>
        public static void Init()
        {
            TSResourceResetHelper.SetProductMinPid(AppSetting.Instance().GetPID());
            IsComputerInformation = true;
            TSChinesePurchaseInitHelper.UserRegisterSuccesFunc += () => IsBuyVersion = true;
        }
    }
}
