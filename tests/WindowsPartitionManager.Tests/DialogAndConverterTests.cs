using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CommonRegister.Helpers;
using TS.MvvmLight.Messaging;
using WindowsPartitionManager.Dialogs;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;
using Xunit;

namespace WindowsPartitionManager.Tests
{
    /// <summary>
    /// Dialogs, their view models and the view-model bases (issue 3). DialogHelper, the dialog
    /// windows and every converter are WPF types (Window, IValueConverter, IMultiValueConverter),
    /// which cannot load here, so the tests enter below them: the view models, BuyHeper and the
    /// resources DialogHelper looks up.
    /// </summary>
    [Collection("Registration")]
    public class DialogAndConverterTests
    {
        private static DiskInfo Disk(params PartitionInfo[] partitions)
        {
            var disk = new DiskInfo { Device_id = "disk-0", Partitions = new ObservableCollection<PartitionInfo>() };
            foreach (PartitionInfo partition in partitions)
            {
                partition.OwerDisk = disk;
                disk.Partitions.Add(partition);
            }
            return disk;
        }

        /// <summary>
        /// Message boxes: DialogHelper passes Application.Current.Resources["Icon_Msg_" + icon] to
        /// the dialog, and MessageDialog swaps in CommonButtonStyle/CancelButtonStyle; App.xaml must
        /// define every one of them, and each icon's image must be in the project.
        /// </summary>
        [Fact]
        public void MessageBox_EveryIconAndButtonStyle_IsAnAppResource()
        {
            string src = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(src, "src", "App.xaml")))
                src = Path.GetDirectoryName(src);
            src = Path.Combine(src, "src");
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            Dictionary<string, XElement> resources = XDocument.Load(Path.Combine(src, "App.xaml")).Descendants()
                .Where(e => e.Attribute(x + "Key") != null)
                .ToDictionary(e => e.Attribute(x + "Key").Value);

