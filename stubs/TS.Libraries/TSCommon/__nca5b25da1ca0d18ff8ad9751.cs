// Stand-in for the maker's common library (TSCommon): the product-info class the program calls by
// this name. It gives the product ids from the settings, opens the product links like Common, and
// follows the interface language for the links.
using System.Globalization;

namespace TSCommon
{
    /// <summary>
    ///     Product ids, links and link language.
    /// </summary>
    public class __nca5b25da1ca0d18ff8ad9751 : Common
    {
        private static readonly __nca5b25da1ca0d18ff8ad9751 _instance = new __nca5b25da1ca0d18ff8ad9751();

        private __nca5b25da1ca0d18ff8ad9751()
        {
        }

        /// <summary>
        ///     The product info.
        /// </summary>
        public static new __nca5b25da1ca0d18ff8ad9751 Instance()
        {
            return _instance;
        }

        /// <summary>
        ///     The product id (setting "PID").
        /// </summary>
        public int GetPID()
        {
            return AppSetting.Instance().GetPID();
        }

        /// <summary>
        ///     The main product id (setting "MainPID", else the product id).
        /// </summary>
        public int GetMainPID()
        {
            return AppSetting.Instance().GetMainPID();
        }

        /// <summary>
        ///     Links opened from now on are those of this language, where set.
        /// </summary>
        public void ChangedLanguage(CultureInfo culture)
        {
            LinkCulture = culture;
        }
    }
}
