// Stand-in for the maker's common library (TS.Common.RenewBuy): the renewal reminder. The stand-in
// shows no reminder, so it has nothing to switch to another language.
namespace TS.Common.RenewBuy
{
    /// <summary>
    ///     The renewal reminder singleton.
    /// </summary>
    public class RenewBuy
    {
        private static readonly RenewBuy _instance = new RenewBuy();

        private RenewBuy()
        {
        }

        /// <summary>
        ///     The reminder.
        /// </summary>
        public static RenewBuy Instance => _instance;

        /// <summary>
        ///     Switches the reminder to the language of the short registry name (e.g. "en").
        /// </summary>
        public void ChangeLanguage(string regLanName)
        {
        }
    }
}
