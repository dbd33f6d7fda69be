using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using TS.MvvmLight.Messaging;
using WindowsPartitionManager.Dialogs;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using Xunit;

namespace WindowsPartitionManager.Tests
{
    /// <summary>
    /// Restore of a system backup inside the PE: the dialog view model the PE page opens with the
    /// previewed source disk, the chosen target disk and the backup document. The page itself and
    /// the disk clone page touch WPF (MessageDialog, Application) on every path, so they are not
    /// entered here.
    /// </summary>
    public class PERestoreTests
    {
        private const long MiB = 1048576;

        /// <summary>
        /// An MBR disk whose partitions lie back to back from 1 MiB, 100 MiB each: P primary, F free
        /// primary slot, L logical.
        /// </summary>
        private static DiskInfo Disk(string layout)
        {
            return new DiskInfo
            {
                Dpt_type = PartitionTableType.MBR,
                Name = "Disk 1",
                Device_id = @"\\.\PhysicalDrive1",
                Sector_size = 512,
                Partitions = new ObservableCollection<PartitionInfo>(layout.Select((c, i) => new PartitionInfo
                {
                    Index = i,
                    Disk_offset = (1 + 100 * i) * MiB,
                    Total_size = 100 * MiB,
                    Partition_type = c == 'F' ? PartitionType.Unallocated : PartitionType.Normal,
                    Origin_partition_type = c == 'P' ? OriginPartitionType.PRIMARY : c == 'F' ? OriginPartitionType.PRIMARY_UNPARTITIONED : OriginPartitionType.LOGICAL,
                }))
            };
        }

        /// <summary>
        /// The previewed source disk: (offset, size) in MiB and the MBR entry type of each partition.
        /// </summary>
        private static DiskPartitionManagerItem Source(PartitionTableType type, params (long offset, long size, OriginPartitionType origin)[] parts)
        {
            return new DiskPartitionManagerItem
            {
                DptType = type,
                DiskMD5 = "md5",
                PartitionManagerItems = new ObservableCollection<PartitionManagerItem>(parts.Select(p => new PartitionManagerItem
                {
                    PartOffset = p.offset * MiB,
                    PartSize = p.size * MiB,
                    OriginType = p.origin,
                    IsChecked = true,
                }))
            };
        }

        private static SystemBackupRestorePEVM Restore(DiskPartitionManagerItem source, DiskInfo target)
        {
            return new SystemBackupRestorePEVM(source, target, new BackupSuccessDocument { BackupFile_Path = @"E:\backup\system.bk", Backup_Name = "system" });
        }

        /// <summary>
        /// The request the dialog sent and keeps for Retry.
        /// </summary>
        private static DiskRestorePipeMsgSendInfo Plan(SystemBackupRestorePEVM vm)
        {
            return (DiskRestorePipeMsgSendInfo)typeof(SystemBackupRestorePEVM).GetField("_diskPartSenddata", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vm);
        }

        [Theory]
        // The target is re-initialised with the source's table; MBR partitions go in disk order and
        // a logical one leaves 1 MiB after the previous partition.
        [InlineData("GPT", "GPT", "None,None", "1,21", "")]
        [InlineData("MBR", "MBR", "MainPart,LogicalPart", "1,52", "")]
        // A source without a table keeps the target's MBR table: its partitions are deleted and
        // each source partition takes the type the MBR check gives.
        [InlineData("NULL", "NONE", "MainPart,MainPart", "1,21", "1")]
        public void Restore_PlanFollowsSourceTable(string sourceType, string init, string types, string offsets, string deleted)
        {
            var target = Disk("PF");
            target.Partitions[1].IsChecked = true;
            var vm = Restore(Source(Enum.Parse<PartitionTableType>(sourceType), (150, 20, OriginPartitionType.LOGICAL), (1, 50, OriginPartitionType.PRIMARY)), target);
            try
            {
                var plan = Plan(vm);
                var disk = Assert.Single(plan.Disk_infos);
                Assert.Equal(@"E:\backup\system.bk", plan.Backup_file_path);
                Assert.Equal(("md5", @"\\.\PhysicalDrive1", 512L, init, true), (disk.Disk_md5, disk.Target_disk_path, disk.Target_sector_size, disk.Init_disk_type.ToString(), disk.Is_repair_boot));
                Assert.Equal(types, string.Join(",", disk.Part_infos.Select(p => p.Target_part_type)));
                Assert.Equal(offsets, string.Join(",", disk.Part_infos.Select(p => p.Target_part_offset / MiB)));
                Assert.Equal(deleted, string.Join(",", disk.Target_del_part_offsets.Select(o => o / MiB)));
                Assert.Equal(2, disk.Part_infos.Select(p => p.Target_letter).Distinct().Count());
                Assert.Equal((PEBackupRestoreProcessViewType.BackupRestoring, ErrorCode.None, "Disk 1"), (vm.PEProcessViewType, vm.RestoreErrorCode, vm.SystemRestoreTargetPath));
            }
            finally
            {
                vm.ExecutePageUnLoaded.Execute(null);
            }
        }

