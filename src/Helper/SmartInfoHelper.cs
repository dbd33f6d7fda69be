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
        /// Builds the health panel data from one drive's S.M.A.R.T. reading. Returns null when
        /// there is no reading. Any reading that is missing becomes 0, and every attribute is
        /// listed as Good whatever its value.
        /// </summary>
        public static ShowSmartInfo ConverterSmartInfo(SmartInfo smartInfo)
        {
            if (smartInfo == null)
            {
                return null;
            }
            var showSmartInfo = new ShowSmartInfo()
            {
                Tempreture = smartInfo.Temperature?.Current ?? 0,
                PowerCount = smartInfo.Power_cycle_count,
                PowerTimeOnHours = smartInfo.Power_on_time?.Hours ?? 0,
                SupportFeatures = "S.M.A.R.T"
            };

            if (smartInfo.Nvme_smart_health_information_log != null)
            {
                foreach (KeyValuePair<string, object> item in smartInfo.Nvme_smart_health_information_log)
                {
                    if (item.Key == "percentage_used")
                    {
                        // percentage_used counts wear already used, so Status holds what remains:
                        // 7 used gives 93.
                        showSmartInfo.Status = 100 - SizeStringHelper.ObjectToInt(item.Value);
                    }
                    // For string values only the digits are kept, so "1,234" gives 1234.
                    showSmartInfo.ShowAttributeCollection.Add(new ShowAttribute()
                    {
                        AttributesName = item.Key,
                        AttributeStatus = AttributeStatus.Good,
                        OriginValue = item.Value is string ? SizeStringHelper.ObjectToDouble(new string(item.Value.ToString().Where(char.IsDigit).ToArray()))
                                                           : SizeStringHelper.ObjectToDouble(item.Value)
                    });
                }
            }

            if (smartInfo.Ata_smart_attributes?.Table?.Any() == true)
            {
                // The LBA totals come from the raw string, the other attributes from the raw value.
                foreach (Table item in smartInfo.Ata_smart_attributes.Table)
                {
                    if (item.Name == "percentage_used")
                    {
                        showSmartInfo.Status = 100 - SizeStringHelper.ObjectToInt(item.Raw.Value);
                    }
                    if (item.Name == "Total_LBAs_Written")
                    {
                        showSmartInfo.TotalWriteData = SizeStringHelper.ObjectToDouble(item.Raw.String);
                    }
                    if (item.Name == "Total_LBAs_Read")
                    {
                        showSmartInfo.TotalReadData = SizeStringHelper.ObjectToDouble(item.Raw.String);
                    }
                    showSmartInfo.ShowAttributeCollection.Add(new ShowAttribute()
                    {
                        AttributesName = item.Name,
                        AttributeStatus = AttributeStatus.Good,
                        WorstValue = item.Worst,
                        OriginValue = SizeStringHelper.ObjectToDouble(item.Raw.Value)
                    });
                }
                // The read share is worked out only when both totals are at least 1048576, and
                // it is capped at 99: 3,000,000 read and 1,000,000 written give 75.
                if (showSmartInfo.TotalReadData >= 1048576d && showSmartInfo.TotalWriteData >= 1048576d)
                {
                    showSmartInfo.ReadAndWriteRate = SizeStringHelper.ObjectToInt(showSmartInfo.TotalReadData / (showSmartInfo.TotalReadData + showSmartInfo.TotalWriteData) * 100);
                    if (showSmartInfo.ReadAndWriteRate > 99)
                    {
                        showSmartInfo.ReadAndWriteRate = 99;
                    }
                }
            }
            return showSmartInfo;
        }
    }
}
