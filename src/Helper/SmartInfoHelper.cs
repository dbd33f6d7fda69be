using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using NLog;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// S.M.A.R.T. readings of the disks, taken with smartctl (next to the program) as JSON.
    /// </summary>
    public class SmartInfoHelper
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        #region SingleObject

        private static readonly object _objLock = new object();

        private static SmartInfoHelper _instance = null;

        public static SmartInfoHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new SmartInfoHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        private SmartInfoHelper()
        {
        }

        #endregion

        private static readonly string _smartctlPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "smartctl.exe");

        /// <summary>
        /// One reading per disk that answered, matched to DiskInfo by Index. Null until the first
        /// refresh; each refresh replaces the whole list.
        /// </summary>
        public List<SmartInfo> SmartInfos { get; private set; }

        /// <summary>
        /// Reads every disk of NamedPipeClient.Instance.DiskInfos ("smartctl -a -j /dev/pdN" for
        /// \\.\PhysicalDriveN). A disk that gives no readable answer is left out.
        /// </summary>
        public void RefreshSmartInfo()
        {
            var smartInfos = new List<SmartInfo>();
            foreach (DiskInfo disk in NamedPipeClient.Instance.DiskInfos)
            {
                try
                {
                    using (var process = new Process())
                    {
                        process.StartInfo = new ProcessStartInfo
                        {
                            FileName = _smartctlPath,
                            Arguments = $"-a -j /dev/pd{disk.Index}",
                            UseShellExecute = false,
                            CreateNoWindow = true,
                            RedirectStandardOutput = true
                        };
                        process.Start();
                        string json = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();
                        SmartInfo smartInfo = json.DerializeJson<SmartInfo>();
                        if (smartInfo != null)
                        {
                            smartInfo.Index = disk.Index;
                            smartInfos.Add(smartInfo);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, $"smartctl disk {disk.Index}");
                }
            }
            SmartInfos = smartInfos;
        }

        /// <summary>
        /// Builds the health panel data from one drive's S.M.A.R.T. reading, as the partition page does;
        /// null when there is no reading.
        /// </summary>
        public static ShowSmartInfo ConverterSmartInfo(SmartInfo smartInfo) => ViewModels.PartitionManagerPageVM.ConverterSmartInfo(smartInfo);
    }
}
