// Stand-in for the maker's registration library (CommonRegister.Helpers): the look, language,
// product info and logger the program gives the register window. The stand-in has no window, so
// there is nothing to set up and each call changes nothing.
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Media;
using TS.Base;
using CommonRegister.Models;

namespace CommonRegister.Helpers
{
    /// <summary>
    ///     Set-up of the register window.
    /// </summary>
    public static class ResourceDictionaryHelper
    {
        /// <summary>
        ///     Language of the register window.
        /// </summary>
        public static void InitLanguageResource(CultureInfo culture)
        {
        }

        /// <summary>
        ///     Product shown in the register window.
        /// </summary>
        public static void InitProductInfo(ProductInfo productInfo)
        {
        }

        /// <summary>
        ///     Image of a successful registration.
        /// </summary>
        public static void SetSuccessImagePath(string path)
        {
        }

        /// <summary>
        ///     Image of a failed registration.
        /// </summary>
        public static void SetErrorImagePath(string path)
        {
        }

        /// <summary>
        ///     Border of the focused input box.
        /// </summary>
        public static void SetFocusBorderBrush(Brush brush)
        {
        }

        /// <summary>
        ///     Colour of the links.
        /// </summary>
        public static void SetLinkBrush(Brush brush)
        {
        }

        /// <summary>
        ///     Logger of the register window.
        /// </summary>
        public static void InitLogger(ILogBase logger)
        {
        }

        /// <summary>
        ///     Banner beside the log-on form.
        /// </summary>
        public static void SetLogonBanner(Grid banner)
        {
        }
    }
}
