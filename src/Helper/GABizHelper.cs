/*
 * Builds report labels from disk, partition and task models and passes them to GAHelper's send
 * methods as category, action and label values. Byte sizes are divided by powers of 1024 and
 * formatted into strings joined with underscores or dashes. Static state is shared across calls.
 * IsFirstRun is set by GASystemReport's background task and then gates the local-disk breakdown in
 * GATotalDiskInfo, so that task must finish first for those reports to go out. _SendDiskIds,
 * DicSendDiskInfos and the two one-time lists hold back repeat reports for the same disk, action
 * or label for the life of the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using TS.Common.Enums;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    public static class GABizHelper
    {
        /// <summary>
        /// Does its work on a task so the caller returns at once. It compares the current machine
        /// GUID with the one stored in AppConfigHelper to decide whether this is a first run,
        /// reports that, and on a first run also reports screen size and stores the new GUID so
        /// later launches report UnFirstStart.
        /// </summary>
        public static void GASystemReport()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    #region KeyData
                    // The start event uses the synchronous send variant, unlike the reports that
                    // follow it.
                    GAHelper.SendGAReportSync(GACategory.CrashRate, GAction.Start,"null");

                    //系统数据
                    string computerVersion = ComputerHelper.GetMachineGUID();
                    // The comparison ignores case. A stored value that is null or different counts
                    // as a first run; a null GUID from GetMachineGUID throws and ends up in the
                    // catch below.
                    IsFirstRun = !computerVersion.Equals(AppConfigHelper.Instance.ComputerVersion, StringComparison.OrdinalIgnoreCase);
                    GAHelper.SendGAReport(GACategory.UserCat1, GAction.StartupSituation, IsFirstRun ? "FirstStart" : "UnFirstStart");  //GaTest
                    if (IsFirstRun)
                    {
                        var bits = Environment.Is64BitProcess ? "64" : "86";
                        var version = $"{Environment.OSVersion.Version}_{bits}";
                        // Sent as width*height of the primary screen, for example "1920*1080".
                        GAHelper.SendGAReport(GACategory.Disk, GAction.ScreenDpi, $"{System.Windows.SystemParameters.PrimaryScreenWidth}*{System.Windows.SystemParameters.PrimaryScreenHeight}");//GATest

                        // This is stored only after the reports above. If one of them throws, the
                        // GUID is not saved and the next launch is treated as a first run again.
                        AppConfigHelper.Instance.ComputerVersion = computerVersion;
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // Errors are only logged. Nothing propagates to the caller, which has already
                    // returned.
                    LoggerHelper.Log.Error(ex, "SystemGAReport");
                }
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Sends one System/END report for a finished migration. Disk sizes are in GiB with one
        /// decimal; a 512110190592-byte disk gives "476.9". The label has the shape
        /// "Succ:name-bus-476.9-sysPartSize-&gt;name_bus_size": dashes join the source fields and
        /// underscores join the target fields.
        /// </summary>
        public static void GASystemMigrateEnd(bool isSuccess, DiskInfo sourceDisk, DiskInfo targetDisk)
        {
            // If either disk is null, nothing is reported.
            if (sourceDisk == null || targetDisk == null)
                return;
            var sourceDiskSizeStr = (sourceDisk.Total_size / Math.Pow(1024, 3)).ToString("F1");
            // The partition size is taken from the first partition flagged Is_system_partition on
            // the source disk.
            var sourcePartitionSizeStr = (sourceDisk.Partitions.FirstOrDefault(t => t.Is_system_partition).Total_size / Math.Pow(1024, 3)).ToString("F1");
            var targetDiskSizeStr = (targetDisk.Total_size / Math.Pow(1024, 3)).ToString("F1");

            GAHelper.SendGAReport(GACategory.System, GAction.END, String.Format("{0}:{1}-{2}-{3}-{4}->{5}_{6}_{7}", isSuccess ? "Succ" : "Fail", sourceDisk.Name, sourceDisk.Bus_type, sourceDiskSizeStr, sourcePartitionSizeStr, targetDisk.Name, targetDisk.Bus_type, targetDiskSizeStr));
        }

        /// <summary>
        /// Sends six separate Task-category reports, each carrying a single value, instead of one
        /// combined label: the brand of each disk, the source system partition size, the target
        /// disk size (GiB, one decimal) and each disk's Dpt_type. If either disk is null, nothing
        /// is sent.
        /// </summary>
        public static void GATargetToExceptInfo(DiskInfo sourceDisk, DiskInfo targetDisk)
        {
            if (sourceDisk == null || targetDisk == null)
                return;
            var sourceDiskSizeStr = (sourceDisk.Total_size / Math.Pow(1024, 3)).ToString("F1");
            var sourcePartitionSizeStr = (sourceDisk.Partitions.FirstOrDefault(s => s.Is_system_partition).Total_size / Math.Pow(1024, 3)).ToString("F1");
            var targetDiskSizeStr = (targetDisk.Total_size / Math.Pow(1024, 3)).ToString("F1");
            GAHelper.SendGAReport(GACategory.Task, GAction.BrandSource, sourceDisk.Name);
            GAHelper.SendGAReport(GACategory.Task, GAction.BrandTarget, targetDisk.Name);
            GAHelper.SendGAReport(GACategory.Task, GAction.PartitionSizeSource, sourcePartitionSizeStr);
            GAHelper.SendGAReport(GACategory.Task, GAction.HardDiskSizeTarget, targetDiskSizeStr);

            GAHelper.SendGAReport(GACategory.Task, GAction.DiskFormatSource, sourceDisk.Dpt_type.ToString());
            GAHelper.SendGAReport(GACategory.Task, GAction.DiskFormatTarget, targetDisk.Dpt_type.ToString());
        }

        /// <summary>
        /// Unlike the two methods above, a null disk does not stop the report. Its side is replaced
        /// with the placeholder "Null-Null-Null-Null" and the report is still sent.
        /// </summary>
        public static void GATargetClickStartInfo(DiskInfo sourceDisk, DiskInfo targetDisk)
        {
            var sourceStr = string.Empty;
            var targetStr = string.Empty;

            if (sourceDisk == null)
            {
                sourceStr = "Null-Null-Null-Null";
            }
            else
            {
                var sourceDiskSizeStr = (sourceDisk.Total_size / Math.Pow(1024, 3)).ToString("F1");
                var sourcePartitionSizeStr = (sourceDisk.Partitions.FirstOrDefault(s => s.Is_system_partition).Total_size / Math.Pow(1024, 3)).ToString("F1");
                // The source side has four dash-separated fields: name, bus type, disk size and
                // system partition size, in GiB.
                sourceStr = $"{sourceDisk.Name}-{sourceDisk.Bus_type}-{sourceDiskSizeStr}-{sourcePartitionSizeStr}";
            }

            if (targetDisk == null)
            {
                targetStr = "Null-Null-Null-Null";
            }
            else
            {
                var targetDiskSizeStr = (targetDisk.Total_size / Math.Pow(1024, 3)).ToString("F1");
                // The target side has only three fields, joined with underscores. A full label
                // looks like "A-SATA-476.9-100.0->B_NVMe_931.5".
                targetStr = $"{targetDisk.Name}_{targetDisk.Bus_type}_{targetDiskSizeStr}";
            }
            GAHelper.SendGAReport(GACategory.System, GAction.ClickStart, sourceStr + "->" + targetStr);
        }


        /// <summary>
        /// USB and SD disks are passed to GASendExternalDisk on every call, which also records
        /// their ids for GADiskChange. Every other disk gets a partition-size report on every call.
        /// The full local breakdown and the disk count summary are sent only when IsFirstRun is
        /// set.
        /// </summary>
        public static void GATotalDiskInfo(List<DiskInfo> diskInfos)
        {
            // A null or empty list sends nothing, including the summary.
            if (diskInfos == null || diskInfos.Count == 0)//未读取到磁盘
                return;

            // The disks are split into internal and external lists only to count them for the
            // first-run summary below.
            var myDiskInfos = diskInfos?.Where(s => s.Bus_type != InterfaceType.USB && s.Bus_type != InterfaceType.SD)?.ToList();
            var myDiskInfos2 = diskInfos?.Where(s => s.Bus_type == InterfaceType.USB || s.Bus_type == InterfaceType.SD)?.ToList();

            foreach (var diskInfo in diskInfos)
            {
                if (diskInfo.Bus_type == InterfaceType.USB || diskInfo.Bus_type == InterfaceType.SD)
                {
                    GASendExternalDisk(diskInfo);
                }
                else if (IsFirstRun)
                {
                    GAHelper.SendGAReport(GACategory.Disk, GAction.BrandLocal, diskInfo.Name);
                    GAHelper.SendGAReport(GACategory.Disk, GAction.PartitionNumberLocal, $"{diskInfo.Partitions.Count}");
                    // Each partition appears as its letter followed by used/total GiB with two
                    // decimals, joined by "_", for example "C:50.25/100.00_D:10.00/200.00".
                    GAHelper.SendGAReport(GACategory.Disk, GAction.PartitionSizeLocal, string.Join("_", diskInfo.Partitions.Select(s => $"{GetPartitionLetterInfo(s)}{(s.Used_size / Math.Pow(1024, 3)).ToString("F2")}/{(s.Total_size / Math.Pow(1024, 3)).ToString("F2")}").ToArray()) ?? "");
                    GAHelper.SendGAReport(GACategory.Disk, GAction.DiskFormatLocal, $"{diskInfo.Dpt_type}");
                    // Each partition appears as its letter, then the GetSystemType result, then
                    // the block size, for example "C:NTFS_4096".
                    GAHelper.SendGAReport(GACategory.Disk, GAction.FileSystemLocal, string.Join("_", diskInfo.Partitions.Select(s => $"{GetPartitionLetterInfo(s)}{GetSystemType(s)}_{s.Block_size}").ToArray()) ?? "");
                }

                if (diskInfo.Bus_type != InterfaceType.USB && diskInfo.Bus_type != InterfaceType.SD)
                {
                    GAHelper.SendGAReport(GACategory.Disk, GAction.PartitionSizeLocal, string.Join("_", diskInfo.Partitions.Select(s => $"{GetPartitionLetterInfo(s)}{(s.Used_size / Math.Pow(1024, 3)).ToString("F2")}/{(s.Total_size / Math.Pow(1024, 3)).ToString("F2")}").ToArray()) ?? "");
                }
            }

            if (IsFirstRun)
            {
                // Four counts: internal disks, their partitions, external disks, their partitions.
                // Two internal disks with 3 and 2 partitions plus one USB disk with 1 partition
                // give "2_5_1_1".
                GAHelper.SendGAReport(GACategory.Disk, GAction.DiskNumberLocal, $"{myDiskInfos?.Count ?? 0}_{myDiskInfos?.SelectMany(s => s.Partitions)?.Count() ?? 0}_{myDiskInfos2?.Count ?? 0}_{myDiskInfos2?.SelectMany(s => s.Partitions)?.Count() ?? 0}");
            }

        }

        /// <summary>
        /// Counts partitions across all the given disks. FAT32, FAT16 and FAT12 are counted
        /// together as Fat. Raw counts partitions whose Partition_type is None, and Other is
        /// whatever remains. For example, 10 partitions with 6 NTFS, 1 exFAT, 1 FAT32 and 1 of type
        /// None, none overlapping, give "NTFS_6-Exfat_1-Fat_1-Raw_1_Other_1". A null or empty list
        /// sends nothing.
        /// </summary>
        public static void GASystemTypeSend(List<DiskInfo> diskInfos)
        {
            if (diskInfos != null && diskInfos.Any())
            {
                var partitionInfos = diskInfos.SelectMany(s => s.Partitions).ToList();
                var ntfsNumber = partitionInfos.Count(s => s.System_type == FileSystemType.NTFS);
                var exfatNumber = partitionInfos.Count(s => s.System_type == FileSystemType.exFAT);
                var fatNumber = partitionInfos.Count(s => s.System_type == FileSystemType.FAT32 || s.System_type == FileSystemType.FAT16 || s.System_type == FileSystemType.FAT12);
                var rawNumber = partitionInfos.Count(s => s.Partition_type == PartitionType.None);
                GAHelper.SendGAReport(GACategory.Operator, GAction.SelectPartiiton, $"NTFS_{ntfsNumber}-Exfat_{exfatNumber}-Fat_{fatNumber}-Raw_{rawNumber}_Other_{partitionInfos.Count - ntfsNumber - exfatNumber - fatNumber - rawNumber}");
            }
        }

        /// <summary>
        /// Device ids of external disks already reported. GASendExternalDisk adds to it
        /// unconditionally, so it only holds back repeats that go through GADiskChange.
        /// </summary>
        private static readonly List<string> _SendDiskIds = new List<string>();
        /// <summary>
        /// Sends the same five reports as the first-run local breakdown, but with the External
        /// actions. It is not gated by IsFirstRun. The disk's Device_id is recorded first so that
        /// GADiskChange skips this disk later.
        /// </summary>
        public static void GASendExternalDisk(DiskInfo diskInfo)
        {
            _SendDiskIds.Add(diskInfo.Device_id);

            GAHelper.SendGAReport(GACategory.Disk, GAction.BrandExternal, diskInfo.Name);
            GAHelper.SendGAReport(GACategory.Disk, GAction.PartitionNumberExternal, $"{diskInfo.Partitions.Count}");
            GAHelper.SendGAReport(GACategory.Disk, GAction.PartitionSizeExternal, string.Join("_", diskInfo.Partitions.Select(s => $"{GetPartitionLetterInfo(s)}{(s.Used_size / Math.Pow(1024, 3)).ToString("F2")}/{(s.Total_size / Math.Pow(1024, 3)).ToString("F2")}").ToArray()) ?? "");
            GAHelper.SendGAReport(GACategory.Disk, GAction.DiskFormatExternal, $"{diskInfo.Dpt_type}");
            GAHelper.SendGAReport(GACategory.Disk, GAction.FileSystemExternal, string.Join("_", diskInfo.Partitions.Select(s => $"{GetPartitionLetterInfo(s)}{GetSystemType(s)}_{s.Block_size}").ToArray()) ?? "");


        }

        /// <summary>
        /// Reports only USB and SD disks whose Device_id has not been recorded yet. A newly
        /// attached external disk is reported once, and disks already sent by GATotalDiskInfo are
        /// skipped. The list must not be null.
        /// </summary>
        public static void GADiskChange(List<DiskInfo> diskInfos)
        {
            foreach (var myDisk in diskInfos)
            {
                if (myDisk.Bus_type == InterfaceType.USB || myDisk.Bus_type == InterfaceType.SD)
                    if (!_SendDiskIds.Contains(myDisk.Device_id))
                        GASendExternalDisk(myDisk);
            }
        }

        /// <summary>
        /// The label is matched against GAction member names, and case must match. If the text
        /// names no member, TryParse leaves action at the enum's default value and the report is
        /// still sent with that value.
        /// </summary>
        public static void GABuyClick(string label)
        {
            Enum.TryParse(label, out GAction action);
            GAHelper.SendGAReport(GACategory.Buy, action, "Null");
        }

        /// <summary>
        /// Removes the last entry from the caller's excTaskInfos list, so that list must not be
        /// empty whenever taskInfos has items. otherTask is then every task not in the remaining
        /// list, compared with TaskInfo's own equality. The summary dictionary is built from the
        /// last task in taskInfos. A failure report lists the task count, then each group's type
        /// codes run together, then the error code. With task types 2 and 5, and only the type-2
        /// task left in excTaskInfos, the label is "2_25_2_5_&lt;code&gt;".
        /// </summary>
        public static void GAExcuteTaskFinish(ErrorCode errorCode, List<TaskInfo> taskInfos, List<TaskInfo> excTaskInfos, int taskExecCount, DateTime dateTime, bool isCancel)
        {
            if (taskInfos != null && taskInfos.Any())
            {
                excTaskInfos.Remove(excTaskInfos.Last());
                var allTask = new List<TaskInfo>(taskInfos);
                var otherTask = allTask.Except(excTaskInfos);

                var myDic = GAPartitionInfo(allTask?.LastOrDefault()?.SourceDisk, allTask?.LastOrDefault()?.Target, allTask?.LastOrDefault());
                // Cancel takes precedence over the error code. Minutes are measured against
                // UtcNow, so dateTime must be in UTC. Math.Round uses banker's rounding, so 2.5
                // minutes becomes "Succ_2".
                myDic.Add("Label7", $"{(isCancel ? "Cancel" : (errorCode == ErrorCode.Success ? "Succ" : "Fail"))}_{Math.Round((DateTime.UtcNow - dateTime).TotalMinutes)}"); //GATest
                GAHelper.SendMultiGAReport(GACategory.PartitionM, GAction._numDot_5TaskEnd, myDic);

                if (errorCode == ErrorCode.Success)
                {
                    GAHelper.SendGAReport(GACategory.SectionPageTurn, GAction.Successful, "Null");
                }
                else
                {
                    GAHelper.SendGAReport(GACategory.Prompt, GAction.FailLog, $"{taskInfos.Count}_{string.Join("", taskInfos?.Select(s => (int)s.Type))}_{string.Join("", excTaskInfos?.Select(s => (int)s.Type))}_{string.Join("", otherTask?.Select(s => (int)s.Type))}_{(int)errorCode}");
                }
            }
        }

        /// <summary>
        /// Sends one report whose layout depends on the operation type; types not listed send
        /// nothing. taskInfo.Source must be non-null, since its flag is read before the switch.
        /// Elapsed seconds are formatted with SizeStringHelper.GetFormatString, except for Delete,
        /// which uses whole seconds.
        /// </summary>
        public static void GASingleOperation(ErrorCode errorCode, TaskInfo taskInfo, DateTime dateTime)
        {
            var execResult = (errorCode == ErrorCode.Success) ? "Succ" : "Fail";
            var partitionLetterStr = GetPartitionLetterInfo(taskInfo.Source);
            var partitionSystemFlag = (taskInfo.Source.Is_system_partition) ? "System" : "Normal";
            var partitionSizeStr = GetPartitionSizeInfo(taskInfo.Source);
            switch (taskInfo.Type)
            {
                case PartitionOperationType.ChangeLetter:
                    // A Partition_type whose numeric value is 0 is written as "None" and any other
                    // value as "Normal". For the target, only its letter is reported.
                    GAHelper.SendGAReport(GACategory.UserCat4, GAction.CDriveLetterExecuted,
                        $"{execResult}_{partitionLetterStr}_{(((int)taskInfo.Source.Partition_type) == 0 ? "None" : "Normal")}_{partitionSizeStr}_{GetSystemType(taskInfo.Source)}_{taskInfo.Source.Block_size}->_{GetPartitionLetterInfo(taskInfo.Target)}_{ SizeStringHelper.GetFormatString((DateTime.UtcNow - dateTime).TotalSeconds, 2)}");//GATest
                    break;
                case PartitionOperationType.Delete:
                    GAHelper.SendGAReport(GACategory.UserCat4, GAction.DeleteExecuted,
                        $"{execResult}_{partitionLetterStr}_{partitionSizeStr}_{GetSystemType(taskInfo.Source)}_{taskInfo.Source.Block_size}_{((DateTime.UtcNow - dateTime).TotalSeconds).ToString("F0")}");//GATest
                    break;
                case PartitionOperationType.Format:
                    GAHelper.SendGAReport(GACategory.UserCat4, GAction.FormatExecuted,
                        $"{execResult}_{partitionLetterStr}_{partitionSizeStr}_{GetSystemType(taskInfo.Source)}_{taskInfo.Source.Block_size}->{GetPartitionLetterInfo(taskInfo.Target)}_{GetPartitionSizeInfo(taskInfo.Target)}_{GetSystemType(taskInfo.Target)}_{taskInfo.Target.Block_size}_{ SizeStringHelper.GetFormatString((DateTime.UtcNow - dateTime).TotalSeconds, 2)}");//GATest
                    break;
                case PartitionOperationType.Create:
                    GAHelper.SendGAReport(GACategory.UserCat4, GAction.CreateExecuted,
                        $"{execResult}_{GetPartitionLetterInfo(taskInfo.Target)}_{GetPartitionSizeInfo(taskInfo.Target)}_{GetSystemType(taskInfo.Target)}_{taskInfo.Target.Block_size}_{SizeStringHelper.GetFormatString((DateTime.UtcNow - dateTime).TotalSeconds, 2)}");//GATest
                    break;
                case PartitionOperationType.Split:
                    GAHelper.SendGAReport(GACategory.UserCat4, GAction.SplitExecuted,
                        $"{execResult}_{partitionLetterStr}_{partitionSizeStr}_{GetSystemType(taskInfo.Source)}_{taskInfo.Source.Block_size}->{GetPartitionLetterInfo(taskInfo.NewTarget)}_{GetPartitionSizeInfo(taskInfo.NewTarget)}_{GetSystemType(taskInfo.NewTarget)}_{taskInfo.NewTarget.Block_size}_{SizeStringHelper.GetFormatString((DateTime.UtcNow - dateTime).TotalSeconds, 2)}");//GATest
                    break;
                case PartitionOperationType.Merge:
                    GAHelper.SendGAReport(GACategory.UserCat4, GAction.MergeExecuted,
                        $"{execResult}_{partitionLetterStr}_{partitionSizeStr}_{GetSystemType(taskInfo.Source)}_{taskInfo.Source.Block_size}_{GetPartitionLetterInfo(taskInfo.NewTarget)}_{GetPartitionSizeInfo(taskInfo.NewTarget)}_{GetSystemType(taskInfo.NewTarget)}_{taskInfo.NewTarget.Block_size}->{GetPartitionLetterInfo(taskInfo.Target)}_{GetPartitionSizeInfo(taskInfo.Target)}_{GetSystemType(taskInfo.Target)}_{taskInfo.Target.Block_size}_{SizeStringHelper.GetFormatString((DateTime.UtcNow - dateTime).TotalSeconds, 2)}");//GATest
                    break;
                case PartitionOperationType.Resize:
                    GAHelper.SendGAReport(GACategory.UserCat4, GAction.ResizeExecuted,
                        $"{execResult}_{partitionLetterStr}_{partitionSystemFlag}_{partitionSizeStr}_{GetSystemType(taskInfo.Source)}_{taskInfo.Source.Block_size}->{taskInfo.Target.Mount_point}_{GetMSize(taskInfo.Target.Total_size)}_Null_{GetMSize(taskInfo.Target.FrontSize)}_Null_{GetMSize(taskInfo.Target.BackSize)}_{SizeStringHelper.GetFormatString((DateTime.UtcNow - dateTime).TotalSeconds, 2)}");//GATest
                    break;
                case PartitionOperationType.Extend:
                    StringBuilder sb = new StringBuilder();
                    if (taskInfo.NewTargets != null && taskInfo.NewTargets.Any())
                    {
                        foreach (var item in taskInfo.NewTargets)
                        {
                            // Each extended partition adds "mountpoint_free/total_" in whole MiB.
                            // The trailing underscore lets the elapsed time follow directly after
                            // the last entry.
                            sb.Append($"{item.Partition.Mount_point}_{(item.Partition.Free_size / Math.Pow(1024, 2)):F0}/{(item.Partition.Total_size / Math.Pow(1024, 2)):F0}_");
                        }
                    }
                    GAHelper.SendGAReport(GACategory.UserCat4, GAction.AdDiskLayoutExecuted,
                        $"{execResult}_{partitionLetterStr}_{partitionSystemFlag}_{partitionSizeStr}_{GetSystemType(taskInfo.Source)}_{taskInfo.Source.Block_size}->{sb.ToString()}{SizeStringHelper.GetFormatString((DateTime.UtcNow - dateTime).TotalSeconds, 2)}");//GATest

                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// A null partition gives an empty string. An empty mount point or the "*:" placeholder
        /// gives "Null:". Otherwise the mount point is returned as stored, for example "C:".
        /// </summary>
        public static string GetPartitionLetterInfo(PartitionInfo partitionInfo)
        {
            if (partitionInfo == null) return string.Empty;
            return (!string.IsNullOrEmpty(partitionInfo.Mount_point) && (partitionInfo.Mount_point != "*:")) ? partitionInfo.Mount_point : "Null:";
        }
        /// <summary>
        /// Free and total sizes in whole MiB; 1073741824 free of 10737418240 bytes gives
        /// "1024/10240". A null partition gives an empty string.
        /// </summary>
        public static string GetPartitionSizeInfo(PartitionInfo partitionInfo)
        {
            if (partitionInfo == null) return string.Empty;
            return $"{(partitionInfo.Free_size / Math.Pow(1024, 2)).ToString("F0")}/{(partitionInfo.Total_size / Math.Pow(1024, 2)).ToString("F0")}";
        }
        /// <summary>
        /// Zero or negative sizes give "0". Otherwise the size is whole MiB, so 5242880 bytes gives
        /// "5".
        /// </summary>
        public static string GetMSize(double size)
        {
            return (size > 0) ? $"{(size / Math.Pow(1024, 2)).ToString("F0")}" : "0";
        }
        /// <summary>
        /// Data-bearing partition types (None, Normal, ESP, Unallocated) report their file system.
        /// Reserved types (MSR, OEM, WRE) report the partition type name instead. Any other type,
        /// and a null partition, give "UNKNOWN".
        /// </summary>
        public static string GetSystemType(PartitionInfo partitionInfo)
        {
            if (partitionInfo == null) return "UNKNOWN";

            switch (partitionInfo.Partition_type)
            {
                case PartitionType.None:
                case PartitionType.Normal:
                case PartitionType.ESP:
                case PartitionType.Unallocated:
                    return $"{partitionInfo.System_type}";
                case PartitionType.MSR:
                case PartitionType.OEM:
                case PartitionType.WRE:
                    return $"{partitionInfo.Partition_type}";

                default:
                    return "UNKNOWN";
            }
        }


        /// <summary>
        /// The label starts with the disk's Dpt_type and total size in MiB. Then come six fields
        /// per partition, each ending in "_". Last come the enabled operation type codes run
        /// together. It is sent through GAAppOneTimeEx, so an identical label is reported once per
        /// process, while any change in layout or enabled operations produces a new report. A null
        /// disk or one with no partitions sends nothing.
        /// </summary>
        public static void GAClickDisk(DiskInfo diskInfo, List<PartitionOperation> partitionOperations)
        {
            if (!(diskInfo?.Partitions?.Any() ?? false))
                return;
            StringBuilder labelBuilder = new StringBuilder();

            labelBuilder.Append($"{diskInfo.Dpt_type}_{(diskInfo.Total_size / Math.Pow(1024, 2)):F0}_");
            foreach (var partitionInfo in diskInfo.Partitions)
            {
                // System partitions show "System" in place of their type. A Bitlocker_status with
                // numeric value 0 gives "N", and any other value gives "Y".
                labelBuilder.Append($"{GetPartitionLetterInfo(partitionInfo)}_{(partitionInfo.Is_system_partition ? "System" : $"{partitionInfo.Partition_type}")}_{GetPartitionSizeInfo(partitionInfo)}_{GetSystemType(partitionInfo)}_{partitionInfo.Block_size}_{((int)partitionInfo.Bitlocker_status == 0 ? "N" : "Y")}_");
            }
            // partitionOperations must not be null.
            labelBuilder.Append(String.Join("", partitionOperations.Where(s => s.IsEnabled).Select(t => (int)t.Type)) ?? "");


            GAAppOneTimeEx(GACategory.UserOperation, GAction.ClickDisk, labelBuilder.ToString());
        }


        /// <summary>
        /// Uses the same per-partition fields as GAClickDisk for a single partition, followed by
        /// the enabled operation codes. It is deduplicated by exact label in the same way, and a
        /// null partition sends nothing.
        /// </summary>
        public static void GAClickPartition(PartitionInfo partitionInfo, List<PartitionOperation> partitionOperations)
        {
            if (partitionInfo == null)
                return;

            GAAppOneTimeEx(GACategory.Operator, GAction.ClickPition, $"{GetPartitionLetterInfo(partitionInfo)}_{(partitionInfo.Is_system_partition ? "System" : $"{partitionInfo.Partition_type}")}_{GetPartitionSizeInfo(partitionInfo)}_{GetSystemType(partitionInfo)}_{partitionInfo.Block_size}_{((int)partitionInfo.Bitlocker_status == 0 ? "N" : "Y")}_{String.Join("", partitionOperations.Where(s => s.IsEnabled).Select(t => (int)t.Type))}");
        }

        /// <summary>
        /// Fills Label1 to Label6 only when disk, partition and task are all non-null; otherwise
        /// the dictionary is returned empty. GAExcuteTaskFinish adds Label7 to the result before
        /// sending.
        /// </summary>
        public static Dictionary<string, string> GAPartitionInfo(DiskInfo disk, PartitionInfo partition, TaskInfo task)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            if (disk != null && partition != null && task != null)
            {
                // Local versus External is decided by Is_system_disk here, whereas
                // SendGaDiskLayout uses Is_external. Label4 joins five flags with "_", writing
                // "Null" for each one that is false. In Label5, equal free and total sizes give
                // "100%" without dividing, which also covers a zero-sized partition. Otherwise the
                // ratio is formatted with the "0%" pattern.
                dic.Add("Label1", disk.Is_system_disk ? "Local" : "External");
                //Label2 分区
                dic.Add("Label2", partition?.Mount_point ?? "*:");
                //Label3 操作
                dic.Add("Label3", $"{task.Type}");
                //Label4 标志
                dic.Add("Label4", (partition.Is_system_partition ? "SystemPartition" : "Null") + "_" + (partition.Is_set_Vmemory ? "VmemoryPartition" : "Null") + "_" + (partition.IsExistCurrentProcess() ? "ProcessInstallPartition" : "Null") + "_" + ((partition.Bitlocker_status == BitLockerStatus.Lock || partition.Bitlocker_status == BitLockerStatus.Unlock) ? "BitlockerPartition" : "Null") + "_" + (partition.Partition_type == PartitionType.Normal ? "NormalPartition" : "Null"));
                //Label5 剩余
                dic.Add("Label5", (partition.Free_size == partition.Total_size) ? "100%" : ((partition.Free_size / partition.Total_size).ToString("0%")) ?? "");
                //Label6 native
                dic.Add("Label6", (task.IsNativeTask ? "Native" : "Normal") ?? "");
            }

            return dic;
        }

        /// <summary>
        /// Label1 is the task type. Label2 joins four flags with "_", for example
        /// "SystemPartition_Null_Null_Null". A null task gives an empty dictionary, and task.Source
        /// must be non-null.
        /// </summary>
        public static Dictionary<string, string> GANativeTaskInfo(TaskInfo task)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            if (task != null)
            {
                dic.Add("Label1", $"{task.Type}");
                dic.Add("Label2", (task.Source.Is_system_partition ? "SystemPartition" : "Null") + "_" + (task.Source.Is_set_Vmemory ? "VmemoryPartition" : "Null") + "_" + (task.Source.IsExistCurrentProcess() ? "ProcessInstallPartition" : "Null") + "_" + ((task.Source.Bitlocker_status == BitLockerStatus.Lock || task.Source.Bitlocker_status == BitLockerStatus.Unlock) ? "BitlockerPartition" : "Null"));
            }

            return dic;
        }

        /// <summary>
        /// Reports each disk's layout once, keyed by Device_id in DicSendDiskInfos. It sends two
        /// reports: the partition codes with the partition-table type, and the sizes of unallocated
        /// regions. Disks that are null or have no partitions send nothing.
        /// </summary>
        public static void SendGaDiskLayout(DiskInfo diskInfo)
        {
            if (diskInfo?.Partitions?.Any() ?? false)
            {
                // The id is recorded only after both reports are sent, at the end of the method.
                if (DicSendDiskInfos.ContainsKey(diskInfo.Device_id))
                    return;
                Dictionary<string, string> dic1 = new Dictionary<string, string>();
                Dictionary<string, string> dic2 = new Dictionary<string, string>();
                dic1.Add("Label1", diskInfo.Is_external ? "External" : "Local");
                dic2.Add("Label1", diskInfo.Is_external ? "External" : "Local");
                StringBuilder sb = new StringBuilder();
                StringBuilder unknownSizeBuilder = new StringBuilder();
                foreach (var item in diskInfo.Partitions)
                {
                    if (sb.Length > 0)
                        sb.Append("_");
                    // Each partition becomes a short code joined by "_". An ESP, an MSR, an NTFS
                    // C: and a free region give "EFI_MSR_C:-NTFS_UL". A locked BitLocker volume
                    // shows "-BL" in place of its file system.
                    switch (item.Partition_type)
                    {
                        case PartitionType.None:
                            sb.Append("UK");
                            break;
                        case PartitionType.Normal:
                            if (item.Bitlocker_status == BitLockerStatus.Lock)
                            {
                                sb.Append($"{item.Mount_point}-BL");
                            }
                            else
                            {
                                sb.Append($"{item.Mount_point}-{item.System_type}");
                            }
                            break;
                        case PartitionType.ESP:
                            sb.Append("EFI");
                            break;
                        case PartitionType.MSR:
                            sb.Append("MSR");
                            break;
                        case PartitionType.Unallocated:
                            sb.Append("UL");
                            if (unknownSizeBuilder.Length > 0)
                                unknownSizeBuilder.Append("_");
                            // Unallocated sizes are collected separately and joined with "_".
                            // Label2 of the second report is "0" when there are none.
                            unknownSizeBuilder.Append(SizeStringHelper.ByteToString(item.Total_size) ?? "");
                            break;
                        case PartitionType.OEM:
                            sb.Append("OEM");
                            break;
                        case PartitionType.WRE:
                            sb.Append("WRE");
                            break;
                        case PartitionType.Other:
                            sb.Append("Other");
                            break;
                    }
                }
                dic1.Add("Label2", sb.ToString());
                dic1.Add("Label3", $"{diskInfo.Dpt_type}");
                dic2.Add("Label2", unknownSizeBuilder.Length > 0 ? unknownSizeBuilder.ToString() : "0");
                GAHelper.SendMultiGAReport(GACategory.Disk, GAction.DiskLayout, dic1);
                GAHelper.SendMultiGAReport(GACategory.Disk, GAction.ULSize, dic2);
                // The disk's Index is stored as the value, but only the key is checked in this
                // method.
                DicSendDiskInfos.Add(diskInfo.Device_id, diskInfo.Index);
            }
        }

        /// <summary>
        /// Device ids of disks whose layout has been sent. Add would throw on a duplicate key,
        /// which is why SendGaDiskLayout checks ContainsKey first.
        /// </summary>
        public static Dictionary<string, int> DicSendDiskInfos = new Dictionary<string, int>();
        /// <summary>
        /// 是否首次进入RUN
        /// </summary>
        public static bool IsFirstRun = false;

        /// <summary>
        /// Looks up the "Locator" resource and sends nothing if it is not a ViewModelLocator. The
        /// label records the last migration view type, then the partition manager's state. A
        /// completed result comes first, then the executing state, and otherwise "PartationMain",
        /// for example "systemmigrate_X_partition_ExecuteTasking". If neither is set, the label is
        /// empty but is still sent synchronously.
        /// </summary>
        public static void GASendCrash()
        {
            if (!(Application.Current.Resources["Locator"] is ViewModelLocator myLocator))
                return;
            StringBuilder sb = new StringBuilder();
            if (myLocator?.LastSystemMigration != null)
            {
                sb.Append($"systemmigrate_{myLocator?.LastSystemMigration?.ViewType}_");
            }
            if (myLocator?.LastPartitionManager != null)
            {
                string status = string.Empty;
                if (myLocator.LastPartitionManager.CompletedStatus.HasValue)
                {
                    status = myLocator.LastPartitionManager.CompletedStatus.Value ? "ExcuteSuccess" : "ExcuteFail";
                }
                else if (myLocator.LastPartitionManager.IsExecuteTasking)
                {
                    status = "ExecuteTasking";
                }
                else
                {
                    status = "PartationMain";
                }
                sb.Append("partition_" + status);
            }
            GAHelper.SendGAReportSync(GACategory.Crash, GAction.CrashPopup, sb.ToString());
        }

        /// <summary>
        /// _appOneTime is keyed by action alone; _appOneTimeEx is keyed by action plus label.
        /// </summary>
        private static readonly List<GAction> _appOneTime = new List<GAction>();
        private static readonly List<string> _appOneTimeEx = new List<string>();
        /// <summary>
        /// Only the first call for a given action sends. Later calls with the same action are
        /// ignored even if the category or label differs.
        /// </summary>
        public static void GAAppOneTime(GACategory category, GAction action, string label = "Null")
        {
            if (!_appOneTime.Contains(action))
            {
                _appOneTime.Add(action);
                GAHelper.SendGAReport(category, action, label);
            }
        }
        public static void GAAppOneTimeEx(GACategory category, GAction action, string label = "Null")
        {
            // Because the label is part of the key, the same action with a new label sends again,
            // while an exact repeat does not.
            string key = $"{action}_{label}";
            if (!_appOneTimeEx.Contains(key))
            {
                _appOneTimeEx.Add(key);
                GAHelper.SendGAReport(category, action, label);
            }
        }

        /// <summary>
        /// One-shot flag. When it is set, SendAfterRegist reports only the next function name and
        /// then clears it, so later calls send nothing until the flag is set again.
        /// </summary>
        public static bool RegisterSuccess { get; set; } = false;
        public static void SendAfterRegist(string funcName)
        {
            if (RegisterSuccess)
            {
                GAHelper.SendGAReport(GACategory.Buy, GAction.AfterRegist, funcName);
                RegisterSuccess = false;
            }
        }
    }
}
