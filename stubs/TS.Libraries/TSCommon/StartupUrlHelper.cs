// Stand-in for the maker's common library (TSCommon): the check, at start, of whether a link page
// is due. The stand-in knows of no due page and answers None.
namespace TSCommon
{
    /// <summary>
    ///     The link page due at start.
    /// </summary>
    public enum StartupUrl
    {
        None,
        CompatibilityNotArrow,
        ChannelNotArrow
    }

    /// <summary>
    ///     Start-up link check.
    /// </summary>
    public static class StartupUrlHelper
    {
        /// <summary>
        ///     The page to open at start; always None here (the three strings are not used).
        /// </summary>
        public static StartupUrl CheckOnStart(int mainPid, string arg1, string arg2, string arg3)
        {
            return StartupUrl.None;
        }
    }
}
