/*
 * Keeps the language-dependent view state in step with the shared LanguageService. The single
 * instance, created on first access to Instance, subscribes to the service's change event. Init
 * starts the service, and ChangeLanguage forwards a culture to it. Each change updates
 * LanguageInfo, the Arabic and Chinese flags and the font family, and pushes the culture to
 * RenewBuy, __nca5b25da1ca0d18ff8ad9751 and the register resource dictionaries. Finally it
 * re-raises LanguageChanged for the rest of the app. Changes raised before Instance is first read
 * are not seen here.
 */
using System;
using System.Collections.Generic;
using TS.Common.RenewBuy;
using TS.Language;
using TS.MvvmLight;
using NLog;
using TS.Language.Helper;
using TSCommon;
using StringComparer = System.StringComparer;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    public class LanguageHelper : BindBase
    {
        /// <summary>
        /// 是否是阿语
        /// </summary>
        private bool _isArab;

        public bool IsArab
        {
            get { return _isArab; }
            set
            {
                // Raises PropertyChanged only on a real change, so bindings are not refreshed when
                // a language switch keeps the same value.
                if (_isArab != value)
                {
                    _isArab = value;
                    RaisePropertyChanged("IsArab");
                }
            }
        }

        private bool _isChinese;

        public bool IsChinese
        {
            get { return _isChinese; }
            set
            {
                if (_isChinese != value)
                {
                    _isChinese = value;
                    RaisePropertyChanged("IsChinese");
                }
            }
        }

        private FontFamilyType _familyType;

        /// <summary>
        /// 字体类型
        /// </summary>
        public FontFamilyType FamilyType
        {
            get { return _familyType; }
            set
            {
                if (_familyType != value)
                {
                    _familyType = value;
                    RaisePropertyChanged("FamilyType");
                }
            }
        }

        /// <summary>
        /// 语言改变事件
        /// </summary>
        public event EventHandler<LanguageChangedEventArgs> LanguageChanged;


        public LanguageItemInfo LanguageInfo { get; private set; }

        private static LanguageHelper _instance;

        public static LanguageHelper Instance
        {
            get
            {
                // Double-checked locking around the private constructor. _objLock is declared at
                // the end of the class, but as a static initializer it is set before this getter
                // can run.
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new LanguageHelper();
                        }
                    }
                }

                return _instance;
            }
        }

        #region 成员变量

        /// <summary>
        /// Keys compare case-insensitively, so ZHCN and zhcn both give zh-CN. Some short codes
        /// differ from the culture prefix: cz gives cs-CZ, se gives sv-SE and my gives ms-MY.
        /// </summary>
        public readonly Dictionary<string, string> _languageDic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"en", "en-US"},
            {"fr", "fr-FR"},
            {"de", "de-DE"},
            {"ja", "ja-JP"},
            {"pt", "pt-BR"},
            {"ru", "ru-RU"},
            {"es", "es-ES"},
            {"zhcn", "zh-CN"},
            {"zhtw", "zh-TW"},
            {"it", "it-IT"},
            {"ko", "ko-KR"},
            {"ar", "ar-AE"},
            {"tr", "tr-TR"},
            {"nl", "nl-NL"},
            {"id", "id-ID"},
            {"hi", "hi-IN"},
            {"th", "th-TH"},
            {"cz", "cs-CZ"},
            { "se", "sv-SE"},
            {"my", "ms-MY"},
            {"pl","pl-PL"},
            {"vi","vi-VN" },
        };

        #endregion

        private LanguageHelper()
        {
            // Because the handler is attached only here, it runs only for changes raised after
            // Instance has first been read.
            LanguageService.Instance.LanguageChangedEvent += OnLanguageChangedEvent;
        }

        #region 公共方法

        /// <summary>
        /// 初始化语言模式
        /// </summary>
        public void Init()
        {
            var productName = "telriRel Partition Manager";
            LanguageService.Instance.Init(productName, null);
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        /// <param name="language"></param>
        public void ChangeLanguage(LanguageItemInfo language)
        {
            // The state in this class is updated by OnLanguageChangedEvent when the service raises
            // its event, not by this method.
            LanguageService.Instance.ChangeLanguage(language.Culture);
        }

        /// <summary>
        ///     获取语言值
        /// </summary>
        /// <param name="key">键</param>
        /// <returns>语言值</returns>
        public static string GetString(string key)
        {
            return LanguageService.Instance.GetString(key);
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 属性改变
        /// </summary>
        private void OnLanguageChangedEvent(object sender, LanguageChangedEventArgs e)
        {
            try
            {
                LanguageInfo = e.NewValue;
                // The culture name prefix sets the flags: ar-AE sets IsArab, zh-CN and zh-TW set
                // IsChinese, and any other culture clears both.
                IsArab = e.NewValue.Culture.Name.StartsWith("ar", StringComparison.OrdinalIgnoreCase);
                IsChinese = e.NewValue.Culture.Name.StartsWith("zh", StringComparison.OrdinalIgnoreCase);
                RenewBuy.Instance.ChangeLanguage(LanguageService.Instance.RegLanName);
                __nca5b25da1ca0d18ff8ad9751.Instance().ChangedLanguage(e.NewValue.Culture);
                CommonRegister.Helpers.ResourceDictionaryHelper.InitLanguageResource(e.NewValue.Culture);
                // Cultures in neither list, such as tr-TR or pl-PL, keep whatever FamilyType the
                // previous language set.
                switch (e.NewValue.Name)
                {
                    case "en-US":
                    case "es-ES":
                    case "de-DE":
                    case "pt-BR":
                    case "it-IT":
                    case "fr-FR":
                        FamilyType = FontFamilyType.Poppins;
                        break;
                    case "ar-AE":
                    case "ko-KR":
                    case "ru-RU":
                    case "ja-JP":
                    case "zh-CN":
                    case "zh-TW":
                    case "nl-NL":
                    case "cs-CZ":
                        FamilyType = FontFamilyType.MicrosoftYaHei;
                        break;
                }
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex);
            }

            // Outside the try, so listeners still hear of the change even when a step above threw
            // and was logged.
            LanguageChanged?.Invoke(this, e);
        }

        #endregion

        private static readonly object _objLock = new object();
    }
}
