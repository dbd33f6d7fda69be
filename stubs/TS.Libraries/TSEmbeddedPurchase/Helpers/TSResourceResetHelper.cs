// Stand-in for the maker's in-app purchase library (TSEmbeddedPurchase.Helpers): the product id the
// purchase dialog would sell.
namespace TSEmbeddedPurchase.Helpers
{
    /// <summary>
    ///     Purchase set-up.
    /// </summary>
    public static class TSResourceResetHelper
    {
        internal static int ProductMinPid { get; private set; }

        public static void SetProductMinPid(int pid)
        {
            ProductMinPid = pid;
        }
    }
}
