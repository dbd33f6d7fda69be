// Stand-in for the maker's in-app purchase library (TSEmbeddedPurchase.Helpers): the product id the
// purchase dialog would sell. The stand-in sells nothing, so it keeps no product id.
namespace TSEmbeddedPurchase.Helpers
{
    /// <summary>
    ///     Purchase set-up.
    /// </summary>
    public static class TSResourceResetHelper
    {
        /// <summary>
        ///     Names the product the purchase dialog sells.
        /// </summary>
        public static void SetProductMinPid(int pid)
        {
        }
    }
}
