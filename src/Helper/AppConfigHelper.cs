/*
 * Wraps the executable's own config file appSettings section as a lazily created singleton with
 * typed properties. The constructor opens the configuration once, reads the download URLs into
 * read-only properties, and writes three settings back at once. The other properties hit the
 * configuration on every access, through GetAppSettingValue and SetAppSettingValue.
 * GetAppSettingValue falls back to a default when a key is missing, blank or unconvertible.
 * SetAppSettingValue adds or updates a key, then saves and refreshes the section. Booleans and
 * integers are stored as their string forms.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Configuration;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 配置文件读取写入辅助类
    /// </summary>
    public sealed class AppConfigHelper
    {
        public const string Database = "4DDiG_Partition_Manager_Win";
        #region SingleObject

        private static readonly object _objLock = new object();

        private static AppConfigHelper _instance = null;

        /// <summary>
        /// Held for the singleton's lifetime; every getter and setter reads or writes through this
        /// one object.
        /// </summary>
        System.Configuration.Configuration _config = null;

        /// <summary>
        /// 单列
        /// </summary>
        public static AppConfigHelper Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner one stops two threads that both saw null from constructing twice.
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new AppConfigHelper();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        private AppConfigHelper()
        {
            // ConfigurationUserLevel.None opens the executable's own .config file rather than a
            // per-user one.
            _config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            this.DownloadConfigUrl = GetAppSettingValue("DownloadConfigUrl", "https://download.service.example/downloads/extra/");//进度条配置文件url
            this.PEDownloadConfigUrl = GetAppSettingValue("PEDownloadConfigUrl", "https://download.service.example/downloads/extra/partition_manager/winpe_partitionmanager.json");
            this.RestorePEDownloadConfigUrl = GetAppSettingValue("RestorePEDownloadConfigUrl", "https://download.service.example/downloads/extra/partition_manager/winpe_partitionmanager.json");
            this.ISODownloadConfigUrl = GetAppSettingValue("ISODownloadConfigUrl", "https://download.service.example/downloads/extra/partition_manager/winiso_partitionmanager.json");
            this.ESDDownloadConfigUrl = GetAppSettingValue("ESDDownloadConfigUrl", "https://download.service.example/downloads/extra/partition_manager/");
            // Saves "False" each time the singleton is built, so the PE flag from an earlier run
            // is cleared at startup.
            this.IsPEStart = false;//是否回复模式
            // Reads the stored level, 7 when absent or blank, and writes it back, so the key is
            // present afterwards and the getter's own default of 0 applies only when the stored
            // text fails to convert.
            this.BackUpFileCompressionLevel = GetAppSettingValue("BackUpFileCompressionLevel", 7);//备份文件压缩级别
            // The exact comparison maps "true" or any other spelling to false, and the setter then
            // saves "False", whereas the property getter would have parsed "true" as true through
            // Convert.ChangeType.
            this.BackUpSuccessIsShutDownComputer = GetAppSettingValue("BackUpSuccessIsShutDownComputer", "False") == "True";
        }

        /// <summary>
        /// 电脑系统(本机)
        /// </summary>
        public string ComputerVersion
        {
            set
            {
                SetAppSettingValue("ComputerVersion", value);
            }
            get
            {
                // No conversion is needed for strings, so a missing or blank key yields an empty
                // string.
                return GetAppSettingValue<string>("ComputerVersion", string.Empty);
            }
        }

        /// <summary>
        /// 进行了计划任务，下次执行不能重复启动
        /// </summary>
        public string IsRestart
        {
            set
            {
                SetAppSettingValue("IsRestart", value);
            }
            get
            {
                return GetAppSettingValue<string>("IsRestart", string.Empty);
            }
        }

        /// <summary>
        /// 下载进度条配置文件url
        /// </summary> 
        public string DownloadConfigUrl { get; private set; }

        /// <summary>
        /// PE包配置url
        /// </summary>
        public string PEDownloadConfigUrl { get; private set; }

        /// <summary>
        /// 恢复： PE包配置url
        /// </summary>
        public string RestorePEDownloadConfigUrl { get; private set; }

        /// <summary>
        /// ISO包配置url
        /// </summary>
        public string ISODownloadConfigUrl { get; private set; }

        /// <summary>
        /// 下载最新的ESD
        /// </summary>
        public string ESDDownloadConfigUrl { get; private set; }

        /// <summary>
        /// 标识是否进入PE模式
        /// </summary>
        public bool IsPEStart
        {
            set
            {
                // string.Format gives "True" or "False", which the getter parses back with
                // Convert.ChangeType.
                SetAppSettingValue("IsPEStart", string.Format("{0}", value));
            }
            get
            {
                return GetAppSettingValue("IsPEStart", false);
            }
        }

        /// <summary>
        /// 备份文件压缩级别（0-9）
        /// </summary>
        public int BackUpFileCompressionLevel
        {
            set
            {
                SetAppSettingValue("BackUpFileCompressionLevel", string.Format("{0}", value));
            }
            get
            {
                // The default here is 0, unlike the 7 the constructor uses when the key is absent.
                return GetAppSettingValue("BackUpFileCompressionLevel", 0);
            }
        }

        /// <summary>
        /// 备份文件成功后自动关机
        /// </summary>
        public bool BackUpSuccessIsShutDownComputer
        {
            set
            {
                SetAppSettingValue("BackUpSuccessIsShutDownComputer", string.Format("{0}", value));
            }
            get
            {
                return GetAppSettingValue("BackUpSuccessIsShutDownComputer", false);
            }
        }

        /// <summary>
        /// 第一次执行备份
        /// </summary>
        public bool IsFirstExcutingBackUp
        {
            set
            {
                SetAppSettingValue("IsFirstExcutingBackUp", string.Format("{0}", value));
            }
            get
            {
                return GetAppSettingValue("IsFirstExcutingBackUp", false);
            }
        }

        /// <summary>
        /// 获取config中AppSettings节点下某key的值  使用范例：bool value = GetAppSettingValue("key",false);
        /// </summary>
        /// <typeparam name="T">泛型类</typeparam>
        /// <param name="key">节点key</param>
        /// <param name="defaultValue">默认值</param>
        public T GetAppSettingValue<T>(string key, T defaultValue)
        {
            // A missing key and a blank value both return defaultValue untouched, without any
            // conversion attempt.
            if (!_config.AppSettings.Settings.AllKeys.Contains(key))//配置节点中不存在key
            {
                return defaultValue;
            }
            var result = _config.AppSettings.Settings[key].Value;
            if (string.IsNullOrWhiteSpace(result))//节点key下值为空
            {
                return defaultValue;
            }
            try
            {
                // InvariantCulture makes "7" parse as 7 whatever the user's culture is; text such
                // as "abc" for an int throws, the catch swallows it, and the unchanged default is
                // returned.
                defaultValue = (T)Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
            }
            catch { }
            return defaultValue;
        }

        /// <summary>
        /// 如果不存在指定的key 则新增 否则修改
        /// </summary>
        /// <param name="key">节点key</param>
        /// <param name="value">值</param>
        public void SetAppSettingValue(string key, string value)
        {
            try
            {
                // Both branches save only modified entries and refresh the cached appSettings
                // section so later ConfigurationManager reads see the value; if saving throws, the
                // change stays in memory only and the error is ignored.
                if (!_config.AppSettings.Settings.AllKeys.Contains(key))
                {
                    _config.AppSettings.Settings.Add(key, value);//如果不存在指定的key 则新增
                    _config.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSettings");
                }
                else
                {
                    _config.AppSettings.Settings[key].Value = value;
                    _config.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSettings");
                }
            }
            catch { }
        }
    }
}
