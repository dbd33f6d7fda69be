/*
 * Builds analytics events for a GA4 property and sends them through WeblogWrapper. The static
 * constructor first resolves Channel from the trademark and detects the OS name and bitness. It
 * then calls UpdateDimension, which caches Pid, Mail, IsRegisterd and a custom-dimension query
 * string. The static Send methods attach those cached values to each event, so UpdateDimension
 * must run again after registration or language changes, or later events carry stale values. The
 * instance overloads, reached through the lazily created Instance, either reuse the cached values
 * or build their own ten-dimension string.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security;
using TS.Base;
using TSCommon;
using CommonRegister.Helpers;
using DllWrapper.Weblog;
using NLog;
using CommonRegister;
using TS.Common;
using TS.Language;
namespace WindowsPartitionManager.Helper {
    public class GAHelper : IGABase {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Bitness of the running process, not of the OS: a 32-bit build on 64-bit Windows gives 32
        /// here, while SystemAndBits reports X64. UpdateGAInfo puts it in its label.
        /// </summary>
        private static readonly int _sysBit = Environment.Is64BitProcess ? 64 : 32;

        private static readonly object _objLock = new object();

        private static GAHelper _instance;

        public static readonly string AppId = "YOUR_GA4_MEASUREMENT_ID";
        public static readonly string AppName = MainAssemblyHelper.Title;
        /// <summary>
        /// Major.minor.build of the entry assembly, e.g. 1.2.3. Static field initializers run
        /// before the static constructor body, so this is already set when UpdateDimension reads
        /// it.
        /// </summary>
        public static readonly string Version = Assembly.GetEntryAssembly().GetName().Version.ToString(3);
        public static readonly string Channel = string.Empty;

        /// <summary>
        /// GA4 上报类
        /// </summary>
        public static GAHelper Instance {
            get {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating one.
                if (_instance == null) {
                    lock (_objLock) {
                        if (_instance == null) {
                            _instance = new GAHelper();
                        }
                    }
                }

                return _instance;
            }
        }

        public static bool IsRegisterd { get; private set; }

        /// <summary>
        /// 直接给弹窗上报用
        /// </summary>
        public static string Dimension { get; private set; }

        public static string Mail { get; private set; }

        public static int Pid { get; private set; }

        public static string SystemAndBits { get; private set; }


        static GAHelper() {
            Channel = string.Empty;
            // Trademarks not listed fall to the default and report SEO. Channel and SystemAndBits
            // are both read by UpdateDimension, so they must be set before the call at the end.
            switch (MainAssemblyHelper.Trademark) {
                case "telriRelNet":
                case "GaltaViaNet":
                    Channel = "PPC";
                    break;
                case "PPCBing":
                    Channel = "PPCBing";
                    break;
                case "telriRel":
                case "GaltaVia":
                    Channel = "SEO";
                    break;
                case "NXZ":
                    Channel = "CN";
                    break;
                default:
                    Channel = "SEO";
                    break;
            }
            SystemAndBits = GetSystemAndBits();
            UpdateDimension();//静态初始化调用一次
        }

        public static string GetSystemAndBits() {
            var name = "";
            var os = Environment.OSVersion;
            var version = os.Version;
            // The build is tested before the major version because Windows 11 also reports major
            // version 10: 10.0.22631 gives Win11 and 10.0.19045 gives Win10. A version matching no
            // branch leaves the name empty, giving just " X64" or " X32".
            if (version.Build >= 22000) {
                name = "Win11";
            } else if (version.Major == 10) {
                name = "Win10";
            } else if (version.Major == 6 && version.Minor == 3) {
                name = "Win8.1";
            } else if (version.Major == 6 && version.Minor == 2) {
                name = "Win8";
            } else if (version.Major == 6 && version.Minor == 1) {
                name = "Win7";
            } else if (version.Major == 6 && version.Minor == 0) {
                name = "WinVista";
            } else if (version.Major == 5) {
                name = "Win2000";
            }

            return name + " X" + (Environment.Is64BitOperatingSystem ? "64" : "32");
        }

        /// <summary>
        /// Refreshes the values each static Send method attaches. Mail stays null when no user info
        /// is loaded. Example result:
        /// &amp;cd1=1.2.3&amp;cd2=1&amp;cd3=&lt;trademark&gt;&amp;cd4=SEO&amp;cd5=&lt;registration
        /// language name&gt;&amp;cd6=Win10 X64.
        /// </summary>
        public static void UpdateDimension() {
            Pid = __nca5b25da1ca0d18ff8ad9751.Instance().GetPID();
            Mail = NewRegisterBuyHelper.UserInfo?.email;
            IsRegisterd = NewRegisterBuyHelper.IsRegisted;
            string isRegisterd = IsRegisterd ? "1" : "0";
            Dimension = "&cd1=" + GAHelper.Version + "&cd2=" + isRegisterd +
                        "&cd3=" + MainAssemblyHelper.Trademark +
                        "&cd4=" + Channel +
                        "&cd5=" + LanguageService.Instance.RegLanName +
                        "&cd6=" + SystemAndBits;
        }

        /// <summary>
        /// Call after UpdateDimension when the registration state has changed: reports the user's
        /// new state (registered or not, with the program and its bitness) to the GA4 property,
        /// through the instance sender whose dimensions carry the registration and purchase state.
        /// </summary>
        public static void UpdateGAInfo() {
            // Label example: an app titled App at version 1.2.3 in a 64-bit process gives
            // App_1.2.3_X64. Pid and IsRegisterd come from the last UpdateDimension, not a fresh
            // read.
            Instance.SendGAReport(Pid, null, AppId, GACategory.UserData.ToString(),
                IsRegisterd ? "Registered" : "Unregistered", $"{AppName}_{Version}_X{_sysBit}");
        }

        /// <summary>
        /// 生产环境场景下使用异步调用
        /// </summary>
        /// <param name="category"></param>
        /// <param name="action"></param>
        /// <param name="label"></param>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static void SendGAReport(GACategory category, GAction action, string label = "Null") {
            // HandleProcessCorruptedStateExceptions with SecurityCritical lets this catch also
            // receive corrupted-state exceptions such as access violations on .NET Framework, so a
            // failed report is logged instead of ending the process.
            try {
                var strGAction = action.ToString();
                // The marker is removed and a dot is inserted at index 1, wherever the marker
                // stood: a_numDot_b becomes ab, then a.b.
                if (strGAction.Contains("_numDot_")) {
                    strGAction = strGAction.Replace("_numDot_", "");
                    strGAction = strGAction.Insert(1, ".");
                }
                WeblogWrapper.Instance().GAReportAsyn(Pid, category.ToString(), strGAction, label, Dimension, Mail);
            } catch (Exception e) {
                GAHelper._logger.Error(e);
            }
        }

        /// <summary>
        /// 使用异步调用
        /// </summary>
        /// <param name="category"></param>
        /// <param name="action"></param>
        /// <param name="labels"></param>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static void SendMultiGAReport(GACategory category, GAction action, Dictionary<string, string> labels) {
            try {
                var strGAction = action.ToString();
                if (strGAction.Contains("_numDot_")) {
                    strGAction = strGAction.Replace("_numDot_", "");
                    strGAction = strGAction.Insert(1, ".");
                }
                // Same action-name handling and error catching as SendGAReport, but one event
                // carries a whole map of labels.
                WeblogWrapper.Instance().MultiLabelGAReportAsyn(Pid, category.ToString(), strGAction, labels, Dimension, Mail);
            } catch (Exception e) {
                GAHelper._logger.Error(e);
            }
        }

        /// <summary>
        /// 使用同步调用
        /// </summary>
        /// <param name="category"></param>
        /// <param name="action"></param>
        /// <param name="label"></param>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static void SendGAReportSync(GACategory category, GAction action, string label = "Null") {
            try {
                // Unlike the async variants, this strips the category name plus underscore from
                // the action instead of handling _numDot_: category BackupActivity with action
                // BackupActivity_Start sends Start.
                WeblogWrapper.Instance().GAReport(Pid, category.ToString(), action.ToString().Replace(category + "_", ""), label, Dimension, Mail);
            } catch (Exception e) {
                GAHelper._logger.Error(e);
            }
        }

        public void SendGAReport(string category, string action, string label = "", bool isAsync = true) {
            try {
                // isAsync picks GAReportAsyn or GAReport. The cached Pid, Dimension and Mail are
                // used, and exceptions are logged, not thrown.
                if (isAsync) {
                    WeblogWrapper.Instance().GAReportAsyn(Pid, category, action, label, Dimension, Mail);
                } else {
                    WeblogWrapper.Instance().GAReport(Pid, category, action, label, Dimension, Mail);
                }
            } catch (Exception e) {
                GAHelper._logger.Error(e);
            }
        }

        public void SendGAReport(int pid, string ga3id, string ga4id, string category, string action,
            string label = "", bool isAsync = true) {
            var isRegisterd = false;
            try {
                // A failing registration check counts as unregistered rather than aborting the
                // report.
                isRegisterd = BuyHeper.IsRegistered();
            } catch (Exception) {
            }

            try {
                var eventLabel = action;
                var eventCategory = category;

                var cd1Version = EmbeddedPurchaseHelper.IsBuyVersion;
                var cd2Software = "telriRel Partition Manager";
                var cd3Trademark = "CN";
                var cd4Channel = "TSCN";
                var cd5Language = EmbeddedPurchaseHelper.IsComputerInformation;
                var cd6SystemAndBits = "Win";
                var cd7Registeration = isRegisterd ? "Registered" : "Unregistered";
                string cd8Null = null;
                var cd9Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                var cd10Pid = __nca5b25da1ca0d18ff8ad9751.Instance().GetPID();
                // Built here instead of using the cached Dimension. cd8 is null, which
                // string.Format writes as nothing, giving ...&cd8=&cd9=....
                var dimension
                    = string.Format(
                        "&cd1={0}&cd2={1}&cd3={2}&cd4={3}&cd5={4}&cd6={5}&cd7={6}&cd8={7}&cd9={8}&cd10={9}",
                        cd1Version, cd2Software, cd3Trademark, cd4Channel, cd5Language,
                        cd6SystemAndBits, cd7Registeration, cd8Null, cd9Version, cd10Pid);

                if (!isAsync) {
                    // ga4id selects the destination property, and the mail argument is empty.
                    WeblogWrapper.Instance().GAReport(ga4id, cd10Pid, eventCategory, eventLabel, label, dimension, "");
                } else {
                    WeblogWrapper.Instance().GAReportAsyn(ga4id, cd10Pid, eventCategory, eventLabel, label,
                        dimension, "");
                }
            } catch (Exception e) {
                _logger.Error(e);
            }
        }
    }
}
