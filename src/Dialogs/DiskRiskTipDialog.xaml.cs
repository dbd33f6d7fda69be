/*
 * Shows a disk risk tip bound to a DiskRiskTipVM. One constructor takes source and target disks;
 * the other takes a single disk with an error code. Each constructor sends CloseDiskRiskTipDialog
 * with a null payload, so any registered recipient, such as DisRiskToolTipDialog, closes as this
 * dialog opens. The view model's CloseRequested event closes this window directly.
 */
using System;
using System.Windows;
using TS.MvvmLight.Messaging;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// DiskRiskTipDialog.xaml 的交互逻辑
    /// </summary>
    public partial class DiskRiskTipDialog
    {
        /// <summary>
        /// FailResult and DiskInfoCollection are left at their defaults here; TargetDisk is what
        /// the migrate and clone commands need.
        /// </summary>
        public DiskRiskTipDialog(DiskInfo sourceDisk, DiskInfo targetDisk, DiskRiskTipViewType tipViewType)
        {
            InitializeComponent();

            var vm = new DiskRiskTipVM()
            {
                SourceDisk = sourceDisk,
                TargetDisk = targetDisk,
                ViewType=tipViewType
            };
            DataContext = vm;

            vm.CloseRequested += Vm_CloseRequested;
            Messenger.Default.Send<object>(null, MsgType.CloseDiskRiskTipDialog);
        }

        /// <summary>
        /// The collection holds only sourceDisk; TargetDisk stays null.
        /// </summary>
        public DiskRiskTipDialog(DiskInfo sourceDisk, DiskRiskTipViewType tipViewType, ErrorCode errorCode)
        {
            InitializeComponent();

            var vm = new DiskRiskTipVM()
            {
                SourceDisk = sourceDisk,              
                ViewType = tipViewType,
                FailResult = errorCode,
                DiskInfoCollection = new System.Collections.ObjectModel.ObservableCollection<DiskInfo>() { sourceDisk }
            };
            DataContext = vm;

            vm.CloseRequested += Vm_CloseRequested;
            Messenger.Default.Send<object>(null, MsgType.CloseDiskRiskTipDialog);

        }

        /// <summary>
        /// Closes directly, since CloseRequested is raised from the view model's command handlers.
        /// </summary>
        private void Vm_CloseRequested(object sender, EventArgs e)
        {
            Close();
        }       
    }
}
