using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using CommonRegister.Helpers;
using TS.Language;
using TS.MvvmLight.Command;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;
using Xunit;

namespace WindowsPartitionManager.Tests
{
    /// <summary>
    /// The main window's jobs, entered through MainWindowVM and the helpers it calls, as deep as they
    /// run without WPF. Shares the language service with FoundationTests, hence the collection.
    /// </summary>
    [Collection("Interface language")]
    public class MainWindowTests
    {
        private const long MiB = 1024 * 1024;
        private const long GiB = 1024 * MiB;

        [Fact]
        public void LanguageMenuSwitchesTheInterfaceLanguageAndIgnoresOtherParameters()
        {
            MainWindowVM vm = new MainWindowVM();
            vm.LanguageItems = LanguageService.Instance.Languages.Select(p => new LanguageItem() { Info = p, IsSelected = p.Name == "en-US" }).ToList();
            LanguageItem czech = vm.LanguageItems.Single(p => p.Info.Name == "cs-CZ");

            vm.ExecuteLanguageChanged.Execute(czech);
            vm.ExecuteLanguageChanged.Execute("en-US");

            Assert.Same(czech.Info, LanguageService.Instance.CurrentLanguage);
            Assert.Same(czech.Info, LanguageHelper.Instance.LanguageInfo);
            Assert.Equal(new[] { czech }, vm.LanguageItems.Where(p => p.IsSelected));
        }

        /// <summary>
        /// Buy, Register and Upgrade record where the purchase started (the registration success
        /// is reported with it), then open the order page, the registration dialog or the buy dialog
        /// (a window, WPF here).
        /// </summary>
        [Theory]
        [InlineData("ExecuteBuy", "Main_Buy", "Main_Buy", null)]
        [InlineData("ExecuteRegister", "Main_Register", "Main_Register", null)]
        [InlineData("ExecuteUpgrade", null, "Main_Upgrade", "ShowBuyDialog")]
        public void PurchaseMenusRecordWhereTheyCameFrom(string command, string parameter, string from, string dialog)
        {
            MainWindowVM vm = new MainWindowVM();
            GAUserOperation.RegisterSuccFrom = null;
            var execute = (DelegateCommand<object>)typeof(MainWindowVM).GetProperty(command).GetValue(vm);

            Assert.Equal(dialog, Wpf.StopsAt(() => execute.Execute(parameter)));
            Assert.Equal(from, GAUserOperation.RegisterSuccFrom);
        }

        /// <summary>
        /// Log in reads the registration state; while unregistered it suggests the largest empty
        /// disk: a clone of the system disk when it holds the disk's used space plus 20 GiB, else a
        /// migration when it holds the system partition's (none without a flagged system partition).
        /// The tip is a window and the disk-risk check after it builds the menu's value converter,
        /// so the run is followed to the first of the two it reaches.
        /// </summary>
        [Theory]
        [InlineData(false, 128, true, "ShowDiskRiskTipDialog")]
        [InlineData(false, 64, true, "ShowDiskRiskTipDialog")]
        [InlineData(false, 64, false, "DiskRiskCheck")]
        [InlineData(false, 50, true, "DiskRiskCheck")]
        [InlineData(true, 128, true, "DiskRiskCheck")]
        public void LoginSuggestsAnEmptyDiskLargeEnoughWhileUnregistered(bool registered, int emptyGiB, bool flagged, string reached)
        {
            DiskInfo system = new DiskInfo()
            {
                Is_system_disk = true,
                Partitions = new ObservableCollection<PartitionInfo>()
                {
                    new PartitionInfo() { Is_system_partition = flagged, Partition_type = PartitionType.Normal, Used_size = 40d * GiB },
                    new PartitionInfo() { Partition_type = PartitionType.Normal, Used_size = 60d * GiB },
                }
            };
            DiskInfo empty = new DiskInfo() { Total_size = emptyGiB * GiB, Partitions = new ObservableCollection<PartitionInfo>() { new PartitionInfo() { Partition_type = PartitionType.Unallocated } } };
            NamedPipeClient.Instance._diskInfos = new List<DiskInfo>() { system, empty };
            NewRegisterBuyHelper.SetRegisteredForTest(registered);
            try
            {
                MainWindowVM vm = new MainWindowVM();

                Assert.Equal(reached, Wpf.StopsAt(() => vm.ExecuteLogin.Execute(null)));
                Assert.Equal(registered, vm.IsRegistered);
            }
            finally
            {
                NewRegisterBuyHelper.SetRegisteredForTest(false);
                NamedPipeClient.Instance._diskInfos = null;
            }
        }

