/*
 * Builds a DiskRiskTipVM for one source disk and its error code and binds it as the data context.
 * The dialog closes on either of two triggers: the view model raising CloseRequested, or any
 * sender posting the CloseDiskRiskTipDialog message. Both triggers go through ToClose, which
 * unregisters the message and then closes through DispatcherHelper.SyncRunOnUI. On opening, the
 * window is briefly forced topmost to bring it to the front.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// DisRiskToolTipDialog.xaml 的交互逻辑
    /// </summary>
    public partial class DisRiskToolTipDialog
    {
        public DisRiskToolTipDialog(DiskInfo sourceDisk, DiskRiskTipViewType tipViewType, ErrorCode errorCode)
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

            // The over-limit tip gets a fixed height of 317.
            if (tipViewType==DiskRiskTipViewType.OverLimitDiskTip)
            {
                Height = 317;
            }
            vm.CloseRequested += Vm_CloseRequested;
            TryTopmost();
            // DiskRiskTipDialog's constructors send this message, so opening one of those dialogs
            // closes this one.
            Messenger.Default.Register<object>(this, MsgType.CloseDiskRiskTipDialog, result =>
            {
                ToClose();
            },true);


           

        }
        private void ToClose()
        {
            // Unregistering first keeps a later message from closing an already closed window.
            Messenger.Default.Unregister<object>(this, MsgType.CloseDiskRiskTipDialog);
            DispatcherHelper.SyncRunOnUI(()=> { Close(); });           
        }

        private void Vm_CloseRequested(object sender, EventArgs e)
        {
            ToClose();
        }

       
        private async void TryTopmost()
        {
            try
            {
                // Saves the current value so the window returns to its earlier Topmost setting
                // after 500 ms.
                var temp = Topmost;
                Topmost = true;
                await Task.Delay(500);
                Topmost = temp;
            }
            catch 
            {
            }
        }
    }
}
