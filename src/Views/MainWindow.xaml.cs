using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using TS.MvvmLight.Messaging;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Main window. Its DataContext is the locator's MainWindowVM; window events are handed to the
    /// view model's commands, and device changes are passed on through the messenger.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 常量

        private const int WM_DEVICECHANGE = 0x0219;

        #endregion

        public MainWindow()
        {
            InitializeComponent();
        }

        private MainWindowVM ViewModel => DataContext as MainWindowVM;

        /// <summary>
        /// 窗体加载完毕
        /// </summary>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // The command allows itself only until the first load has filled the language list.
            if (ViewModel != null && ViewModel.ExecuteWindowLoaded.CanExecute(null))
            {
                ViewModel.ExecuteWindowLoaded.Execute(null);
            }
        }

        /// <summary>
        /// 窗体关闭
        /// </summary>
        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            ViewModel?.ExecuteWindowClosing.Execute(e);
        }

        /// <summary>
        /// 热插拔：挂接窗口消息
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            (PresentationSource.FromVisual(this) as HwndSource)?.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE)
            {
                // The event code is a DeviceStatus value; the receivers act on the ones they name.
                // Sent after the message returns, because the receiver may open a modal dialog.
                var status = (DeviceStatus)wParam.ToInt32();
                Dispatcher.BeginInvoke(new Action(() => Messenger.Default.Send(status, MsgType.DeviceChanged)));
            }
            return IntPtr.Zero;
        }
    }
}