        [Fact]
        public void BitLockerPromptRefusesAnEmptyPasswordAndClosesOnCancel()
        {
            MainWindowVM vm = new MainWindowVM() { LockPassword = "old", IsDecryptFailed = true };
            PartitionInfo locked = new PartitionInfo() { Mount_point = "D:", Bitlocker_status = BitLockerStatus.Lock };

            // The handler InitMessenger registers for MsgType.OpenBitLock.
            typeof(MainWindowVM).GetMethod("OnReceiveMsgObject", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(object), typeof(TipsType) }, null)
                .Invoke(vm, new object[] { locked, TipsType.OpenBitLock });
            Assert.Equal(TipsType.OpenBitLock, vm.TipsType);
            Assert.Same(locked, vm.LockPartition);
            Assert.False(vm.IsDecryptFailed);
            Assert.Equal(string.Empty, vm.LockPassword);

            vm.ExecuteDecryptParttion.Execute(null);
            Assert.True(vm.IsDecryptFailed);
            Assert.True(vm.EnableDecrypt);

            vm.ExecuteCancelTips.Execute(null);
            Assert.Equal(TipsType.None, vm.TipsType);
            Assert.Null(vm.TipObject);
        }

        [Fact]
        public void RefreshKeepsTheDisksAndPartitionsThePagesShow()
        {
            string json = "{\"disks\":[" +
                "{\"device_id\":\"empty\",\"total_size\":0,\"partitions\":[]}," +
                "{\"device_id\":\"d1\",\"total_size\":" + 120 * GiB + ",\"is_system_disk\":true,\"partitions\":[" +
                    "{\"partition_type\":2,\"disk_offset\":0,\"actual_size\":" + 10 * MiB + "}," +
                    "{\"partition_type\":3,\"actual_size\":" + 100 * MiB + ",\"free_size\":" + 70 * MiB + ",\"mount_point\":\"\"}," +
                    "{\"partition_type\":1,\"actual_size\":" + 4 * MiB + "}," +
                    "{\"partition_type\":1,\"actual_size\":" + 100 * GiB + ",\"free_size\":" + 9 * GiB + ",\"mount_point\":\"C:\"}," +
                    "{\"partition_type\":2,\"actual_size\":" + 10 * MiB + "}]}]}";

            DiskInfo disk = NameClientDiskEnum.Instance.DiskInfoFilter(System.Text.Encoding.UTF8.GetBytes(json)).Single();

            Assert.Equal("d1", disk.Device_id);
            Assert.Equal(3, disk.Volume_number);
            PartitionInfo free = disk.Partitions[0], esp = disk.Partitions[1], system = disk.Partitions[2];
            Assert.Equal((MiB, 9 * MiB, 9d * MiB, 0d), (free.Disk_offset, free.Actual_size, free.Free_size, free.Used_size));
            Assert.Equal(("*:", "EFI", 30d * MiB), (esp.Mount_point, esp.Name, esp.Used_size));
            Assert.True(system.IsOverLimit);
            Assert.False(esp.IsOverLimit);
            Assert.Equal(91d * GiB, system.Used_size);
            Assert.All(disk.Partitions, p => Assert.Same(disk, p.OwerDisk));
        }
    }
}
