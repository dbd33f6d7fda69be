using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using CommonRegister.Helpers;
using TS.MvvmLight.Messaging;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;
using Xunit;

namespace WindowsPartitionManager.Tests
{
    /// <summary>
    /// The partition manager page and its task dialogs, joined as the page joins them: the page is
    /// loaded from the disk list the service gave (NamedPipeClient), a task and its dialog view
    /// model are built as the page's OnCreateTask builds them, and the dialog's confirm hands the
    /// task to the page's OnAddTask, which checks, aligns and queues it. OnCreateTask itself (and
    /// the menu, a WPF value converter) cannot be compiled without WPF here: it also builds the
    /// analysis view model, whose fields are WPF types.
    /// Theory data are strings and numbers: theory rows holding the program's own enums are
    /// dropped at discovery here.
    /// </summary>
    public class PartitionManagerTests : IDisposable
    {
        private const long MiB = 1048576;
        private const long GiB = 1024 * MiB;

        private readonly List<object> _recipients = new List<object>();

        public void Dispose()
        {
            foreach (var recipient in _recipients)
            {
                Messenger.Default.Unregister(recipient);
            }
            NamedPipeClient.Instance._diskInfos = null;
        }

        #region Helpers

        private static DiskInfo Disk(PartitionTableType dpt, DiskMediaType media = DiskMediaType.SSD, int index = 0, long total = 100 * GiB)
        {
            return new DiskInfo
            {
                Device_id = $@"\\.\PhysicalDrive-{Guid.NewGuid()}",
                Index = index,
                Dpt_type = dpt,
                Disk_type = media,
                Total_size = total,
                Is_migrate = true,
                Partitions = new ObservableCollection<PartitionInfo>()
            };
        }

        /// <summary>
        /// Adds a partition after the last one; free space when mount is null.
        /// </summary>
        private static PartitionInfo Add(DiskInfo disk, double size, string mount, FileSystemType fs = FileSystemType.NTFS,
            OriginPartitionType origin = OriginPartitionType.PRIMARY, double used = 0)
        {
            var last = disk.Partitions.LastOrDefault();
            bool free = mount == null;
            var part = new PartitionInfo
            {
                Disk_offset = last == null ? MiB : last.Disk_offset + (long)last.Total_size,
                Total_size = size,
                Used_size = used,
                Free_size = size - used,
                Block_size = 4096,
                Partition_type = free ? PartitionType.Unallocated : PartitionType.Normal,
                System_type = free ? FileSystemType.UNKNOWN : fs,
                Mount_point = free ? "*:" : mount,
                Device_id = free ? null : $@"\\?\Volume{{{Guid.NewGuid()}}}",
                Origin_partition_type = free && origin == OriginPartitionType.PRIMARY ? OriginPartitionType.PRIMARY_UNPARTITIONED : origin,
                OwerDisk = disk
            };
            disk.Partitions.Add(part);
            return part;
        }

        /// <summary>
        /// Loads the page as the program does after the service listed these disks.
        /// </summary>
        private PartitionManagerPageVM Load(params DiskInfo[] disks)
        {
            NamedPipeClient.Instance._diskInfos = disks.ToList();
            var page = new PartitionManagerPageVM();
            _recipients.Add(page);
            page.ExecutePageLoaded.Execute(null);
            return page;
        }

        /// <summary>
        /// The page's copy of a service partition (same position).
        /// </summary>
        private static PartitionInfo On(PartitionManagerPageVM page, DiskInfo disk, int position)
        {
            return page.DiskInfos.Single(d => d.Device_id == disk.Device_id).Partitions[position];
        }

        /// <summary>
        /// Selects the partition, builds the task and its dialog as OnCreateTask does and points
        /// the dialog's confirm at the page's OnAddTask.
        /// </summary>
        private static T Dialog<T>(PartitionManagerPageVM page, PartitionInfo part, PartitionOperationType type, Func<TaskInfo, T> create) where T : PartitionTaskVMBase
        {
            page.ExecutePartitionSelected.Execute(part);
            var task = TaskInfo.CreateTask(part, page.TaskList.Count + 1, type);
            task.IsNativeTask = NativeHelper.CheckIsNativeTask(new PartitionOperation { Type = type }, part);
            var vm = create(task);
            vm.AddTaskAction = task => Page(page, "OnAddTask", task);
            return vm;
        }

