using System;
using System.Linq;
using System.Reflection;
using TS.Language;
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
            LanguageItemInfo czech = LanguageService.Instance.Languages.Single(p => p.Name == "cs-CZ");

            vm.ExecuteLanguageChanged.Execute(new LanguageItem() { Info = czech });
            vm.ExecuteLanguageChanged.Execute("en-US");

            Assert.Same(czech, LanguageService.Instance.CurrentLanguage);
            Assert.Same(czech, LanguageHelper.Instance.LanguageInfo);
        }

        [Fact]
        public void BuyRecordsWhereItCameFromAndLeavesTheProductUnregistered()
        {
            MainWindowVM vm = new MainWindowVM();

            vm.ExecuteBuy.Execute("Main_Buy");

            Assert.Equal("Main_Buy", GAUserOperation.RegisterSuccFrom);
            Assert.False(BuyHeper.IsRegistered());
        }

        [Fact]
        public void RegisterIsRefusedByTheRegistrationLibraryAndLeavesTheProductUnregistered()
        {
            MainWindowVM vm = new MainWindowVM();

            vm.ExecuteRegister.Execute("Main_Register");

            Assert.Equal("Main_Register", GAUserOperation.RegisterSuccFrom);
            Assert.False(vm.IsRegistered);
            Assert.False(BuyHeper.IsRegistered());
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

        [Fact]
        public void DiskHealthTipReadsTheSmartAttributesAndPowerOnHours()
        {
            string json = "{\"power_on_time\":{\"hours\":8001},\"ata_smart_attributes\":{\"table\":[" +
                "{\"id\":5,\"name\":\"Reallocated_Sector_Ct\",\"worst\":90,\"raw\":{\"value\":3,\"string\":\"3\"}}," +
                "{\"id\":197,\"name\":\"Current_Pending_Sector\",\"raw\":{\"value\":51,\"string\":\"51\"}}]}}";

            ShowSmartInfo info = SmartInfoHelper.ConverterSmartInfo(json.DerializeJson<SmartInfo>());

            Assert.Equal(8001L, info.PowerTimeOnHours);
            Assert.Equal(3d, info.ShowAttributeCollection.Single(p => p.AttributesName == "Reallocated_Sector_Ct").OriginValue);
            Assert.Equal(51d, info.ShowAttributeCollection.Single(p => p.AttributesName == "Current_Pending_Sector").OriginValue);
            Assert.Null(SmartInfoHelper.ConverterSmartInfo(null));
        }
    }
}
