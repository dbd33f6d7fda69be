// Stand-in for the maker's registration library (CommonRegister.Helpers): the look, language,
// product info and logger the program gives the register window. The stand-in has no window; it
// keeps the values, and writes its own messages through the given logger.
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
        internal static CultureInfo Language { get; private set; }

        internal static ProductInfo Product { get; private set; }

        internal static string SuccessImagePath { get; private set; }

        internal static string ErrorImagePath { get; private set; }

        internal static Brush FocusBorderBrush { get; private set; }

        internal static Brush LinkBrush { get; private set; }

        internal static ILogBase Logger { get; private set; }

        internal static Grid LogonBanner { get; private set; }

        public static void InitLanguageResource(CultureInfo culture)
        {
            Language = culture;
        }

        public static void InitProductInfo(ProductInfo productInfo)
        {
            Product = productInfo;
        }

        public static void SetSuccessImagePath(string path)
        {
            SuccessImagePath = path;
        }

        public static void SetErrorImagePath(string path)
        {
            ErrorImagePath = path;
        }

        public static void SetFocusBorderBrush(Brush brush)
        {
            FocusBorderBrush = brush;
        }

        public static void SetLinkBrush(Brush brush)
        {
            LinkBrush = brush;
        }

        public static void InitLogger(ILogBase logger)
        {
            Logger = logger;
        }

        public static void SetLogonBanner(Grid banner)
        {
            LogonBanner = banner;
        }
    }
}
