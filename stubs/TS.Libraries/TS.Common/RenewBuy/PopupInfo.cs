// Stand-in for the maker's common library (TS.Common.RenewBuy): what a renewal reminder reports
// about its pop-up.
namespace TS.Common.RenewBuy
{
    /// <summary>
    ///     State of the reminder pop-up.
    /// </summary>
    public enum PopupStatus
    {
        Popup,
        Update,
        Cancel
    }

    /// <summary>
    ///     What opened the reminder pop-up.
    /// </summary>
    public enum PopupSource
    {
        Auto,
        Manual
    }

    /// <summary>
    ///     One report of the reminder pop-up.
    /// </summary>
    public class PopupInfo
    {
        /// <summary>
        ///     What happened to the pop-up.
        /// </summary>
        public PopupStatus Status { get; set; }

        /// <summary>
        ///     What opened the pop-up.
        /// </summary>
        public PopupSource Source { get; set; }

        /// <summary>
        ///     The show count the reminder reports with the status.
        /// </summary>
        public int ShowCount { get; set; }
    }
}