        /// <summary>
        /// Calls one of the page's own steps.
        /// </summary>
        private static void Page(PartitionManagerPageVM page, string step, TaskInfo task)
        {
            typeof(PartitionManagerPageVM).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { task });
        }

        /// <summary>
        /// A task queued without a dialog: OnCreateTask's own preparation step, then OnAddTask.
        /// </summary>
        private static TaskInfo Direct(PartitionManagerPageVM page, PartitionInfo part, PartitionOperationType type, string step)
        {
            page.ExecutePartitionSelected.Execute(part);
            var task = TaskInfo.CreateTask(part, page.TaskList.Count + 1, type);
            if (step != null)
            {
                Page(page, step, task);
            }
            Page(page, "OnAddTask", task);
            return task;
        }

        /// <summary>
        /// Grows the task's partition into the space after it, as the extend dialog does with a size
        /// taken from the partition after; returns that space.
        /// </summary>
        private static PartitionInfo TakeFromNext(TaskInfo task, long size)
        {
            var next = task.TargetDisk.Partitions[task.TargetDisk.Partitions.IndexOf(task.Target) + 1];
            task.Target.Total_size += size;
            task.Target.IsRelated = true;
            next.Disk_offset += size;
            next.Total_size -= size;
            next.IsRelated = true;
            return next;
        }

        private static TaskInfo Queued(PartitionManagerPageVM page, PartitionOperationType type)
        {
            var task = Assert.Single(page.TaskList);
            Assert.Equal(type, task.Type);
            // The planned disk takes the real one's place in the list the page shows.
            Assert.Contains(task.TargetDisk, page.DiskInfos);
            Assert.DoesNotContain(task.SourceDisk, page.DiskInfos);
            return task;
        }

        private class Reached : Exception
        {
            public Reached(string what) : base(what) { }
        }

        #endregion

        #region Disk list

        [Fact]
        public void LoadingThePageListsTheServiceDisksAndSelectsTheSystemPartition()
        {
            var system = Disk(PartitionTableType.GPT);
            system.Is_system_disk = true;
            var c = Add(system, 50 * GiB, "C:");
            c.Is_system_partition = true;
            Add(system, 20 * GiB, null);
            var mbr = Disk(PartitionTableType.MBR);
            Add(mbr, 10 * GiB, "D:");
            var free = Add(mbr, 100 * MiB, null);
            Add(mbr, 10 * GiB, "E:");
            Add(mbr, 9 * MiB, null);

            var page = Load(system, mbr);

            Assert.Equal(new[] { system.Device_id, mbr.Device_id }, page.DiskInfos.Select(d => d.Device_id));
            Assert.Equal(c.Device_id, page.CurrentPartition.Device_id);
            Assert.True(page.CurrentPartition.IsSelected);
            Assert.Equal(20 * GiB, On(page, system, 1).Total_size);
            // MBR free space loses 1 MiB at each end; what is left under 8 MiB is not shown.
            var shown = page.DiskInfos[1].Partitions.Single(p => p.Partition_type == PartitionType.Unallocated);
            Assert.Equal(free.Disk_offset + MiB, shown.Disk_offset);
            Assert.Equal(98 * MiB, shown.Total_size);
            Assert.Empty(page.TaskList);
        }

        /// <summary>
        /// The health panel is built from smartctl's JSON as SmartInfoHelper reads it; a raw
        /// counter past the int range (an SSD's total written) still gives a reading.
        /// </summary>
        [Fact]
        public void DiskHealthReadsSmartctlRawCountersOfAnySize()
        {
            var smart = "{\"ata_smart_attributes\":{\"table\":[{\"name\":\"Total_LBAs_Written\",\"worst\":100,\"raw\":{\"value\":5000000000,\"string\":\"5000000000\"}}]}}".DerializeJson<SmartInfo>();

            var shown = SmartInfoHelper.ConverterSmartInfo(smart);

            Assert.Equal(5000000000d, Assert.Single(shown.ShowAttributeCollection).OriginValue);
        }

        #endregion

        #region Operations

