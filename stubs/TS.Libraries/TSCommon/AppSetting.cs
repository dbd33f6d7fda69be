// Stand-in for the maker's common library (TSCommon): the product settings. They are read from the
// appSettings section of the program's config file; nothing is built in. Keys used by the
// stand-ins:
//   PID, MainPID                         product ids (numbers; MainPID defaults to PID)
//   Link.<ProductLinkType>[.<culture>]   web links (the culture-specific key wins)
//   OrderUrl                             the order page
//   AccountCnDomain, AccountOutsideDomain  account server domains
//   UninstallerRegistryKey               HKLM key of the program's uninstall entry
using System.Configuration;

namespace TSCommon
{
    /// <summary>
    ///     The product settings singleton.
    /// </summary>
    public class AppSetting
    {
        private static readonly AppSetting _instance = new AppSetting();

        private AppSetting()
        {
        }

        /// <summary>
        ///     The settings.
        /// </summary>
        public static AppSetting Instance()
        {
            return _instance;
        }

        /// <summary>
        ///     The product id; 0 when not set.
        /// </summary>
        public int GetPID()
        {
            return int.TryParse(GetValue("PID"), out int pid) ? pid : 0;
        }

        /// <summary>
        ///     The main product id; the product id when not set.
        /// </summary>
        internal int GetMainPID()
        {
            return int.TryParse(GetValue("MainPID"), out int pid) ? pid : GetPID();
        }

        /// <summary>
        ///     A setting; null when not set.
        /// </summary>
        internal string GetValue(string key)
        {
            string value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
        }
    }
}
