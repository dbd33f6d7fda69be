using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NLog;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Which log collections may be uploaded, read once from DataCollectConfig.json next to the
    /// program: an object keyed by CollectType name, each value a CollectData.
    /// </summary>
    public class DataCollectConfig
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        #region SingleObject

        private static readonly object _objLock = new object();

        private static DataCollectConfig _instance = null;

        public static DataCollectConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DataCollectConfig();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion

        private readonly Dictionary<CollectType, CollectData> _collectDatas;

        private DataCollectConfig()
        {
            try
            {
                string path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "DataCollectConfig.json");
                if (File.Exists(path))
                {
                    _collectDatas = File.ReadAllText(path).DerializeJson<Dictionary<CollectType, CollectData>>();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "DataCollectConfig");
            }
        }

        /// <summary>
        /// A configuration with at least one collection was found.
        /// </summary>
        public static bool IsSupportCollect => Instance._collectDatas?.Count > 0;

        /// <summary>
        /// The settings of this collection; false when it is not configured. The same object is
        /// returned each time, so a lowered Num holds for later calls.
        /// </summary>
        public bool GetCollectData(CollectType type, out CollectData data)
        {
            data = null;
            return _collectDatas != null && _collectDatas.TryGetValue(type, out data);
        }
    }
}