        /// <summary>
        /// Resize first asks the service how far the partitions can shrink (the loading tip), also
        /// when the partition was BitLocker-locked and the main window unlocked it; then the dialog.
        /// </summary>
        [Fact]
        public void ResizeShrinksThePartitionToWholeMiBAndQueuesItsMoves()
        {
            var disk = Disk(PartitionTableType.GPT);
            var d = Add(disk, 40 * GiB, "D:", used: 10 * GiB);
            Add(disk, 20 * GiB, null);
            d.Bitlocker_status = BitLockerStatus.Lock;
            var page = Load(disk);
            page.ExecutePartitionSelected.Execute(On(page, disk, 0));
            var recipient = new object();
            _recipients.Add(recipient);
            object unlock = null;
            Messenger.Default.Register<object>(recipient, MsgType.OpenBitLock, o => unlock = o);
            Messenger.Default.Register<TipsType>(recipient, t => throw new Reached(t.ToString()));
            page.ExecutePartitionOperation.Execute(new PartitionOperation { Type = PartitionOperationType.Resize });
            Assert.Same(page.CurrentPartition, unlock);
            Assert.Equal("LoadingTips", Assert.Throws<Reached>(() => Messenger.Default.Send(MsgType.OpenBitLock, MsgType.OpenBitLock)).Message);

            var vm = Dialog(page, On(page, disk, 0), PartitionOperationType.Resize, t => new ResizePartitionTaskVM(t));
            vm.ExecuteSpaceAdjustCompleted.Execute(null);
            long shrink = 5 * GiB + 12345;
            vm.NewTask.Target.Total_size -= shrink;
            vm.NewTask.Target.BackSize += shrink;
            vm.ExecuteSpaceAdjustCompleted.Execute(null);
            vm.ExecuteConfirm.Execute(null);

            var task = Queued(page, PartitionOperationType.Resize);
            Assert.Equal(35 * GiB - MiB, task.Target.Total_size);
            Assert.Equal(d.Disk_offset, task.Target.Disk_offset);
            var move = Assert.Single(task.ResizePartCollection);
            Assert.Equal(d.Device_id, move.Volume_id);
            Assert.Equal(40 * GiB, move.Source_part_size);
        }

        [Fact]
        public void ExtendGrowsIntoTheFreeSpaceAndAlignsEveryPartitionItMoves()
        {
            var disk = Disk(PartitionTableType.GPT);
            var d = Add(disk, 40 * GiB, "D:", used: 10 * GiB);
            var free = Add(disk, 20 * GiB, null);
            var page = Load(disk);
            // From the low-space tip the task is marked so the tip's next step follows it.
            DiskRiskTipHelper.IsLimitDiskNexDetail = true;

            var vm = Dialog(page, On(page, disk, 0), PartitionOperationType.Extend, t => new ExtendPartitionTaskVM(t));
            DiskRiskTipHelper.IsLimitDiskNexDetail = false;
            long grow = 5 * GiB + 5000;
            var rest = TakeFromNext(vm.NewTask, grow);
            vm.ExecuteConfirm.Execute(null);

            var task = Queued(page, PartitionOperationType.Extend);
            Assert.True(task.IsLimitDiskNexDetail);
            Assert.False(task.IsNativeTask);
            Assert.Equal(new[] { d.Device_id, null }, task.NewTargets.Select(t => t.Partition.Device_id));
            Assert.Equal(45 * GiB, task.Target.Total_size);
            Assert.Equal(0, rest.Disk_offset % 8192);
            Assert.InRange(rest.Disk_offset, free.Disk_offset + grow, free.Disk_offset + grow + 8192);
            Assert.Equal(0, rest.Total_size % MiB);
            Assert.Equal(rest.Total_size, rest.Free_size);
        }

        [Fact]
        public void CreatePlacesAnNtfsPartitionAlignedInsideTheFreeSpace()
        {
            var disk = Disk(PartitionTableType.GPT);
            Add(disk, 40 * GiB, "D:");
            var free = Add(disk, 20 * GiB, null);
            var page = Load(disk);

            var vm = Dialog(page, On(page, disk, 1), PartitionOperationType.Create, t => new CreatePartitionTaskVM(t, new List<string> { "D:" }));
            var target = vm.NewTask.Target;
            target.FrontSize = 10 * MiB + 100;
            target.Total_size = 10 * GiB + 777;
            target.BackSize = free.Total_size - target.FrontSize - target.Total_size;
            vm.ExecuteSpaceAdjustCompleted.Execute(null);
            vm.ExecuteConfirm.Execute(null);

            var task = Queued(page, PartitionOperationType.Create);
            Assert.Equal(PartitionType.Normal, task.Target.Partition_type);
            Assert.Equal(FileSystemType.NTFS, task.Target.System_type);
            Assert.Equal(0, task.Target.Disk_offset % 8192);
            Assert.InRange(task.Target.Disk_offset, free.Disk_offset + target.FrontSize, free.Disk_offset + target.FrontSize + 8192);
            Assert.Equal(10 * GiB, task.Target.Total_size);
            // The space left before and after stays free, as its own entries.
            Assert.Equal(3, task.TargetDisk.Partitions.Count(p => p.Partition_type == PartitionType.Unallocated) + 1);
        }

