using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TS.MvvmLight.Messaging;
using WindowsPartitionManager.Dialogs;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using Xunit;

namespace WindowsPartitionManager.Tests
{
    /// <summary>
    /// Dialogs. DialogHelper, the dialog windows and every converter are WPF types
    /// (Window, IValueConverter, IMultiValueConverter), which cannot load here, so the tests enter
    /// below them: the view models and the resources DialogHelper looks up. The buy dialog's
    /// buttons call BuyHeper, which MainWindowTests reaches through the main window's menu.
    /// </summary>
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
    }
}