            Assert.Contains("CommonButtonStyle", resources.Keys);
            Assert.Contains("CancelButtonStyle", resources.Keys);
            foreach (string icon in Enum.GetNames(typeof(MessageIcon)))
            {
                Assert.True(resources.TryGetValue("Icon_Msg_" + icon, out XElement image), "Icon_Msg_" + icon);
                string uri = image.Attribute("UriSource").Value;
                string file = uri.Substring(uri.IndexOf(";component/", StringComparison.Ordinal) + ";component/".Length);
                Assert.True(File.Exists(Path.Combine(src, file)), file);
            }
        }

        /// <summary>
        /// Buy/Upgrade dialog: its buy button runs BuyHeper.ShowBuy, its register link and the
        /// "activate?" answer run BuyHeper.ShowReigster; behind the purchase stand-in the product
        /// stays unpaid, and BuyHeper reports the registration library's state.
        /// </summary>
        [Fact]
        public void BuyDialog_BuyAndRegister_LeaveTheProductUnregistered()
        {
            BuyHeper.ShowBuy("Main_Upgrade");
            BuyHeper.ShowReigster();
            Assert.False(BuyHeper.IsRegistered());

            try
            {
                NewRegisterBuyHelper.SetRegisteredForTest(true);
                Assert.True(BuyHeper.IsRegistered());
            }
            finally
            {
                NewRegisterBuyHelper.SetRegisteredForTest(false);
            }
        }

        /// <summary>
        /// Partition-space tip, "Extend": the tip closes and the disk and partition ids go to the
        /// partition manager page (DiskOverLimitToManager, then DiskOverLimitToNext), marked as
        /// coming from the tip.
        /// </summary>
        [Fact]
        public void DiskRiskTip_OverLimitNext_ClosesAndSendsTheDiskAndPartitionToExtend()
        {
            var disk = Disk(new PartitionInfo { Device_id = "part-1", Mount_point = "D:", Partition_type = PartitionType.Normal });
            var vm = new DiskRiskTipVM { SourceDisk = disk, ViewType = DiskRiskTipViewType.OverLimitDiskTip, FailResult = ErrorCode.OverLimit_Disk_ERROR };
            bool closed = false;
            vm.CloseRequested += (s, e) => closed = true;
            var recipient = new object();
            var sent = new List<(MsgType, List<string>)>();
            Messenger.Default.Register<List<string>>(recipient, MsgType.DiskOverLimitToManager, ids => sent.Add((MsgType.DiskOverLimitToManager, ids)));
            Messenger.Default.Register<List<string>>(recipient, MsgType.DiskOverLimitToNext, ids => sent.Add((MsgType.DiskOverLimitToNext, ids)));
            try
            {
                vm.ExecuteOverLimitNext.Execute(null);

                Assert.True(closed);
                Assert.Equal(new[] { MsgType.DiskOverLimitToManager, MsgType.DiskOverLimitToNext }, sent.Select(s => s.Item1));
                Assert.All(sent, s => Assert.Equal(new[] { "disk-0", "part-1" }, s.Item2));
                Assert.True(DiskRiskTipHelper.IsLimitDiskNexDetail);
            }
            finally
            {
                Messenger.Default.Unregister<List<string>>(recipient, MsgType.DiskOverLimitToManager);
                Messenger.Default.Unregister<List<string>>(recipient, MsgType.DiskOverLimitToNext);
                DiskRiskTipHelper.IsLimitDiskNexDetail = false;
            }
        }

        /// <summary>
        /// What the disk-risk tips show: the system partition's letter, the lettered partitions
        /// ("*:" is unlettered space), the system partition's used size and the first partition's
        /// free percentage.
        /// </summary>
        [Fact]
        public void DiskRiskTip_ShowsSystemLetterLetteredPartitionsAndFreePercent()
        {
            var vm = new DiskRiskTipVM
            {
                SourceDisk = Disk(
                    new PartitionInfo { Mount_point = "C:", Is_system_partition = true, Used_size = 40, Free_size = 1, Total_size = 3 },
                    new PartitionInfo { Mount_point = "*:", Partition_type = PartitionType.Unallocated },
                    new PartitionInfo { Mount_point = "E:" })
            };

            Assert.Equal("C", vm.MountPoint);
            Assert.Equal("C:,E:", vm.Points);
            Assert.Equal(40, vm.SystemCaipacy);
            Assert.Equal(33, vm.SystemUser);
        }

        /// <summary>
        /// A disk without partitions falls back to "C" and 0 instead of failing.
        /// </summary>
        [Fact]
        public void DiskRiskTip_DiskWithoutPartitions_FallsBackToCAndZero()
        {
            var vm = new DiskRiskTipVM { SourceDisk = Disk() };

            Assert.Equal("C", vm.MountPoint);
            Assert.Equal("C", vm.LimitPoint);
            Assert.Equal("C", vm.Points);
            Assert.Equal(0, vm.SystemCaipacy);
            Assert.Equal(0, vm.SystemUser);
        }

        /// <summary>
        /// Partition task dialogs: confirm hands NewTask to AddTaskAction (the page's OnAddTask)
        /// and then closes the tip through CancelTipsType.
        /// </summary>
        [Fact]
        public void PartitionTaskDialog_Confirm_HandsTheTaskToThePageAndClosesTheTip()
        {
            var task = new TaskInfo();
            var events = new List<object>();
            var vm = new PartitionTaskVMBase { NewTask = task, AddTaskAction = events.Add };
            var recipient = new object();
            Messenger.Default.Register<MsgType>(recipient, MsgType.CancelTipsType, m => events.Add(m));
            try
            {
                vm.ExecuteConfirm.Execute(null);

                // Other tests may close tips at the same time, so only the order around the task counts.
                Assert.Same(task, Assert.Single(events.OfType<TaskInfo>()));
                Assert.True(events.IndexOf(task) < events.LastIndexOf(MsgType.CancelTipsType));
            }
            finally
            {
                Messenger.Default.Unregister<MsgType>(recipient, MsgType.CancelTipsType);
            }
        }
    }
}