        /// <summary>
        /// MBR holds four primary entries and the extended one takes one of them: a new partition
        /// is primary while there is room and no logical neighbour, logical otherwise.
        /// </summary>
        [Theory]
        [InlineData(2, false, "PRIMARY_UNPARTITIONED", "PRIMARY")]
        [InlineData(3, false, "PRIMARY_UNPARTITIONED", "LOGICAL")]
        [InlineData(1, true, "PRIMARY_UNPARTITIONED", "LOGICAL")]
        [InlineData(1, false, "EXTENDED_UNPARTITIONED", "LOGICAL")]
        public void CreateOnMbrChoosesPrimaryOrLogical(int primaries, bool logicalAfter, string freeOrigin, string expected)
        {
            var disk = Disk(PartitionTableType.MBR);
            for (int i = 0; i < primaries; i++)
            {
                Add(disk, 10 * GiB, $"{(char)('D' + i)}:");
            }
            Add(disk, 20 * GiB, null, origin: Enum.Parse<OriginPartitionType>(freeOrigin));
            if (logicalAfter)
            {
                Add(disk, 10 * GiB, "L:", origin: OriginPartitionType.LOGICAL);
            }
            var page = Load(disk);

            var vm = Dialog(page, On(page, disk, primaries), PartitionOperationType.Create, t => new CreatePartitionTaskVM(t, null));
            vm.ExecuteConfirm.Execute(null);

            Assert.Equal(Enum.Parse<OriginPartitionType>(expected), Queued(page, PartitionOperationType.Create).Target.Origin_partition_type);
        }

        [Theory]
        [InlineData("GPT", 0)]
        [InlineData("MBR", MiB)]
        public void SplitCutsAWholeMiBPieceFromTheEndOfThePartition(string dpt, long mbrGap)
        {
            var disk = Disk(Enum.Parse<PartitionTableType>(dpt));
            var d = Add(disk, 40 * GiB, "D:", used: 10 * GiB - 1234567);
            var page = Load(disk);

            var vm = Dialog(page, On(page, disk, 0), PartitionOperationType.Split, t => new SplitPartitionTaskVM(t, new List<string> { "D:" }));
            vm.ExecuteConfirm.Execute(null);

            var task = Queued(page, PartitionOperationType.Split);
            Assert.Equal(FileSystemType.NTFS, task.NewTarget.System_type);
            double piece = task.NewTarget.Total_size + mbrGap;
            Assert.Equal(0, piece % MiB);
            Assert.Equal(d.Total_size - piece, task.Target.Total_size);
            // On MBR the new piece keeps a 1 MiB gap behind the kept one.
            Assert.Equal(task.Target.Disk_offset + (long)task.Target.Total_size + mbrGap, task.NewTarget.Disk_offset);
            Assert.Equal(d.Disk_offset + (long)d.Total_size, task.NewTarget.Disk_offset + (long)task.NewTarget.Total_size);
        }

        [Fact]
        public void MergeTakesInTheFreeSpaceNextToThePartition()
        {
            var disk = Disk(PartitionTableType.GPT);
            Add(disk, 40 * GiB, "D:", used: 10 * GiB);
            Add(disk, 20 * GiB + 4321, null);
            Add(disk, 10 * GiB, "E:");
            var page = Load(disk);

            var vm = Dialog(page, On(page, disk, 0), PartitionOperationType.Merge, t => new MegrePartitionTaskVM(t));
            var neighbour = vm.NewTask.SourceDisk.Partitions[1];
            Assert.True(neighbour.IsEnabled);
            Assert.False(vm.ExecuteConfirm.CanExecute(null));
            neighbour.IsChecked = true;
            vm.ExecutePartitionSelected.Execute(neighbour);
            Assert.True(vm.ExecuteConfirm.CanExecute(null));
            vm.ExecuteConfirm.Execute(null);

            var task = Queued(page, PartitionOperationType.Merge);
            Assert.Equal(60 * GiB, task.Target.Total_size);
            Assert.Equal(new[] { "D:", "E:" }, task.TargetDisk.Partitions.Select(p => p.Mount_point));
        }

