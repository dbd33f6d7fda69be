/*
 * Turns backup, restore and backup-management actions into analytics events sent through GAHelper.
 * The three public nullable timestamps are read by SendConfigTime and SendTypeToExcutingTime,
 * which report the gap between two wizard steps only when both are set and in order. The other
 * methods assemble a label dictionary from their arguments, the task list in
 * BackupTaskManager.Instance and file sizes on disk. They then hand it to SendMultiGAReport or
 * SendGAReport. Missing files and absent values are reported as the text Null rather than skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WindowsPartitionManager.Managers;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    public static class GAUserBackUpOperation
    {
        /// <summary>
        /// 主要是创建备份任务的时间
        /// </summary>
        public static DateTime? CreateBackupTaskTime { get; set; }

        /// <summary>
        /// 点击备份类型展示界面的时间
        /// </summary>
        public static DateTime? SelectBackUpTypeTime { get; set; }

        /// <summary>
        /// 点击开始备份的时间
        /// </summary>
        public static DateTime? StartBackUpTaskTime { get; set; }

        public static void SendConfigTime()
        {
            // Example: created at 12:00:00 and type chosen at 12:00:45 gives the label 45s;
            // fractional seconds print as they are, e.g. 45.5s. Nothing is sent if either time is
            // null or the two are equal or reversed.
            if (CreateBackupTaskTime != null 
                && SelectBackUpTypeTime != null 
                && SelectBackUpTypeTime>CreateBackupTaskTime)
            {
                GAHelper.SendGAReport(GACategory.BackupActivity,GAction.ConfigBeforeBackup,$"{(SelectBackUpTypeTime - CreateBackupTaskTime).Value.TotalSeconds}s");
            }
        }

        public static void SendTypeToExcutingTime()
        {
            // Same rule for the gap from type selection to start: both times are needed and the
            // start must be strictly later, otherwise nothing is sent.
            if (StartBackUpTaskTime!=null 
                && SelectBackUpTypeTime!=null
                &&StartBackUpTaskTime > SelectBackUpTypeTime)
            {
                GAHelper.SendGAReport(GACategory.BackupActivity,GAction.BackupLoading, $"{(StartBackUpTaskTime - SelectBackUpTypeTime).Value.TotalSeconds}s");
            }
        }
        /// <summary>
        /// 统计修复失败后导入的文件大小，类型
        /// </summary>
        /// <param name="state"></param>
        /// <param name="importFrom"></param>
        /// <param name="type"></param>
        /// <param name="filePath"></param>
        public static void SendClickImportInRestore(string state, string importFrom, string type, string filePath)
        {
            // Size in bytes, or Null when the path does not exist, so the third label reads e.g.
            // File_1048576 or OS_Null.
            string fileSizeString = File.Exists(filePath)
                ? $"{new FileInfo(filePath).Length}"
                : "Null";
            var dict = new Dictionary<string, string>();
            dict.Add("Lable1", state);
            dict.Add("Lable2", importFrom);
            // Maps the UI type names to the names used in reports; any other value passes through
            // unchanged.
            switch (type)
            {
                case "Files":
                    type = "File";
                    break;
                case "System":
                    type = "OS";
                    break;
                case "Disk":
                    type = "Partition";
                    break;
            }
            dict.Add("Lable3", type + "_" + fileSizeString);
            GAHelper.SendMultiGAReport(GACategory.ManageBackup, GAction.ClickImportInRestore, dict);
        }

        /// <summary>
        /// 删除备份任务
        /// </summary>
        /// <param name="taskGuid"></param>
        /// <param name="isDeleteFile"></param>
        public static void SendDeleteBackupWork(string taskGuid, bool isDeleteFile)
        {
            var dict = new Dictionary<string, string>();
            // A GUID matching no task gives a count of 0 instead of an error, so the event is
            // still sent.
            var result = BackupTaskManager.Instance.BackupTasks.FirstOrDefault(a => a.BackupTask_Guid == taskGuid);
            int backupDocNumber = result?.BackupSuccessDocuments?.Count() ?? 0;
            dict.Add("Lable1", $"{backupDocNumber}");
            dict.Add("Lable2", isDeleteFile ? "yes" : "no");
            GAHelper.SendMultiGAReport(GACategory.ManageBackup, GAction.DeleteBackupWork, dict);
        }

        /// <summary>
        /// 删除备份文件
        /// </summary>
        /// <param name="docFile_Guid"></param>
        /// <param name="isDeleteFile"></param>
        public static void SendDeleteBackupFile(string docFile_Guid, bool isDeleteFile)
        {
            // Searches the successful documents of every task for the GUID; an unknown GUID sends
            // nothing.
            var successdoc = BackupTaskManager.Instance.BackupTasks.SelectMany(e => e.BackupSuccessDocuments).FirstOrDefault(a => a.Backup_Guid == docFile_Guid);
            if (successdoc == null)
            {
                return;
            }
            long size = 0;
            // Size stays 0 when the path is empty or the file is gone.
            if (!string.IsNullOrEmpty(successdoc.BackupFile_Path) && File.Exists(successdoc.BackupFile_Path))
            {
                size = new FileInfo(successdoc.BackupFile_Path).Length;
            }
            BackupTaskData result = BackupTaskManager.Instance.BackupTasks.FirstOrDefault(s=>s.BackupTask_Guid == successdoc.BackupTask_Guid);
            string backup_type = "Null";
            // The event is sent only when the owning task is found. None or an unlisted type
            // leaves backup_type as Null: a 2048-byte system backup gives Manage_OS_2048, an
            // unknown type with no file gives Manage_Null_0.
            if (result != null)
            {
                switch (result.BackupTask_Type)
                {
                    case BackupTaskType.FilesBackup:
                        backup_type = "File";
                        break;
                    case BackupTaskType.SystemBackup:
                        backup_type = "OS";
                        break;
                    case BackupTaskType.DiskOrPartitionBackup:
                        backup_type = "Partition";
                        break;
                    case BackupTaskType.UserImpartBackup:
                        backup_type = "UserImport";
                        break;
                    case BackupTaskType.None:
                    default:
                        break;
                }
                GAHelper.SendGAReport(GACategory.BackupHistory,GAction.DeleteBackupFile, $"Manage_{backup_type}_{size}");
            }
        }

        /// <summary>
        /// 备份完成后 统计GA 成功才统计备份文件类型
        /// </summary>
        /// <param name="excuteResult"></param>
        /// <param name="fileFormatInfos"></param>
        /// <param name="errorCode"></param>
        /// <param name="failedFileCount"></param>
        /// <param name="totalFileCount"></param>
        /// <param name="backUpType"></param>
        public static void SendBackupFinish(string excuteResult, List<FileBackUpPipeFormatInfo> fileFormatInfos, ErrorCode errorCode, long failedFileCount, long totalFileCount, string backUpType
            ,string backup_Time,string backupFilePath)
        {
            var dict = new Dictionary<string, string>();
            // Each key from Lable1 to Lable7 is added exactly once, so Dictionary.Add never meets
            // a duplicate.
            dict.Add("Lable1", excuteResult??"");
            // Format details are reported only for the exact result Succ; any other value,
            // including null, gets Null for Lable2 and Lable3.
            if (excuteResult=="Succ")
            {
                if (fileFormatInfos!=null && fileFormatInfos.Any())
                {
                    var sb = new StringBuilder();
                    foreach (var fileFormatInfo in fileFormatInfos)
                    {
                        // Entries are joined with no separator: jpg with count 3 and doc with
                        // count 2 give jpg_3doc_2.
                        sb.Append($"{fileFormatInfo.Fmt}_{fileFormatInfo.Count}");
                    }
                    dict.Add("Lable2", sb.ToString());
                }
                else
                {
                    dict.Add("Lable2", "Null");
                }
                // Size is added only when there is exactly one format, e.g. pdf_20480_4; several
                // formats give Null.
                if (fileFormatInfos != null && fileFormatInfos.Count==1)
                {
                    dict.Add("Lable3", $"{fileFormatInfos[0].Fmt}_{fileFormatInfos[0].Size}_{fileFormatInfos[0].Count}");
                }
                else
                {
                    dict.Add("Lable3", "Null");
                }
            }
            else
            {
                dict.Add("Lable2", "Null");
                dict.Add("Lable3", "Null");
            }
            // The numeric error code is sent only for the exact result Fail; Succ, Stop or
            // anything else gives Null.
            dict.Add("Lable4", excuteResult == "Fail"?$"{(int)errorCode}":"Null");
            //备份成功率
            double successRate = 0;
            try
            {
                // With no files the rate stays 0 and grades C. Example: 100 files with 20 failures
                // gives 80 / 100 = 0.8, grade A.
                if (totalFileCount > 0)
                {
                    successRate = (double)(totalFileCount - failedFileCount) / totalFileCount;
                }
            }
            catch
            {
                successRate = 0;
            }
            // The four ranges do not overlap and cover every value, so exactly one grade is added:
            // S from 0.9, A from 0.75, B from 0.5, C below. More failures than files gives a
            // negative rate and C.
            if(successRate >= 0.9)
            {
                dict.Add("Lable5", "S");
            }
            if (successRate >= 0.75 && successRate < 0.9)
            {
                dict.Add("Lable5", "A");
            }
            if (successRate >= 0.50 && successRate < 0.75)
            {
                dict.Add("Lable5", "B");
            }
            if (successRate < 0.50)
            {
                dict.Add("Lable5", "C");
            }
            dict.Add("Lable6", backUpType??"");
            // Pairs the formatted file size with the caller's time text; a missing file gives
            // Null_ followed by the time.
            if (File.Exists(backupFilePath))
            {
                dict.Add("Lable7", SizeStringHelper.ByteToString(new FileInfo(backupFilePath).Length) + "_" + backup_Time);
            }
            else
            { 
                dict.Add("Lable7", "Null_" + backup_Time);
            }
            GAHelper.SendMultiGAReport(GACategory.BackupInformation, GAction.BackupFinish, dict);
        }

        /// <summary>
        /// 修复完成后统计GA
        /// </summary>
        /// <param name="excuteResult"></param>
        /// <param name="fileFormatInfos"></param>
        /// <param name="errorCode"></param>
        /// <param name="failedFileCount"></param>
        /// <param name="totalFileCount"></param>
        /// <param name="backUpType"></param>
        /// <param name="backup_Time"></param>
        /// <param name="backupFilePath"></param>
        public static void SendRestoreFinish(string excuteResult, List<FileBackUpPipeFormatInfo> fileFormatInfos, ErrorCode errorCode, long failedFileCount, long totalFileCount, string backUpType
            , string backup_Time, string backupFilePath)
        {
            var dict = new Dictionary<string, string>();
            dict.Add("Lable1", excuteResult ?? "");
            // Unlike SendBackupFinish, format details apply only to successful File restores. The
            // success grade is computed only for File and is Null for every other type.
            if (backUpType == "File" && excuteResult == "Succ")
            {
                if (fileFormatInfos != null && fileFormatInfos.Any())
                {
                    var sb = new StringBuilder();
                    foreach (var fileFormatInfo in fileFormatInfos)
                    {
                        sb.Append($"{fileFormatInfo.Fmt}_{fileFormatInfo.Count}");
                    }
                    dict.Add("Lable2", sb.ToString());
                }
                else
                {
                    dict.Add("Lable2", "Null");
                }
                if (fileFormatInfos != null && fileFormatInfos.Count == 1)
                {
                    dict.Add("Lable3", $"{fileFormatInfos[0].Fmt}_{fileFormatInfos[0].Size}_{fileFormatInfos[0].Count}");
                }
                else
                {
                    dict.Add("Lable3", "Null");
                }
            }
            else
            {
                dict.Add("Lable2", "Null");
                dict.Add("Lable3", "Null");
            }
            dict.Add("Lable4", excuteResult == "Fail" ? $"{(int)errorCode}" : "Null");
            if (backUpType == "File")
            {
                //备份成功率
                double successRate = 0;
                try
                {
                    // Same grading as in SendBackupFinish: 50 files with 10 failures gives 0.8,
                    // grade A; zero files gives C.
                    if (totalFileCount > 0)
                    {
                        successRate = (double)(totalFileCount - failedFileCount) / totalFileCount;
                    }
                }
                catch
                {
                    successRate = 0;
                }
                if (successRate >= 0.9)
                {
                    dict.Add("Lable5", "S");
                }
                if (successRate >= 0.75 && successRate < 0.9)
                {
                    dict.Add("Lable5", "A");
                }
                if (successRate >= 0.50 && successRate < 0.75)
                {
                    dict.Add("Lable5", "B");
                }
                if (successRate < 0.50)
                {
                    dict.Add("Lable5", "C");
                }
            }
            else
            {
                dict.Add("Lable5", "Null");
            }
           
            dict.Add("Lable6", backUpType ?? "");
            // Same Lable7 layout as SendBackupFinish: size text and time, or Null_ and the time
            // when the file is missing.
            if (File.Exists(backupFilePath))
            {
                dict.Add("Lable7", SizeStringHelper.ByteToString(new FileInfo(backupFilePath).Length) + "_" + backup_Time);
            }
            else
            {
                dict.Add("Lable7", "Null_" + backup_Time);
            }
            GAHelper.SendMultiGAReport(GACategory.RestoreProcess, GAction.RestoreFinish, dict);
        }

        
        /// <summary>
        /// 备份完成后统计 备份 OS  失败 成功 文件大小
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="size"></param>
        /// <param name="time"></param>
        public static void SendBackupFinishOS(ErrorCode errorCode,long size,string time)
        {
            var dict = new Dictionary<string, string>();
            // ErrorCode.None gives Succ and ErrorCode.Stop gives Stop; every other code is Fail.
            // Label2 carries the code's name, and the keys in these two methods are spelled Label1
            // to Label4.
            dict.Add("Label1",errorCode == ErrorCode.None?"Succ": (errorCode == ErrorCode.Stop?"Stop":"Fail"));
            dict.Add("Label2", string.Format("{0}",errorCode));
            dict.Add("Label3","OS");
            // Joins the formatted size, the time text and a trailing M, e.g. time 15 ends the
            // label with _15M.
            dict.Add("Label4",SizeStringHelper.ByteToString(size)+"_"+time+"M");

            GAHelper.SendMultiGAReport(GACategory.BackupInformation,GAction.BackupFinishOS,dict);
        }

        /// <summary>
        /// 分区备份统计
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="size"></param>
        /// <param name="time"></param>
        public static void SendBackupFinishPart(ErrorCode errorCode, long size, string time)
        {
            var dict = new Dictionary<string, string>();
            // Same layout and Succ, Stop and Fail rule as SendBackupFinishOS, with Partition as
            // the type.
            dict.Add("Label1", errorCode == ErrorCode.None ? "Succ" : (errorCode == ErrorCode.Stop ? "Stop" : "Fail"));
            dict.Add("Label2", $"{errorCode}");
            dict.Add("Label3", "Partition");
            dict.Add("Label4", SizeStringHelper.ByteToString(size) + "_" + time+"M");
            GAHelper.SendMultiGAReport(GACategory.BackupInformation, GAction.BackupFinishPart, dict);
        }

        public static void SendBackupFrequency(string backupType, long backupSize)
        {
            try
            {
                // Sorts the successful documents of all tasks by success time ascending, so
                // FirstOrDefault picks the earliest success, not the latest. The interval runs
                // from that time to now.
                var lastBackupTask = BackupTaskManager.Instance.BackupTasks?
                    .SelectMany(e => e.BackupSuccessDocuments)?
                    .OrderBy(s=>s.Backup_Success_Time)?
                    .ToList();
                if (lastBackupTask != null && lastBackupTask.Any())
                {
                    DateTime? lastBackupTime = lastBackupTask.FirstOrDefault()?.Backup_Success_Time;
                    // A null success time sends nothing.
                    if (lastBackupTime != null)
                    {
                        string backupInterval = GetFormattedInterval(lastBackupTime.Value, DateTime.Now);
                        var dict = new Dictionary<string, string>()
                        {
                            { "Label1", backupInterval ?? "" },
                            {
                                "Label2", backupType + "_" + SizeStringHelper.ByteToString(backupSize)
                            }
                        };
                        GAHelper.SendMultiGAReport(GACategory.BackupInformation, GAction.BackupFrequency, dict);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Picks the largest unit whose rounded count reaches 1, rounding halves away from zero, so
        /// a unit can round up: 12 hours is 0.5 days and gives 1Day, 36 hours gives 2Days, 30
        /// minutes gives 1Hour, 29 seconds gives 29Seconds. Only a count of exactly 1 drops the s.
        /// A start after the end falls through to negative seconds, e.g. -5Seconds.
        /// </summary>
        public static string GetFormattedInterval(DateTime startTime, DateTime endTime)
        {
            TimeSpan interval = endTime - startTime;

            int days = (int)Math.Round(interval.TotalDays, MidpointRounding.AwayFromZero);
            if (days >= 1)
            {
                return $"{days}Day{(days != 1 ? "s" : "")}";
            }

            int hours = (int)Math.Round(interval.TotalHours, MidpointRounding.AwayFromZero);
            if (hours >= 1)
            {
                return $"{hours}Hour{(hours != 1 ? "s" : "")}";
            }

            int minutes = (int)Math.Round(interval.TotalMinutes, MidpointRounding.AwayFromZero);
            if (minutes >= 1)
            {
                return $"{minutes}Minute{(minutes != 1 ? "s" : "")}";
            }

            int seconds = (int)Math.Round(interval.TotalSeconds, MidpointRounding.AwayFromZero);
            return $"{seconds}Second{(seconds != 1 ? "s" : "")}";
        }
    }
}