        [Theory]
        // "done/total" progress replies in order; only request 11 with data type 2 is progress, the
        // bar never goes back and never reads full from progress alone.
        [InlineData(11, 2, "3/4", 0.75)]
        [InlineData(11, 2, "1/2,1/4", 0.5)]
        [InlineData(11, 2, "1/3,1/1", 0.33)]
        [InlineData(11, 5, "1/2", 0)]
        [InlineData(3, 2, "1/2", 0)]
        public void Restore_ProgressRepliesMoveTheBar(int requestCmd, int dataType, string replies, double expected)
        {
            var vm = Restore(Source(PartitionTableType.GPT, (1, 100, OriginPartitionType.NONE)), Disk("P"));
            try
            {
                foreach (var reply in replies.Split(','))
                {
                    var sizes = reply.Split('/');
                    Messenger.Default.Send(new BaseLibCommunicationInfo<string>
                    {
                        Request_cmd = requestCmd,
                        Status = StatusType.Excuting,
                        Data_type = dataType,
                        Data = $"{{\"restore_size\":{sizes[0]},\"restore_total_size\":{sizes[1]}}}"
                    }, ModuleIdType.BackUpAndRestore);
                }
                Assert.Equal(expected, vm.RestoreProgressValue);
            }
            finally
            {
                vm.ExecutePageUnLoaded.Execute(null);
            }
        }

        [Fact]
        public void Restore_WithoutTarget_FailsAndRetryReportsParameterError()
        {
            var vm = Restore(Source(PartitionTableType.GPT, (1, 100, OriginPartitionType.NONE)), null);
            try
            {
                Assert.Equal((PEBackupRestoreProcessViewType.BackupRestoreFailed, ErrorCode.Failed_Unkonow), (vm.PEProcessViewType, vm.RestoreErrorCode));
                vm.ExecuteRetryBackupRestore.Execute(null);
                Assert.Equal((PEBackupRestoreProcessViewType.BackupRestoreFailed, ErrorCode.ERROR_PARA), (vm.PEProcessViewType, vm.RestoreErrorCode));
                // Outside a running restore, close ends the dialog.
                bool closed = false;
                vm.CloseRequested += (s, e) => closed = true;
                vm.ExecuteCloseRestoreDialog.Execute(null);
                Assert.True(closed);
            }
            finally
            {
                vm.ExecutePageUnLoaded.Execute(null);
            }
        }

        [Theory]
        // Target partition kept on an MBR disk: layout (P primary, F free primary slot, L logical),
        // index of the target, number and total MiB of the source partitions, those already placed
        // as primary. A logical layout needs the sources plus 1 MiB per partition, one less after free
        // space.
        [InlineData("F", 0, 2, 99, 0, false, "LogicalPart")]
        [InlineData("FF", 1, 2, 99, 0, true, "LogicalPart")]
        [InlineData("PF", 1, 1, 100, 0, true, "MainPart")]
        [InlineData("PPPF", 3, 2, 98, 0, true, "LogicalPart")]
        [InlineData("PPPF", 3, 2, 98, 1, false, "None")]
        [InlineData("PPPP", 3, 1, 99, 0, true, "LogicalPart")]
        [InlineData("PPLF", 3, 2, 98, 0, true, "LogicalPart")]
        [InlineData("PLPF", 3, 2, 10, 0, false, "None")]
        [InlineData("PPPPP", 4, 1, 10, 0, false, "None")]
        public void MbrCheck_PrimaryLimitAndLogicalGap(string layout, int target, int count, long totalMiB, int placedPrimary, bool enabled, string type)
        {
            var disk = Disk(layout);
            var result = ((bool, TargetPartType))typeof(SystemBackupRestorePEVM).GetMethod("CheckMBRPartIsEnable", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance)
                .Invoke(null, new object[] { disk, disk.Partitions[target], count, totalMiB * MiB, placedPrimary });
            Assert.Equal((enabled, type), (result.Item1, result.Item2.ToString()));
        }
    }
}