        [Fact]
        public void FormatRefusesALabelFatCannotHold()
        {
            var disk = Disk(PartitionTableType.GPT);
            Add(disk, 8 * GiB, "F:", FileSystemType.FAT32);
            var page = Load(disk);

            var vm = Dialog(page, On(page, disk, 0), PartitionOperationType.Format, t => new FormatPartitionTaskVM { NewTask = t });
            vm.NewTask.Target.Name = "A*B";
            vm.ExecuteConfirm.Execute(null);

            // It stops before asking for the confirmation.
            Assert.True(vm.HasSpecialCharacter);
            Assert.Empty(page.TaskList);
        }

        [Fact]
        public void ChangeLetterQueuesTheNewLetter()
        {
            var disk = Disk(PartitionTableType.GPT);
            Add(disk, 40 * GiB, "D:");
            var page = Load(disk);

            var vm = Dialog(page, On(page, disk, 0), PartitionOperationType.ChangeLetter, t => new ChangeLetterTaskVM(t, new List<string> { "D:" }));
            Assert.Equal("*:", vm.UnallocatedLetters[0]);
            vm.NewTask.Target.Mount_point = "K:";
            vm.ExecuteConfirm.Execute(null);

            var task = Queued(page, PartitionOperationType.ChangeLetter);
            Assert.Equal("D:", task.Source.Mount_point);
            Assert.Equal("K:", task.Target.Mount_point);
            Assert.Same(task.Target, page.CurrentPartition);
        }

        /// <summary>
        /// The deleted partition joins the free space on both sides; on MBR the joined block keeps
        /// 1 MiB free at each end.
        /// </summary>
        [Theory]
        [InlineData("GPT", 0)]
        [InlineData("MBR", MiB)]
        public void DeleteJoinsTheFreeSpaceAround(string dpt, long margin)
        {
            var disk = Disk(Enum.Parse<PartitionTableType>(dpt));
            Add(disk, 5 * GiB, null);
            Add(disk, 40 * GiB, "D:");
            Add(disk, 20 * GiB, null);
            Add(disk, 10 * GiB, "E:");
            var page = Load(disk);
            var before = On(page, disk, 0);
            var after = On(page, disk, 2);

            var task = Direct(page, On(page, disk, 1), PartitionOperationType.Delete, "OnAddDeleteTask");

            Assert.Same(task, Queued(page, PartitionOperationType.Delete));
            Assert.Equal(new[] { "*:", "E:" }, task.TargetDisk.Partitions.Select(p => p.Mount_point));
            Assert.Equal(PartitionType.Unallocated, task.Target.Partition_type);
            Assert.Equal(before.Disk_offset + margin, task.Target.Disk_offset);
            Assert.Equal(before.Total_size + 40 * GiB + after.Total_size - 2 * margin, task.Target.Total_size);
            Assert.Equal(2, task.TargetDisk.Volume_number);
        }

        [Fact]
        public void DeleteAllLeavesOneFreeBlock()
        {
            var disk = Disk(PartitionTableType.GPT);
            Add(disk, 40 * GiB, "D:");
            Add(disk, 20 * GiB, null);
            Add(disk, 10 * GiB, "E:");
            var page = Load(disk);

            var task = Direct(page, On(page, disk, 0), PartitionOperationType.DeleteAllPartition, "OnDeleteAllTask");

            Assert.Same(task, Queued(page, PartitionOperationType.DeleteAllPartition));
            var block = Assert.Single(task.TargetDisk.Partitions);
            Assert.Equal(PartitionType.Unallocated, block.Partition_type);
            Assert.Equal(2 * MiB, block.Disk_offset);
            Assert.Equal(100 * GiB - 6 * MiB, block.Total_size);
        }

