/*
 * Checks four things: the interface language switch, the shipped English message text, integer
 * settings read with a fallback default, and a log upload refused when its attachment is missing.
 * The language tests drive the process-wide LanguageHelper and LanguageService singletons, so this
 * class shares the "Interface language" collection with MainWindowTests, which keeps the two from
 * running at once. The settings tests build an AppConfigHelper without its constructor and point
 * its private _config field at a temporary file, so the host's own settings file is never read or
 * written.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TS.Language;
using TS.Language.Helper;
using WindowsPartitionManager.Helper;
using Xunit;

namespace WindowsPartitionManager.Tests
{
    /// <summary>
    /// The start's foundation: the interface language and the program's settings file.
    /// </summary>
    [Collection("Interface language")]
    public class FoundationTests
    {
        /// <summary>
        /// Each case first switches to "before", so the tested switch starts from a known language
        /// other than the target. For example, moving from en-US to ar-AE expects MicrosoftYaHei
        /// with IsArab true and IsChinese false.
        /// </summary>
        [Theory]
        [InlineData("en-US", "zh-CN", FontFamilyType.Poppins, false, false)]
        [InlineData("ar-AE", "en-US", FontFamilyType.MicrosoftYaHei, true, false)]
        [InlineData("zh-TW", "en-US", FontFamilyType.MicrosoftYaHei, false, true)]
        [InlineData("cs-CZ", "en-US", FontFamilyType.MicrosoftYaHei, false, false)]
        [InlineData("tr-TR", "zh-CN", FontFamilyType.MicrosoftYaHei, false, false)]
        public void LanguageChangeSetsTheFontAndScriptFlagsAndTellsListeners(string culture, string before, FontFamilyType font, bool isArab, bool isChinese)
        {
            LanguageHelper helper = LanguageHelper.Instance;
            helper.ChangeLanguage(Language(before));
            LanguageItemInfo told = null;
            EventHandler<LanguageChangedEventArgs> listener = (s, e) => told = e.NewValue;
            helper.LanguageChanged += listener;
            try
            {
                helper.ChangeLanguage(Language(culture));
            }
            finally
            {
                // The listener is removed in finally, so a failing switch cannot leave it attached
                // to the singleton for later tests.
                helper.LanguageChanged -= listener;
            }

            // Same rather than Equal: the event must carry the very LanguageItemInfo instance held
            // in LanguageService's list.
            Assert.Same(Language(culture), told);
            Assert.Same(told, helper.LanguageInfo);
            Assert.Equal((font, isArab, isChinese), (helper.FamilyType, helper.IsArab, helper.IsChinese));
        }

        [Fact]
        public void MessagesShowTheShippedEnglishTextWithTheirValuesInAnyLanguage()
        {
            LanguageHelper.Instance.Init();
            LanguageHelper.Instance.ChangeLanguage(Language("cs-CZ"));

            // The expected sentence is English with MainAssemblyHelper.Title in front, even though
            // Czech is current.
            Assert.Equal(MainAssemblyHelper.Title + " found disks that are at risk. Back up their data as soon as possible.", new Dialogs.DiskRiskTipVM().Title);
        }

        /// <summary>
        /// The file always stores the key "Level". "7" reads as 7, while "abc", a blank value and
        /// an absent key each give the default -1.
        /// </summary>
        [Theory]
        [InlineData("Level", "7", 7)]
        [InlineData("Level", "abc", -1)]
        [InlineData("Level", " ", -1)]
        [InlineData("Missing", "7", -1)]
        public void SettingsReadFallsBackToTheDefaultWhenMissingBlankOrUnreadable(string key, string stored, int expected)
        {
            WithSettings("Level", stored, config => Assert.Equal(expected, config.GetAppSettingValue(key, -1)));
        }

        [Fact]
        public void LogUploadRefusesAnAttachedFileThatIsMissing()
        {
            // A fresh GUID name under the temp folder makes sure the attached file does not exist.
            Assert.False(LoggerHelper.UploadCollectLog(CollectType.DiskInfoIsNull, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip")));
        }

        private static LanguageItemInfo Language(string name)
        {
            return LanguageService.Instance.Languages.Single(p => p.Name == name);
        }

        /// <summary>
        /// An AppConfigHelper over a settings file of its own in a temporary folder (the singleton
        /// works on the host's .config next to the executable).
        /// </summary>
        private static void WithSettings(string key, string value, Action<AppConfigHelper> test)
        {
            string folder = Path.Combine(Path.GetTempPath(), "wpm-settings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string path = Path.Combine(folder, "app.config");
                // The value goes into the XML unescaped, so test values must not contain quotes or
                // angle brackets.
                File.WriteAllText(path, $"<?xml version=\"1.0\"?><configuration><appSettings><add key=\"{key}\" value=\"{value}\"/></appSettings></configuration>");
                test(Open(path));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private static AppConfigHelper Open(string path)
        {
            // The helper's constructor is skipped, so its only state is the _config set on the
            // next line, mapped to the temporary file.
            AppConfigHelper config = (AppConfigHelper)RuntimeHelpers.GetUninitializedObject(typeof(AppConfigHelper));
            ConfigField.SetValue(config, ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap() { ExeConfigFilename = path }, ConfigurationUserLevel.None));
            return config;
        }

        private static string ConfigPath(AppConfigHelper config)
        {
            return ((System.Configuration.Configuration)ConfigField.GetValue(config)).FilePath;
        }

        /// <summary>
        /// Looked up once by name. If the field is renamed, this is null and Open fails with an
        /// exception.
        /// </summary>
        private static readonly FieldInfo ConfigField = typeof(AppConfigHelper).GetField("_config", BindingFlags.NonPublic | BindingFlags.Instance);
    }
}
