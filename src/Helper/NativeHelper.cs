/*
 * Collects partition commands for a native program that runs at boot, then writes them to a config
 * file and registers that program to start at boot. The commands are kept per task in static
 * dictionaries keyed by task id. The task converters call BuildNativeInfo to append NativeInfo
 * entries. UnDoCommands and ResumeCommands move a task's list between the active and resume
 * dictionaries, and RefreshNativeInfo realigns stored offsets after partitions are edited.
 * ExcuteCommand combines the [Devices] text from ConvertDiskInfo with either the DPT text or the
 * [Commands] text from BuildNativeCommand, then copies files and edits the registry. Because all
 * state is static and shared, Reset must run before a fresh batch of tasks.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    public static class NativeHelper
    {
        /// <summary>
        /// int struct: The key refers to the identifying mark of which task added the NativeInfo in DicNativeCommands;
        /// List<NativeInfo>: The commands which used to be run in pmnative;
        /// </summary>
        public static Dictionary<int, List<NativeInfo>> DicNativeCommands = new Dictionary<int, List<NativeInfo>>();

        /// <summary>
        /// Holds command lists taken out by UnDoCommands, under the same task id, so that
        /// ResumeCommands can put them back unchanged.
        /// </summary>
        public static Dictionary<int, List<NativeInfo>> DicResumeNativeCommands = new Dictionary<int, List<NativeInfo>>();

        /// <summary>
        /// Text appended to PMCONFIG in place of the [Commands] section when ExcuteCommand is
        /// called with isConvertDpt; Reset does not clear it.
        /// </summary>
        public static StringBuilder ConvertDptBuilder { get; set; } = new StringBuilder();

        private static int _diskIndex = 0;
        /// <summary>
        /// Each read of the getter increments before returning, so it hands out a new number every
        /// time: after Reset the first read gives 1 and the second gives 2. Any read, including one
        /// made for logging, uses up a value. Setting 5 makes the next read return 6.
        /// </summary>
        public static int DiskIndex
        {
            get
            {
                _diskIndex++;
                return _diskIndex;
            }
            set
            {
                _diskIndex = value;
            }
        }

        private static int _partitionIndex = 0;
        /// <summary>
        /// Uses the same increment-on-read pattern as DiskIndex, but the setter ignores the
        /// assigned value and zeroes the counter, so the next read returns 1 whatever was assigned.
        /// </summary>
        public static int PartitionIndex
        {
            get
            {
                _partitionIndex++;
                return _partitionIndex;
            }
            set
            {
                _partitionIndex = 0;
            }
        }

        /// <summary>
        /// Clears both command dictionaries and both counters; ConvertDptBuilder keeps its content.
        /// </summary>
        public static void Reset()
        {
            DicNativeCommands?.Clear();
            DicResumeNativeCommands?.Clear();
            _diskIndex = 0;
            _partitionIndex = 0;
        }

        /// <summary>
        /// Moves the task's list out of the active dictionary into the resume dictionary, replacing
        /// any list already saved for that id. If the task has no active list, nothing changes and
        /// any earlier saved list stays.
        /// </summary>
        public static void UnDoCommands(TaskInfo task)
        {
            DicNativeCommands.TryGetValue(task.Id, out var dic);
            if (dic != null)
            {
                DicNativeCommands.Remove(task.Id);
                if (DicResumeNativeCommands.ContainsKey(task.Id))
                {
                    DicResumeNativeCommands[task.Id] = dic;
                }
                else
                {
                    DicResumeNativeCommands.Add(task.Id, dic);
                }
            }
        }

        /// <summary>
        /// Mirror of UnDoCommands: puts the saved list back as the task's active list, overwriting
        /// any list added since, and drops it from the resume dictionary.
        /// </summary>
        public static void ResumeCommands(TaskInfo task)
        {
            DicResumeNativeCommands.TryGetValue(task.Id, out var dic);
            if (dic != null)
            {
                DicResumeNativeCommands.Remove(task.Id);
                if (DicNativeCommands.ContainsKey(task.Id))
                {
                    DicNativeCommands[task.Id] = dic;
                }
                else
                {
                    DicNativeCommands.Add(task.Id, dic);
                }
            }
        }

        /// <summary>
        /// Returns null for a null or empty list, and ExcuteCommand then appends only a line break.
        /// Each disk writes its index, its table type as an int, its signature, a quoted GUID and
        /// its size. The partition block follows only when the disk has partitions; otherwise no
        /// PartitionsCount line is written for that disk.
        /// </summary>
        public static string ConvertDiskInfo(List<DiskInfo> diskInfoCollection)
        {
            //  Check if diskinfos is null or empty, return directly
            if (diskInfoCollection != null && diskInfoCollection.Any())
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("[Devices]");
                builder.AppendLine(string.Format("DisksCount:{0}", diskInfoCollection.Count));
                foreach (var diskInfo in diskInfoCollection)
                {
                    builder.AppendLine(string.Format("DiskIndex:{0}", diskInfo.NativeDiskIndex));
                    builder.AppendLine(string.Format("DiskPTType:{0}", (int)diskInfo.Dpt_type));
                    builder.AppendLine(string.Format("DiskSignature:{0}", diskInfo.Signature));
                    builder.AppendLine(string.Format("DiskGUID:\"{0}\"", diskInfo.Guid));
                    builder.AppendLine(string.Format("DiskTotalSize:{0}", diskInfo.Total_size));
                    if (diskInfo.Partitions?.Any() == true)
                    {
                        // Unallocated entries are filtered out, and the count and the loop both
                        // read this same filter, so PartitionsCount always equals the number of
                        // partition blocks written.
                        var ps = diskInfo.Partitions.Where(s => s.Partition_type != PartitionType.Unallocated);
                        builder.AppendLine(string.Format("PartitionsCount:{0}", ps.Count()));
                        foreach (var partition in ps)
                        {
                            builder.AppendLine(string.Format("PartitionIndex:{0}", partition.NativePartitionIndex));
                            builder.AppendLine(string.Format("PartitionStartOffset:{0}", partition.Disk_offset));
                            builder.AppendLine(string.Format("PartitionTotalSize:{0}", partition.Total_size));
                            builder.AppendLine(string.Format("PartitionBlockSize:{0}", partition.Block_size));
                            // Type comes from the partition's original type, while ExtType below
                            // comes from its current Partition_type.
                            builder.AppendLine(string.Format("PartitionType:{0}", (int)PartitionInfo.GetNativePartitionType(partition.Origin_partition_type)));
                            builder.AppendLine(string.Format("PartitionFileSystem:{0}", (int)partition.System_type));
                            builder.AppendLine(string.Format("PartitionExtType:{0}", (int)PartitionInfo.GetNativePartitionExType(partition.Partition_type)));
                        }
                    }
                }
                return builder.ToString();
            }
            return null;
        }

        /// <summary>
        /// Split disk case, the NatvieInfo will add the Resize and Create command for the original partition and new created partition;
        /// </summary>
        /// <param name="task">The split TaskInfo;</param>
        public static void ConvertSpiltTaskCommand(TaskInfo task)
        {
            // Only native tasks record commands. The resize of the original partition is added
            // before the create of the new one, so it comes first in the task's list and in the
            // written file.
            if (task.IsNativeTask)
            {
                BuildNativeInfo(task, NativeExcuteType.ResizeMoveNative, task.Target);
                BuildNativeInfo(task, NativeExcuteType.CreateNative, task.NewTarget);
            }
        }

        /// <summary>
        /// Resize or Move disk case, the NatvieInfo will add the ResizeMove command for own partition;
        /// </summary>
        public static void ConvertResizeTaskCommand(TaskInfo task)
        {
            if (task.IsNativeTask)
            {
                BuildNativeInfo(task, NativeExcuteType.ResizeMoveNative, task.Target);
            }
        }
        /// <summary>
        /// Extend disk case, the NatvieInfo will add the ResizeMove command for link partition;
        /// </summary>
        public static void ConvertExtendTaskCommand(TaskInfo task)
        {
            // Unlike the other converters, this one does not check IsNativeTask. ps starts as the
            // source disk's allocated partitions, which is the old layout, and nps holds the
            // target disk's, which is the new layout. mps holds the targets that have a device id
            // and are not unallocated. rps collects, in the order they are accepted, the
            // partitions whose position or size changed, and that order becomes the order of the
            // ResizeMove commands.
            List<PartitionInfo> rps = new List<PartitionInfo>();
            List<PartitionInfo> ps = new List<PartitionInfo>(task.SourceDisk.Partitions.Where(s => s.Partition_type != PartitionType.Unallocated));
            List<PartitionInfo> nps = new List<PartitionInfo>(task.TargetDisk.Partitions.Where(s => s.Partition_type != PartitionType.Unallocated));
            List<MultiPartitionInfo> mps = new List<MultiPartitionInfo>(task.NewTargets.Where(p => !string.IsNullOrWhiteSpace(p.Partition.Device_id) && p.Partition.Partition_type != PartitionType.Unallocated));
            // Runs up to NewTargets.Count passes. In each pass a target is swapped to its new
            // layout only if no other partition in ps starts or ends strictly inside the span
            // covering its old and new extents; otherwise it is retried in the next pass. Example:
            // old A is 0..99 and B is 100..199, while new A is 0..149 and B is 150..199. In pass
            // 1, A's span 0..149 contains B's start of 100, so A is deferred, and B is accepted.
            // In pass 2 A fits, giving rps = [B, A], so B shrinks before A grows.
            for (int i = 0; i < task.NewTargets.Count; i++)
            {
                // Stops early once every target has been placed; targets that still collide after
                // the last pass produce no command.
                if (mps == null || !mps.Any())
                {
                    break;
                }
                var newmps = new List<MultiPartitionInfo>();
                foreach (var target in mps)
                {
                    var oldPartition = ps.FirstOrDefault(s => s.Device_id == target.Partition.Device_id);
                    var newPartition = nps.FirstOrDefault(s => s.Device_id == target.Partition.Device_id);
                    // The span starts at the smaller of the two offsets and ends at the larger of
                    // the two inclusive end positions (offset + size - 1).
                    double startOffest = oldPartition.Disk_offset > newPartition.Disk_offset ? newPartition.Disk_offset : oldPartition.Disk_offset;
                    double endOffest = oldPartition.Disk_offset + oldPartition.Total_size > newPartition.Disk_offset + newPartition.Total_size ? oldPartition.Disk_offset + oldPartition.Total_size - 1 : newPartition.Disk_offset + newPartition.Total_size - 1;
                    if (!ps.Where(s => s.Device_id != oldPartition.Device_id).Any(t => (t.Disk_offset > startOffest && t.Disk_offset < endOffest) ||
                        (t.Disk_offset + t.Total_size - 1 > startOffest && t.Disk_offset + t.Total_size - 1 < endOffest)))
                    {
                        // Replaces the old entry at the same index, so later checks test against
                        // this partition's new position.
                        int index = ps.IndexOf(oldPartition);
                        ps.Remove(oldPartition);
                        ps.Insert(index, newPartition);
                        // A partition whose offset and size are unchanged is still swapped into
                        // ps, but it gets no command.
                        if (oldPartition.Disk_offset != newPartition.Disk_offset || oldPartition.Total_size != newPartition.Total_size)
                            rps.Add(newPartition);
                    }
                    else
                    {
                        newmps.Add(target);
                    }
                }
                mps = newmps;
            }
            foreach (var partition in rps)
            {
                BuildNativeInfo(task, NativeExcuteType.ResizeMoveNative, partition);
            }
        }

        /// <summary>
        /// Format disk case, The Format NativeInfo will be added if the task is a native task;
        /// </summary>
        public static void ConvertFormatTaskCommand(TaskInfo task)
        {
            // Records a format command for the task's target only when the task is native.
            if (task.IsNativeTask)
            {
                BuildNativeInfo(task, NativeExcuteType.FormatNative, task.Target);
            }
        }

        /// <summary>
        /// Records a ResizeMove for the given partition when the task is native; the command's disk
        /// data comes from task.SourceDisk.
        /// </summary>
        public static void BuildResizeMoveCommand(TaskInfo task, DiskInfo diskInfo, PartitionInfo partition)
        {
            if (task.IsNativeTask)
            {
                BuildNativeInfo(task, NativeExcuteType.ResizeMoveNative, partition);
            }
        }

        /// <summary>
        /// Add the Convert NativeInfo if the task is a native task;
        /// </summary>
        /// <param name="task">The target task;</param>
        /// <param name="partition">The working partition;</param>
        public static void BuildConvertCommand(TaskInfo task, PartitionInfo partition)
        {
            if (task.IsNativeTask)
            {
                BuildNativeInfo(task, NativeExcuteType.ConvertNative, partition);
            }
        }

        /// <summary>
        /// Write all native commands into PMCONFIG file;
        /// Copy the file into windows directory;
        /// Copy and save the pmnative.exe into system32 dircetory;
        /// Using the registry editor insert "autocheck pmnative" at the beginning of the HKEY_LOCAL_MACHINE\SYSTEM\ControlSet001\Control\Session Manager\BootExecute value;
        /// Using the registry editor change the HKEY_LOCAL_MACHINE\SYSTEM\ControlSet001\Control\Session Manager\Memory Management\DisablePagingExecutive value let it is 1;
        /// </summary>
        public static bool ExcuteCommand(List<DiskInfo> diskInfoCollection, bool isConvertDpt)
        {
            // Every step runs inside one try block: a missing source file, a registry error or any
            // other exception is logged and returns false. Steps that already completed, such as
            // files copied or deleted, stay in place.
            try
            {
                StringBuilder nativeBuilder = new StringBuilder();
                nativeBuilder.AppendLine(NativeHelper.ConvertDiskInfo(diskInfoCollection));
                // In DPT conversion mode the [Commands] section is not written at all. Both EFI
                // loaders are copied from the application folder into the Windows folder,
                // replacing any existing copy.
                if (isConvertDpt)
                {
                    nativeBuilder.AppendLine(NativeHelper.ConvertDptBuilder.ToString());
                    var efiFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "bootia32.efi");
                    if (File.Exists(efiFile))
                        File.Delete(efiFile);
                    File.Copy(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "bootia32.efi"), efiFile, true);
                    efiFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "bootx64.efi");
                    if (File.Exists(efiFile))
                        File.Delete(efiFile);
                    File.Copy(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "bootx64.efi"), efiFile, true);
                }
                else
                {
                    nativeBuilder.AppendLine(NativeHelper.BuildNativeCommand());
                }
                // PMCONFIG in the Windows folder is deleted, then reopened and truncated to zero.
                // It is written as UTF-8 without a byte order mark, and WriteLine adds one more
                // line break after the builder's text.
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "PMCONFIG");
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    fs.Seek(0, SeekOrigin.Begin);
                    fs.SetLength(0);
                    UTF8Encoding utf8Encoding = new UTF8Encoding(false);
                    using (StreamWriter streamWriter = new StreamWriter(fs, utf8Encoding))
                    {
                        streamWriter.WriteLine(nativeBuilder.ToString());
                    }
                }
                // Copies the finished config back into the application folder, then copies
                // pmnative.exe into System32, overwriting any copy already there.
                File.Copy(path, Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "PMCONFIG"), true);
                File.Copy(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "pmnative.exe"), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "System32", "pmnative.exe"), true);

                // Edits ControlSet001 rather than CurrentControlSet. Every BootExecute entry
                // containing "autocheck pmnative" is removed and one is inserted at index 0, so
                // repeated runs leave exactly one such entry, placed first. If BootExecute is
                // absent, the cast yields null, ToList throws, and the method returns false
                // through the catch.
                RegistryKey sessionRegistryKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\ControlSet001\Control\Session Manager", true);
                if (sessionRegistryKey != null)
                {
                    List<string> oldvalues = ((string[])sessionRegistryKey.GetValue("BootExecute")).ToList();
                    oldvalues.RemoveAll(s => s.Contains("autocheck pmnative"));
                    oldvalues.Insert(0, "autocheck pmnative");
                    string[] values = oldvalues.ToArray();
                    sessionRegistryKey.SetValue("BootExecute", values);
                    sessionRegistryKey.Close();
                }

                // Passing an int makes SetValue store a DWORD of 1 for DisablePagingExecutive.
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\ControlSet001\Control\Session Manager\Memory Management", true);
                if (registryKey != null)
                {
                    registryKey.SetValue("DisablePagingExecutive", 1);
                    registryKey.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Info("ExcuteCommand Failed");
                LoggerHelper.Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Build the NativeInfo object and add it into DicNativeCommands;
        /// </summary>
        /// <param name="task">The related TaskInfo;</param>
        /// <param name="type">The NativeInfo type;</param>
        /// <param name="partition">The working partition;</param>
        public static void BuildNativeInfo(TaskInfo task, NativeExcuteType type, PartitionInfo partition)
        {
            // When the task already has a list, that same list object is reused, so entries build
            // up per task in call order. A new task gets an empty list registered before the first
            // entry is added. Each entry is built from task.SourceDisk and the given partition.
            List<NativeInfo> nativeInfos = new List<NativeInfo>();
            if (DicNativeCommands.ContainsKey(task.Id))
            {
                DicNativeCommands.TryGetValue(task.Id, out nativeInfos);
            }
            else
            {
                DicNativeCommands.Add(task.Id, nativeInfos);
            }
            nativeInfos.Add(NativeInfo.CreateInfo(type, task.SourceDisk, partition));
        }

        /// <summary>
        /// Build PMCONFIG content if DicNativeCommands is not empty;
        /// </summary>
        public static string BuildNativeCommand()
        {
            // Returns an empty string when there are no commands. Lists are emitted in ascending
            // task id order, and each task's entries keep their insertion order. CommandsCount is
            // the total across all tasks.
            StringBuilder nativeBuilder = new StringBuilder();
            if (DicNativeCommands?.Any() == true)
            {
                nativeBuilder.AppendLine("[Commands]");
                var ncs = DicNativeCommands.OrderBy(s => s.Key).SelectMany(s => s.Value);

                nativeBuilder.AppendLine(string.Format("CommandsCount:{0}", ncs.Count()));
                foreach (var nc in ncs)
                {
                    switch (nc.NativeType)
                    {
                        case NativeExcuteType.ResizeMoveNative:
                            //ResizeMovePartition:DiskIndex:PartitionIndex:NewStartOffset:NewTotalSize
                            nativeBuilder.AppendLine(string.Format("ResizeMovePartition: DiskIndex:{0} PartitionIndex:{1} NewStartOffset:{2} NewTotalSize:{3}",
                           nc.Disk_NativeIndex, nc.Partition_NativeIndex, nc.Partition_offset, nc.Partition_Total_size));
                            break;
                        case NativeExcuteType.CreateNative:
                            //CreatePartition:DiskIndex, PartitionIndex, StartOffset, TotalSize, BlockSize, Type, FileSystem, ExtType, Bootable, Label, Letter
                            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                            // Bootable is always 0 and the label is quoted. Letter is written as
                            // the ASCII code of the first character left after colons are removed,
                            // so "D:" gives 68.
                            nativeBuilder.AppendLine(string.Format("CreatePartition: DiskIndex:{0} PartitionIndex:{1} StartOffset:{2} TotalSize:{3} BlockSize:{4} Type:{5} FileSystem:{6} ExtType:{7} Bootable:0 Label:\"{8}\" Letter:{9}",
                                nc.Disk_NativeIndex, nc.Partition_NativeIndex, nc.Partition_offset, nc.Partition_Total_size, nc.Partition_Block_Size, (int)PartitionInfo.GetNativePartitionType(nc.Origin_partition_type), (int)nc.Partition_SystemType,
                                (int)PartitionInfo.GetNativePartitionExType(nc.PartitionType), nc.Partition_Name, (int)asciiEncoding.GetBytes(nc.Partition_Letter.Replace(":", ""))[0]));
                            break;
                        // Quick is written as 1 unless IsFullFormat is set, in which case it is 0.
                        case NativeExcuteType.FormatNative:
                            //FormatPartition:DiskIndex, PartitionIndex, NewFileSystem, Quick
                            nativeBuilder.AppendLine(string.Format("FormatPartition: DiskIndex:{0} PartitionIndex:{1} NewFileSystem:{2} Quick:{3}",
                                nc.Disk_NativeIndex, nc.Partition_NativeIndex, (int)nc.Partition_SystemType, nc.IsFullFormat ? 0 : 1));
                            break;
                        // NewType is derived from the entry's original partition type, mapped
                        // through GetNativePartitionType.
                        case NativeExcuteType.ConvertNative:
                            //ConvertPartition:DiskIndex, PartitionIndex, NewType
                            nativeBuilder.AppendLine(string.Format("ConvertPartition: DiskIndex:{0} PartitionIndex:{1} NewType:{2}",
                                nc.Disk_NativeIndex, nc.Partition_NativeIndex, (int)PartitionInfo.GetNativePartitionType(nc.Origin_partition_type)));
                            break;
                    }
                }
            }
            return nativeBuilder.ToString();
        }

        /// <summary>
        /// Refresh every NativeInfo Offset, Total_size or other information which used by kernel process;
        /// When the option listed having been changed by user, the NativeInfo must be synced;
        /// Undo case is as well;
        /// </summary>
        public static void RefreshNativeInfo(List<DiskInfo> diskInfos)
        {
            // Each task's disk is found through the device id of the first entry in its list, so
            // all entries in one list are looked up on that disk. A partition must match both the
            // device id and the Uuid. Entries whose disk or partition is not found are skipped.
            foreach (var dicNative in DicNativeCommands)
            {
                var diskInfo = diskInfos.FirstOrDefault(s => s.Device_id == dicNative.Value.First().Disk_Device_id);
                if (diskInfo == null)
                {
                    continue;
                }
                foreach (var nativeInfo in dicNative.Value)
                {
                    var partition = diskInfo.Partitions.FirstOrDefault(s => s.Device_id == nativeInfo.Partition_Device_Id && s.Uuid == nativeInfo.Partition_Uuid);
                    if (partition == null)
                    {
                        continue;
                    }
                    if (partition.Disk_offset != nativeInfo.Partition_offset)
                    {
                        // When the partition now starts later, the offset becomes the partition
                        // offset minus whole blocks of the gap, and the size shrinks by the same
                        // amount so the end stays fixed. Example: partition offset 1000, stored
                        // offset 700, block size 128. The gap is 300, which is 2 whole blocks or
                        // 256, so the new offset is 744 and the size drops by 44.
                        if (partition.Disk_offset > nativeInfo.Partition_offset)
                        {
                            var mp = Math.Floor((double)((partition.Disk_offset - nativeInfo.Partition_offset) / partition.Block_size)) * partition.Block_size;
                            var offset = partition.Disk_offset - (long)mp;
                            nativeInfo.Partition_Total_size += (nativeInfo.Partition_offset - offset);
                            nativeInfo.Partition_offset = offset;
                        }
                        else
                        {
                            // When the partition now starts earlier, the offset moves forward by
                            // whole blocks plus one more block, and the size shrinks to keep the
                            // end fixed. Example: partition offset 500, stored offset 700, block
                            // size 128. The gap is 200, so the shift is 128 + 128 = 256, the new
                            // offset is 756, and the size drops by 56.
                            var mp = Math.Floor((double)((nativeInfo.Partition_offset - partition.Disk_offset) / partition.Block_size)) * partition.Block_size + partition.Block_size;
                            var offset = partition.Disk_offset + (long)mp;
                            nativeInfo.Partition_Total_size -= (offset - nativeInfo.Partition_offset);
                            nativeInfo.Partition_offset = offset;
                        }
                        // Native indexes are refreshed only for entries whose offset changed. The
                        // partition object in diskInfos is then overwritten with the adjusted
                        // offset and size, so the caller's model changes too.
                        nativeInfo.Disk_NativeIndex = diskInfo.NativeDiskIndex;
                        nativeInfo.Partition_NativeIndex = partition.NativePartitionIndex;
                        partition.Disk_offset = nativeInfo.Partition_offset;
                        partition.Total_size = nativeInfo.Partition_Total_size;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the distinct drive letters named by any command that also appear as a mount
        /// point on any partition in diskInfos, compared as exact strings. The values are letters,
        /// not partition ids.
        /// </summary>
        public static List<string> GetCheckPartitionIds(List<DiskInfo> diskInfos)
        {
            List<NativeInfo> ncs = DicNativeCommands.SelectMany(s => s.Value).ToList();
            var letters = diskInfos.SelectMany(s => s.Partitions).Select(t => t.Mount_point).Where(p => !string.IsNullOrEmpty(p)).ToList();
            var Ids = new List<string>();
            foreach (var nc in ncs)
            {
                if (!string.IsNullOrEmpty(nc.Partition_Letter) && letters.Contains(nc.Partition_Letter) && !Ids.Contains(nc.Partition_Letter))
                {
                    Ids.Add(nc.Partition_Letter);
                }
            }
            return Ids;
        }

        /// <summary>
        /// Returns true only for an Extend operation on a partition that holds virtual memory, is
        /// the system partition, or passes IsExistCurrentProcess.
        /// </summary>
        public static bool CheckIsNativeTask(PartitionOperation operation, PartitionInfo partitionInfo)
        {
            if ((partitionInfo.Is_set_Vmemory || partitionInfo.Is_system_partition || partitionInfo.IsExistCurrentProcess()) &&
                operation.Type == PartitionOperationType.Extend)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works only when GetSystemVersion reports Win10 or Win11, and that method also reports
        /// Win10 for any version it does not recognise. The service is stopped through a piped cmd
        /// session, and ReadToEnd waits until cmd exits. The driver file is then copied into
        /// System32 when present beside the executable. File.Copy sits outside the try blocks, so
        /// its exceptions reach the caller.
        /// </summary>
        public static bool InstallDrive()
        {//not verify pmdriver version
            var sys = GetSystemVersion();
            if (sys == WindowsVersionType.Win10 || sys == WindowsVersionType.Win11)
            {
                // The service key is opened only to learn whether the service is already
                // registered. When it exists, the method just closes it and returns true without
                // recreating the service.
                RegistryKey pmdriverRegistryKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\pmdiskdriver", true);
                string destPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "pmdiskdriver.sys");
                string sourcePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "pmdiskdriver.sys");
                //sc stop driver
                try
                {
                    Process p = new Process();
                    p.StartInfo.FileName = "cmd.exe";
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.RedirectStandardInput = true;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.RedirectStandardError = true;
                    p.StartInfo.CreateNoWindow = true;
                    p.Start();
                    //Stop Driver
                    p.StandardInput.WriteLine("sc stop pmdiskdriver");
                    p.StandardInput.WriteLine("exit");
                    var result = p.StandardOutput.ReadToEnd();
                    LogHelper.Instance.Info("StopDrive----------------------------");
                    LogHelper.Instance.Info(result);
                }
                catch(Exception exception)
                {
                    LoggerHelper.Log.Error(exception);
                    return false;
                }
                if (File.Exists(sourcePath))
                {
                    File.Copy(sourcePath, destPath, true);
                }
                if (pmdriverRegistryKey == null)
                {
                    try
                    {
                        Process p = new Process();
                        p.StartInfo.FileName = "cmd.exe";
                        p.StartInfo.UseShellExecute = false;
                        p.StartInfo.RedirectStandardInput = true;
                        p.StartInfo.RedirectStandardOutput = true;
                        p.StartInfo.RedirectStandardError = true;
                        p.StartInfo.CreateNoWindow = true;
                        p.Start();
                        //Install
                        p.StandardInput.WriteLine("sc create pmdiskdriver binpath= system32\\pmdiskdriver.sys type= kernel start= demand");
                        p.StandardInput.WriteLine("exit");
                        var result = p.StandardOutput.ReadToEnd();
                        LogHelper.Instance.Info("InstallDrive----------------------------");
                        LogHelper.Instance.Info(result);
                    }
                    catch(Exception exception)
                    {
                        LoggerHelper.Log.Error(exception);
                        return false;
                    }
                    return true;
                }
                pmdriverRegistryKey?.Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The build number is checked first because Windows 11 still reports major version 10.
        /// Anything not matched, for example 6.0, falls back to Win10.
        /// </summary>
        public static WindowsVersionType GetSystemVersion()
        {
            WindowsVersionType windowsVersion = WindowsVersionType.Win10;
            Version version = Environment.OSVersion.Version;
            if (version.Build >= 22000)
            {
                windowsVersion = WindowsVersionType.Win11;
            }
            else if (version.Major == 10)
            {
                windowsVersion = WindowsVersionType.Win10;
            }
            else if (version.Major == 6 && version.Minor == 3)
            {
                windowsVersion = WindowsVersionType.Win81;
            }
            else if (version.Major == 6 && version.Minor == 2)
            {
                windowsVersion = WindowsVersionType.Win8;
            }
            else if (version.Major == 6 && version.Minor == 1)
            {
                windowsVersion = WindowsVersionType.Win7;
            }
            return windowsVersion;
        }

        /// <summary>
        /// Uses the same checks as GetSystemVersion, but returns an empty string when nothing
        /// matches.
        /// </summary>
        public static string GetSystemVersionStr()
        {
            string str = "";
            Version version = Environment.OSVersion.Version;
            if (version.Build >= 22000)
            {
                str = "Windows 11";
            }
            else if (version.Major == 10)
            {
                str = "Windows 10";
            }
            else if (version.Major == 6 && version.Minor == 3)
            {
                str = "Windows 81";
            }
            else if (version.Major == 6 && version.Minor == 2)
            {
                str = "Windows 8";
            }
            else if (version.Major == 6 && version.Minor == 1)
            {
                str = "Windows 7";
            }
            return str;
        }
    }
}