        [Theory]
        [InlineData(true, "MBR")]
        [InlineData(false, "GPT")]
        public void InitialisingADiskQueuesTheChosenTable(bool mbr, string expected)
        {
            var disk = Disk(PartitionTableType.NULL);
            Add(disk, 100 * GiB - 2 * MiB, null);
            var page = Load(disk);

            var vm = Dialog(page, page.DiskInfos[0].Partitions[0], PartitionOperationType.InitDiskType, t => new InitDiskTypeVM(t));
            Assert.True(vm.IsInitMbr);
            vm.IsInitMbr = mbr;
            vm.ExecuteConfirm.Execute(null);

            var task = Queued(page, PartitionOperationType.InitDiskType);
            Assert.Equal(Enum.Parse<PartitionTableType>(expected), task.TargetDisk.Dpt_type);
            Assert.Equal(PartitionTableType.NULL, task.SourceDisk.Dpt_type);
        }

        [Fact]
        public void NtfsToFatIsQueuedFromItsDialogWhichGivesTooLargeFilesFreeNames()
        {
            var disk = Disk(PartitionTableType.GPT);
            Add(disk, 40 * GiB, "D:", used: 10 * GiB);
            var page = Load(disk);
            var vm = Dialog(page, On(page, disk, 0), PartitionOperationType.NTFSToFAT32, t => new NTFSToFATVM(t));

            // "Save as" gives each file too large for FAT32 a free name in the chosen folder, where
            // names differing only in case are the same.
            string folder = Path.Combine(Path.GetTempPath(), "pm-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "movie.mkv"), "");
                var files = new List<NTFSLargeFileInfo>
                {
                    new NTFSLargeFileInfo { Source_path = "D:/a/movie.mkv", Size = 5 * GiB },
                    new NTFSLargeFileInfo { Source_path = "D:/b/movie.mkv", Size = 6 * GiB },
                    new NTFSLargeFileInfo { Source_path = "D:/b/film.iso", Size = 7 * GiB },
                    new NTFSLargeFileInfo { Source_path = "D:/c/FILM.iso", Size = 8 * GiB },
                };
                typeof(NTFSToFATVM).GetMethod("CheckAndRenameFiles", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(vm, new object[] { files, folder });

                Assert.Equal(new[] { "movie(1).mkv", "movie(2).mkv", "film.iso", "FILM(1).iso" }, files.Select(f => Path.GetFileName(f.Target_path)));
                Assert.All(files, f => Assert.Equal(folder, Path.GetDirectoryName(f.Target_path)));
            }
            finally
            {
                Directory.Delete(folder, true);
            }

            vm.ExecuteConfirm.Execute(null);

            // The file system changes only once the user agrees to start (a prompt, WPF here).
            Assert.Equal(FileSystemType.NTFS, Queued(page, PartitionOperationType.NTFSToFAT32).Target.System_type);
        }

        /// <summary>
        /// Conversions queued without a dialog: FAT32 to NTFS, and primary to logical and back on
        /// MBR. The menu's question before them and OnCreateTask's own preparation are WPF-bound
        /// here, so the task enters at OnAddTask. They are queued with the file system as it is;
        /// FAT32 to NTFS would start after the service's scan and the user's go-ahead, so without
        /// the service nothing starts.
        /// </summary>
        [Theory]
        [InlineData("FAT32ToNTFS", "GPT", "FAT32", "PRIMARY")]
        [InlineData("PrimaryToLogical", "MBR", "NTFS", "PRIMARY")]
        [InlineData("LogicalToPrimary", "MBR", "NTFS", "LOGICAL")]
        public void ConversionsAreQueuedWithTheirFileSystemAndDoNotStartOnTheirOwn(string type, string dpt, string fs, string origin)
        {
            var disk = Disk(Enum.Parse<PartitionTableType>(dpt));
            Add(disk, 8 * GiB, "F:", Enum.Parse<FileSystemType>(fs), Enum.Parse<OriginPartitionType>(origin));
            var page = Load(disk);

            // The service is busy (its pipe is taken): queueing does not wait for its scan.
            var pipe = typeof(NamedPipeBase).GetField("_synLock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NamedPipeClient.Instance);
            System.Threading.Tasks.Task<TaskInfo> adding;
            lock (pipe)
            {
                adding = System.Threading.Tasks.Task.Run(() => Direct(page, On(page, disk, 0), Enum.Parse<PartitionOperationType>(type), null));
                Assert.True(adding.Wait(TimeSpan.FromSeconds(10)));
            }
            var task = adding.Result;

            Assert.Same(task, Queued(page, task.Type));
            Assert.Equal(Enum.Parse<FileSystemType>(fs), task.Target.System_type);
            Assert.False(page.IsExecuteTasking);
        }

        #endregion

        #region Task queue

        [Fact]
        public void TaskListUndoRedoExecuteAndEnd()
        {
            var disk = Disk(PartitionTableType.GPT);
            Add(disk, 40 * GiB, "D:");
            Add(disk, 20 * GiB, null);
            var page = Load(disk);
            void ChangeLetter(string letter)
            {
                var vm = Dialog(page, page.DiskInfos[0].Partitions[0], PartitionOperationType.ChangeLetter, t => new ChangeLetterTaskVM(t, null));
                vm.NewTask.Target.Mount_point = letter;
                vm.ExecuteConfirm.Execute(null);
            }
            ChangeLetter("K:");
            ChangeLetter("L:");
            var first = page.TaskList[0];
            var second = page.TaskList[1];
            Assert.Same(first.TargetDisk, second.SourceDisk);

            page.ExecuteUndoTask.Execute(null);
            Assert.Equal(new[] { first }, page.TaskList);
            Assert.Equal(1, page.TaskResumeCount);
            Assert.Same(second.SourceDisk, page.DiskInfos[0]);
            Assert.Same(second.Source, page.CurrentPartition);

            page.ExecuteResumeTask.Execute(null);
            Assert.Equal(new[] { first, second }, page.TaskList);
            Assert.Equal(0, page.TaskResumeCount);
            Assert.Same(second.TargetDisk, page.DiskInfos[0]);

            // A new task after an undo drops what could be redone.
            page.ExecuteUndoTask.Execute(null);
            ChangeLetter("M:");
            Assert.Equal(0, page.TaskResumeCount);
            Assert.Equal(2, page.TaskListCount);

            object sent = null;
            var recipient = new object();
            _recipients.Add(recipient);
            Messenger.Default.Register<object>(recipient, MsgType.TaskDetail, o => sent = o);
            page.ExecuteExecTaskList.Execute(null);
            var detail = Assert.IsType<TaskDetailVM>(sent);
            Assert.Same(page.TaskList, detail.TaskList);
            Assert.Equal(2, detail.TaskListExecCount);
            Assert.NotNull(detail.ExecuteTaskAction);

            page.ExecuteEndTask.Execute(null);
            Assert.Empty(page.TaskList);
            Assert.False(page.IsExecuteTasking);
            Assert.Equal("D:", page.DiskInfos[0].Partitions[0].Mount_point);
        }

        /// <summary>
        /// Confirming the task list runs it, except that while unregistered only format and letter
        /// changes run and anything else opens the buy dialog. The run is stopped where it first
        /// tells the main window (tabs off), and the buy dialog where it first asks for the screen.
        /// </summary>
        [Theory]
        [InlineData(false, "Format,ChangeLetter", "run")]
        [InlineData(false, "ChangeLetter,Create", "buy")]
        [InlineData(true, "ChangeLetter,Create", "run")]
        public void ConfirmingTheListRunsItOnlyWithinTheLicence(bool registered, string types, string expected)
        {
            var disk = Disk(PartitionTableType.GPT);
            Add(disk, 40 * GiB, "D:");
            Add(disk, 20 * GiB, null);
            var page = Load(disk);
            foreach (var type in types.Split(',').Select(Enum.Parse<PartitionOperationType>))
            {
                page.TaskList.Add(TaskInfo.CreateTask(page.DiskInfos[0].Partitions[type == PartitionOperationType.Create ? 1 : 0], page.TaskList.Count + 1, type));
            }
            object sent = null;
            var recipient = new object();
            _recipients.Add(recipient);
            Messenger.Default.Register<object>(recipient, MsgType.TaskDetail, o => sent = o);
            Messenger.Default.Register<object>(recipient, MsgType.CloseDiskRiskTipDialog, o => throw new Reached("buy"));
            Messenger.Default.Register<bool>(recipient, MsgType.EnableTab, on => throw new Reached(on ? "tabs on" : "run"));
            page.ExecuteExecTaskList.Execute(null);
            var detail = Assert.IsType<TaskDetailVM>(sent);
            NewRegisterBuyHelper.SetRegisteredForTest(registered);
            try
            {
                var reached = Assert.Throws<Reached>(() => detail.ExecuteConfirm.Execute(null));

                Assert.Equal(expected, reached.Message);
                Assert.Equal(expected == "run", page.IsExecuteTasking);
            }
            finally
            {
                NewRegisterBuyHelper.SetRegisteredForTest(false);
                NamedPipeClient.Instance.IsExcuting = false;
            }
        }

        #endregion

        #region Rules the run rests on

        /// <summary>
        /// Resized partitions are moved one at a time, each only into space no other partition
        /// still holds: growing A into B's place waits until B has moved on.
        /// </summary>
        [Fact]
        public void ResizeMovesAreOrderedSoNoPartitionOverwritesAnother()
        {
            var source = Disk(PartitionTableType.GPT);
            var a = Add(source, 100 * MiB, "A:");
            var b = Add(source, 100 * MiB, "B:");
            Add(source, 100 * MiB, null);
            var task = TaskInfo.CreateTask(a, 1, PartitionOperationType.Resize);
            task.TargetDisk.Partitions[0].Total_size = 150 * MiB;
            task.TargetDisk.Partitions[1].Disk_offset += 50 * MiB;
            task.TargetDisk.Partitions[2].Disk_offset += 50 * MiB;
            task.TargetDisk.Partitions[2].Total_size -= 50 * MiB;

            var page = new PartitionManagerPageVM();
            _recipients.Add(page);
            var moves = page.ConvertResizeToRevise(task);

            Assert.Equal(new[] { b.Device_id, a.Device_id }, moves.Select(m => m.Volume_id));
            Assert.Equal(b.Disk_offset + 50 * MiB, moves[0].Target_start_offset);
            Assert.Equal(150 * MiB, moves[1].Target_part_size);
        }

        [Theory]
        [InlineData("Extend", true, true)]
        [InlineData("Extend", false, false)]
        [InlineData("Resize", true, false)]
        public void OnlyExtendingTheSystemPartitionRunsAtBoot(string type, bool system, bool native)
        {
            var disk = Disk(PartitionTableType.GPT);
            var part = Add(disk, 40 * GiB, "C:");
            part.Is_system_partition = system;

            Assert.Equal(native, NativeHelper.CheckIsNativeTask(new PartitionOperation { Type = Enum.Parse<PartitionOperationType>(type) }, part));
        }

        /// <summary>
        /// Extending the system partition runs at boot: the task's moves become PMCONFIG command
        /// lines; undo parks them and redo brings them back.
        /// </summary>
        [Fact]
        public void NativeExtendWritesTheBootTimeCommand()
        {
            var disk = Disk(PartitionTableType.GPT);
            disk.Is_system_disk = true;
            disk.NativeDiskIndex = 3;
            var c = Add(disk, 50 * GiB, "C:");
            c.Is_system_partition = true;
            c.NativePartitionIndex = 2;
            Add(disk, 20 * GiB, null);
            var task = TaskInfo.CreateTask(c, 7, PartitionOperationType.Extend);
            task.IsNativeTask = NativeHelper.CheckIsNativeTask(new PartitionOperation { Type = PartitionOperationType.Extend }, c);
            TaskInfo queued = null;
            var vm = new ExtendPartitionTaskVM(task) { AddTaskAction = t => queued = t };
            TakeFromNext(task, 5 * GiB);
            vm.ExecuteConfirm.Execute(null);
            NativeHelper.Reset();
            try
            {
                NativeHelper.ConvertExtendTaskCommand(queued);

                string expected = string.Join(Environment.NewLine, "[Commands]", "CommandsCount:1",
                    $"ResizeMovePartition: DiskIndex:3 PartitionIndex:2 NewStartOffset:{MiB} NewTotalSize:{55 * GiB}", "");
                Assert.Equal(expected, NativeHelper.BuildNativeCommand());
                NativeHelper.UnDoCommands(queued);
                Assert.Equal("", NativeHelper.BuildNativeCommand());
                NativeHelper.ResumeCommands(queued);
                Assert.Equal(expected, NativeHelper.BuildNativeCommand());
            }
            finally
            {
                NativeHelper.Reset();
            }
        }

        #endregion
    }
}
