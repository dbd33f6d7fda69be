/*
 * Runs an external scan executable as a single child process, gated by a local check and a remote
 * permission request. InitAIScan runs on a background task. It returns false when a Start Menu
 * shortcut matches a listed security product. Otherwise it posts version, culture, site and
 * platform to a permission endpoint and returns the reply's Allowed flag, or false on any failure.
 * StartAIScan stops any previous run, writes the disk description to a JSON config beside the
 * entry assembly, and launches the executable with that config name as its argument. The process
 * handle and start time are static and are guarded by one lock shared by start and stop.
 */
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TS.Base;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    public class AIScanHelper
    {
        private static ILogger _logger = LogManager.GetCurrentClassLogger();
        private static readonly object _aiScanLock = new object();

        private static bool _isStop = true;

        /// <summary>
        /// The one running scan process; assigned under the lock in StartAIScan and cleared by
        /// StopAIScan.
        /// </summary>
        private static ProcessEx _aiScanProcess = null;

        private static readonly string _aiScanExePath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), "TSCloudEnhancedService.exe");

        /// <summary>
        /// UTC time of the last start; StopAIScan turns it into elapsed minutes for the report, and
        /// it is not reset on stop.
        /// </summary>
        private static DateTime? _startTime;

        public static bool? IsRegister = null;


        /// <summary>
        /// The result is true only when no listed security product is found and the reply parses
        /// with non-null Data whose Allowed is true; every exception is swallowed and yields false.
        /// </summary>
        public static Task<bool> InitAIScan()
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    // A found security product returns false before any network call is made.
                    if (CheckAIScanStatus())
                    {
                        _logger.Info("CheckAIScanStatus");
                        return false;
                    }

                    #region 网络验证

                    var url = "https://online.service.example/api/v1/partition/check-permission";
                    _logger.Info(url);
                    var body = SerializableHelper.SerializeJsonCaseName(new AIScanConfig()
                    { 
                        Version = MainAssemblyHelper.Version,
                        Country = Thread.CurrentThread.CurrentCulture.Name,
                        Language = TS.Language.LanguageService.Instance.CurrentLanguage.Culture.Name,
                        Site = MainAssemblyHelper.Trademark,
                        Platform = "win"
                    });
                    _logger.Info(body);
                    // Both timeout arguments evaluate to 5 * 2 * 1000 = 10000.
                    var response = new HttpRequestHelper().Post(url, body, new Dictionary<string, string>() { { "Content-Type", "application/json" } }, (uint)(5 * 2 * 1000), (uint)(5 * 2 * 1000));
                    _logger.Info(response?.Content);
                    // Whether the content is null or malformed, the result ends as false, either
                    // through the null check below or through the catch.
                    var ret = SerializableHelper.DerializeJson<AIScanReturn<AIScanStatus>>(response?.Content);
                    if (ret != null && ret.Data != null)
                    {
                        _logger.Info($"check ai scan enable:{ret.Data.Allowed}");
                        return ret.Data.Allowed;
                    }
                    else
                        _logger.Info("check ai scan network error");

                    #endregion

                }
                catch { }
                return false;
            }, TaskCreationOptions.PreferFairness);
        }



        /// <summary>
        /// Launches a scan of the given disk; a missing executable or a failed launch is only
        /// logged, and the caller gets no signal.
        /// </summary>
        public static void StartAIScan(DiskInfo part)
        {
            try
            {
                if (!File.Exists(_aiScanExePath))
                {
                    _logger.Error($"{Path.GetFileName(_aiScanExePath)}.exe not exists");
                    return;
                }
                // Kills any earlier run before the config file is overwritten; the empty reason
                // means no report is sent for that stop.
                StopAIScan();
                lock (_aiScanLock)
                {
                    try
                    {
                        // Kept in UTC so the elapsed minutes computed in StopAIScan are not skewed
                        // by local clock changes.
                        _startTime = DateTime.UtcNow;
                        _logger.Info("start ai scan process...");
                        var workingDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
                        var aiScanConfitPath = Path.Combine(workingDirectory, AIScanHelper.ConfigName);
                        // Only log_folder, disk_index, total_size and device_type are set, so
                        // task_id, disk_offset and file_system are written as 0.
                        SerializableHelper.JsonSerializeCaseNameToFile(new AIScanInfo()
                        {
                            log_folder = Path.Combine(workingDirectory, "Logs"),
                            disk_index = part.Index,
                            total_size = part.Total_size,
                            device_type = part.EnumDiskType
                        }, aiScanConfitPath);

                        _aiScanProcess = new ProcessEx();
                        // The config is passed by file name only; the process finds it because its
                        // working directory is the entry assembly's folder, where the config was
                        // just written.
                        _aiScanProcess.Start(new System.Diagnostics.ProcessStartInfo()
                        {
                            FileName = AIScanHelper.ServiceName,
                            WorkingDirectory = Path.GetDirectoryName(_aiScanExePath),
                            CreateNoWindow = true,
                            Arguments = AIScanHelper.ConfigName
                        });
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex);
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception);
            }
        }

        /// <summary>
        /// Kills and disposes the current scan process if there is one; with no process it only
        /// logs, and any exception is swallowed.
        /// </summary>
        public static void StopAIScan(string reason="")
        {
            lock (_aiScanLock)
            {
                try
                {
                    _logger.Info($"AiScanProcess is null{_aiScanProcess == null}");
                    if (_aiScanProcess != null)
                    {
                        _logger.Info($"reason is{reason},startTime is{_startTime}");
                        // A report is sent only with a non-empty reason and a recorded start; a
                        // run started 90 seconds ago gives 1.5 minutes, which Math.Ceiling rounds
                        // to 2 and sends as Label1, with the reason as Label2.
                        if (!string.IsNullOrEmpty(reason) && _startTime != null)
                        {
                            var times = Math.Ceiling((DateTime.UtcNow - _startTime.Value).TotalMinutes);
                            var dic = new Dictionary<string, string>() { { "Label1", times.ToString() }, { "Label2", reason } };
                            GAHelper.SendMultiGAReport(GACategory.UpRecoveryData, GAction.EndDetail, dic);
                        }
                        _logger.Info("stop ai scan process...");
                        _aiScanProcess?.Kill();
                        _aiScanProcess?.Dispose();
                        // If Kill or Dispose throws, the catch skips this line and the field keeps
                        // the old process.
                        _aiScanProcess = null;
                    }
                }
                catch
                {
                }
            }
        }

        const string ServiceName = "TSCloudEnhancedService.exe";
        const string ConfigName = "aiscan.json";
        /// <summary>
        /// Check the secrity center
        /// </summary>
        /// <returns></returns>
        private static bool CheckAIScanStatus()
        {
            try
            {
                var securityList = new List<string>();
                securityList.Add("F-Secure");
                securityList.Add("Avira");
                securityList.Add("Avast");
                securityList.Add("AVG");
                securityList.Add("McAfee");
                securityList.Add("Norton");
                securityList.Add("Kaspersky");
                securityList.Add("NOD32");
                securityList.Add("Avira");
                securityList.Add("Malwarebytes");
                securityList.Add("K7AntiVirus");

                var securityInstallnameRegister = new List<string>();
                var dics = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms));
                securityInstallnameRegister.AddRange(dics.GetFiles("*.lnk", SearchOption.AllDirectories).Select(p => p.Name));
                dics = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Programs));
                securityInstallnameRegister.AddRange(dics.GetFiles("*.lnk", SearchOption.AllDirectories).Select(p => p.Name));

                foreach (var name in securityList)
                {
                    if (securityInstallnameRegister.Exists(p => p.Contains(name)))
                    {
                        _logger.Info($"check ai scan exist {name}");
                        return true;
                    }
                }
            }
            catch { }

            return false;
        }

    }
}
