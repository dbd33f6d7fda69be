// Stand-in for the maker's language library (TS.Language): the argument of its language-changed event.
using System;

namespace TS.Language
{
    /// <summary>
    ///     Carries the language that has just become current.
    /// </summary>
    public class LanguageChangedEventArgs : EventArgs
    {
        internal LanguageChangedEventArgs(LanguageItemInfo newValue)
        {
            NewValue = newValue;
        }

        /// <summary>
        ///     The language now in use.
        /// </summary>
        public LanguageItemInfo NewValue { get; }
    }
}
