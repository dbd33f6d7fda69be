// Stand-in for the maker's common library (TS.Common.RenewBuy): the renewal reminder. The stand-in
// shows no reminder; it only keeps the interface language the reminder would use.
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

        public static RenewBuy Instance => _instance;

        /// <summary>
        ///     Short registry name of the reminder's language (e.g. "en").
        /// </summary>
        internal string Language { get; private set; }

        /// <summary>
        ///     Switches the reminder's language.
        /// </summary>
        public void ChangeLanguage(string regLanName)
        {
            Language = regLanName;
        }
    }
}
