// Stand-in for the maker's language library (TS.Language): one interface language the program
// offers, named by its culture (e.g. "en-US") and by the short registry name used in reports.
using System.Globalization;

namespace TS.Language
{
    /// <summary>
    ///     One supported interface language. The service hands out one instance per language, so
    ///     callers may compare items by reference.
    /// </summary>
    public class LanguageItemInfo
    {
        internal LanguageItemInfo(string cultureName, string regLanName)
        {
            Culture = new CultureInfo(cultureName);
            RegLanName = regLanName;
        }

        /// <summary>
        ///     The culture of this language.
        /// </summary>
        public CultureInfo Culture { get; }

        /// <summary>
        ///     The culture name, e.g. "en-US".
        /// </summary>
        public string Name => Culture.Name;

        /// <summary>
        ///     The short registry name of this language, e.g. "en" or "zhcn".
        /// </summary>
        internal string RegLanName { get; }
    }
}
