// Stand-in for the maker's language library (TS.Language): keeps the list of interface languages
// the program supports, the current one, and its strings. The strings of a language are read from
// a plain per-language file "<culture name>.json" (one JSON object of key/text pairs) in the
// language folder, by default "Languages" next to the program. A key the current language's file
// lacks reads as its en-US text, and a key with no text at all reads as itself.
// The chosen language is remembered per user (a "language" file holding the culture name, in the
// program's folder under the local application data) and preferred by the next Init.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using NLog;

namespace TS.Language
{
    /// <summary>
    ///     The language service singleton.
    /// </summary>
    public class LanguageService
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        ///     The languages the program supports: culture name and short registry name (the same
        ///     pairs as the program's LanguageHelper).
        /// </summary>
        private static readonly string[,] _supported =
        {
            { "en-US", "en" }, { "fr-FR", "fr" }, { "de-DE", "de" }, { "ja-JP", "ja" }, { "pt-BR", "pt" },
            { "ru-RU", "ru" }, { "es-ES", "es" }, { "zh-CN", "zhcn" }, { "zh-TW", "zhtw" }, { "it-IT", "it" },
            { "ko-KR", "ko" }, { "ar-AE", "ar" }, { "tr-TR", "tr" }, { "nl-NL", "nl" }, { "id-ID", "id" },
            { "hi-IN", "hi" }, { "th-TH", "th" }, { "cs-CZ", "cz" }, { "sv-SE", "se" }, { "ms-MY", "my" },
            { "pl-PL", "pl" }, { "vi-VN", "vi" },
        };

        private static readonly LanguageService _instance = new LanguageService();

        private readonly List<LanguageItemInfo> _languages = new List<LanguageItemInfo>();
        private Dictionary<string, string> _strings = new Dictionary<string, string>();
        private Dictionary<string, string> _fallback = new Dictionary<string, string>();
        private string _resourceFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
        private string _choiceFile;

        /// <summary>
        ///     The service.
        /// </summary>
        public static LanguageService Instance => _instance;

        private LanguageService()
        {
            for (int i = 0; i < _supported.GetLength(0); i++)
            {
                _languages.Add(new LanguageItemInfo(_supported[i, 0], _supported[i, 1]));
            }
        }

        /// <summary>
        ///     Raised after the current language has changed (and once by Init).
        /// </summary>
        public event EventHandler<LanguageChangedEventArgs> LanguageChangedEvent;

        /// <summary>
        ///     The supported languages.
        /// </summary>
        public IEnumerable<LanguageItemInfo> Languages => _languages;

        /// <summary>
        ///     The language in use; one of the items of Languages.
        /// </summary>
        public LanguageItemInfo CurrentLanguage { get; private set; }

        /// <summary>
        ///     The short registry name of the current language, e.g. "en".
        /// </summary>
        public string RegLanName => CurrentLanguage?.RegLanName;

        /// <summary>
        ///     Picks the starting language: the one the user chose last, else the user's interface
        ///     culture (English when it is not supported); loads its strings and raises LanguageChangedEvent.
        /// </summary>
        /// <param name="productName">Name of the program, for the log.</param>
        /// <param name="resourceFolder">Folder of the language files; null for "Languages" next to the program.</param>
        public void Init(string productName, string resourceFolder)
        {
            _resourceFolder = resourceFolder ?? _resourceFolder;
            _choiceFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), productName, "language");
            _logger.Info($"language init for {productName}, folder {_resourceFolder}");
            string chosen = File.Exists(_choiceFile) ? File.ReadAllText(_choiceFile).Trim() : null;
            _fallback = LoadStrings(_languages[0]);
            Apply(_languages.FirstOrDefault(p => p.Name == chosen) ?? Find(CultureInfo.CurrentUICulture) ?? _languages[0]);
        }

        /// <summary>
        ///     Makes the supported language of the given culture current, remembers it and raises
        ///     LanguageChangedEvent; an unsupported culture or the current one changes nothing.
        /// </summary>
        public void ChangeLanguage(CultureInfo culture)
        {
            LanguageItemInfo item = culture == null ? null : Find(culture);
            if (item == null || item == CurrentLanguage)
            {
                return;
            }

            Apply(item);
            if (_choiceFile != null)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_choiceFile));
                    File.WriteAllText(_choiceFile, item.Name);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, $"language choice not saved to {_choiceFile}");
                }
            }
        }

        /// <summary>
        ///     The text of the key in the current language, else in en-US, else the key itself.
        /// </summary>
        public string GetString(string key)
        {
            if (key != null && (_strings.TryGetValue(key, out string value) || _fallback.TryGetValue(key, out value)) && value != null)
            {
                return value;
            }

            return key;
        }

        /// <summary>
        ///     The supported language of the culture: same name first, then same language.
        /// </summary>
        private LanguageItemInfo Find(CultureInfo culture)
        {
            return _languages.FirstOrDefault(p => string.Equals(p.Name, culture.Name, StringComparison.OrdinalIgnoreCase))
                   ?? _languages.FirstOrDefault(p => p.Culture.TwoLetterISOLanguageName == culture.TwoLetterISOLanguageName);
        }

        private void Apply(LanguageItemInfo item)
        {
            _strings = LoadStrings(item);
            CurrentLanguage = item;
            LanguageChangedEvent?.Invoke(this, new LanguageChangedEventArgs(item));
        }

        private Dictionary<string, string> LoadStrings(LanguageItemInfo item)
        {
            string path = Path.Combine(_resourceFolder, item.Name + ".json");
            try
            {
                if (File.Exists(path))
                {
                    return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                           ?? new Dictionary<string, string>();
                }

                _logger.Info($"language file {path} not found, en-US text is shown");
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"language file {path} unreadable");
            }

            return new Dictionary<string, string>();
        }
    }
}
