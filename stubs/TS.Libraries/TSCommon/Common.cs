// Stand-in for the maker's common library (TSCommon): opens the product web links in the default
// browser. Link addresses come from the settings (see AppSetting); an unset link opens nothing.
using System;
using System.Diagnostics;
using System.Globalization;
using NLog;

namespace TSCommon
{
    /// <summary>
    ///     Product links.
    /// </summary>
    public class Common
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private static readonly Common _instance = new Common();

        /// <summary>
        ///     Language of the links; the language-specific setting is used when there is one.
        /// </summary>
        internal static CultureInfo LinkCulture { get; set; }

        protected Common()
        {
        }

        /// <summary>
        ///     The product links.
        /// </summary>
        public static Common Instance()
        {
            return _instance;
        }

        /// <summary>
        ///     Opens the link in the browser; urlSuffix (e.g. a query string) is appended.
        /// </summary>
        public void JumpLink(ProductLinkType type, string urlSuffix = "")
        {
            string url = GetLink(type);
            if (url == null)
            {
                _logger.Info($"link {type} is not set");
                return;
            }

            OpenUrl(url + urlSuffix);
        }

        /// <summary>
        ///     The official website as shown in the About box (its host name); empty when not set.
        /// </summary>
        public string GetHomeAddressForAboutShow()
        {
            string url = GetLink(ProductLinkType.OfficialWebSite);
            if (url == null)
            {
                return string.Empty;
            }

            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri.Host : url;
        }

        private static string GetLink(ProductLinkType type)
        {
            CultureInfo culture = LinkCulture;
            return (culture == null ? null : AppSetting.Instance().GetValue($"Link.{type}.{culture.Name}"))
                   ?? AppSetting.Instance().GetValue($"Link.{type}");
        }

        /// <summary>
        ///     Opens the address with the default browser; failures are logged.
        /// </summary>
        internal static void OpenUrl(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"open {url} failed");
            }
        }
    }
}
