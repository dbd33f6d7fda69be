/*
 * Shows modal or modeless message windows with an icon, text and OK/Cancel buttons, all through
 * static helpers that create a new MessageDialog, position it over the main window and fill its
 * named XAML elements. Every shown dialog is registered in a static dictionary until its Closing
 * event removes it, which lets CloseAllDialog close whichever are still open. The modal helpers
 * return true only when OK was the last button clicked before closing; one of them can keep OK
 * disabled for a countdown driven by a one-second timer.
 */
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// MessageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class MessageDialog : Window
    {
        private bool _result;
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// Registry of open dialogs; only the keys are used, and each value is an empty string.
        /// </summary>
        private static readonly Dictionary<MessageDialog, string> _dialogDic = new Dictionary<MessageDialog, string>();

        private int _counter = 5;
        private string _okContent = "";
        private bool _isCloseOnClickingOK = true;

        public MessageDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Blocks until the dialog closes and returns its result; any exception while building or
        /// showing it is swallowed and yields false. With isoffest false the OK and Cancel styles
        /// are swapped. With isCloseOnClickingOK false, OK only records true, so the window stays
        /// open and a later Cancel can still set false.
        /// </summary>
        public static bool ShowDialog(string text, string okText, string canceText, ImageSource icon, bool isoffest = true, bool isCheck = false, bool isCloseOnClickingOK = true)
        {
            try
            {
                var dialog = new MessageDialog();
                SetParentWindow(dialog);
                dialog.icon.Source = icon;
                dialog.text.Text = text;
                dialog.ok.Content = okText;
                dialog.cancel.Content = canceText;
                dialog.cancel.Visibility = string.IsNullOrEmpty(canceText) ? Visibility.Collapsed : Visibility.Visible;
                if (!isoffest)
                {
                    dialog.ok.Style = (Style)Application.Current.TryFindResource("CancelButtonStyle");
                    dialog.cancel.Style = (Style)Application.Current.TryFindResource("CommonButtonStyle");
                }
                // isCheck shows the check box before the text; OK stays disabled until it is ticked.
                dialog.check.Visibility = isCheck ? Visibility.Visible : Visibility.Collapsed;
                dialog.ok.IsEnabled = !isCheck;
                dialog._isCloseOnClickingOK = isCloseOnClickingOK;
                dialog.Closing += OnDialogClosing;
                _dialogDic.Add(dialog, string.Empty);
                dialog.ShowDialog();
                return dialog._result;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Countdown variant with the close button hidden; when second is positive, OK stays
        /// disabled for second+1 timer ticks. For second 3 it reads okText(3), then (2), (1) and
        /// (0), and the fourth tick enables plain okText; with second 0 or less no timer starts.
        /// </summary>
        public static bool ShowDialog(string text, string okText, string canceText, ImageSource icon, int second)
        {
            try
            {
                var dialog = new MessageDialog();
                SetParentWindow(dialog);
                dialog.close.Visibility = Visibility.Collapsed;
                dialog.icon.Source = icon;
                dialog.text.Text = text;
                dialog.ok.Content = okText;
                dialog.cancel.Content = canceText;
                dialog.cancel.Visibility = string.IsNullOrEmpty(canceText) ? Visibility.Collapsed : Visibility.Visible;
                dialog.Closing += OnDialogClosing;

                if(second > 0)
                {
                    dialog.ok.IsEnabled = false;
                    dialog.ok.Content = string.Format("{0}({1})", okText, second);
                    dialog._okContent = okText;

                    dialog._counter = second;
                    dialog._timer.Interval = System.TimeSpan.FromSeconds(1);
                    dialog._timer.Tick += dialog.Timer_Tick;
                    dialog._timer.Start();
                }

                _dialogDic.Add(dialog, string.Empty);
                dialog.ShowDialog();
                return dialog._result;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Modeless: returns as soon as the window is shown, so there is no result to read; the
        /// dialog stays registered until it closes.
        /// </summary>
        public static void Show(string text, string okText, string canceText, ImageSource icon)
        {
            try
            {
                var dialog = new MessageDialog();
                SetParentWindow(dialog);
                dialog.icon.Source = icon;
                dialog.text.Text = text;
                dialog.ok.Content = okText;
                dialog.cancel.Content = canceText;
                dialog.cancel.Visibility = string.IsNullOrEmpty(canceText) ? Visibility.Collapsed : Visibility.Visible;
                dialog.Closing += OnDialogClosing;
                _dialogDic.Add(dialog, string.Empty);
                dialog.Show();
            }
            catch { }
        }

        private static void OnDialogClosing(object sender, CancelEventArgs e)
        {
            var obj = sender as MessageDialog;
            if(_dialogDic.ContainsKey(obj))
            {
                _dialogDic.Remove(obj);
            }
        }

        public static void CloseAllDialog()
        {
            if(_dialogDic.Count == 0)
            {
                return;
            }
            // Keys are copied first because each Close raises Closing, which removes the dialog
            // from the dictionary while the loop runs; a failing Close is skipped so the rest
            // still close.
            foreach(var item in _dialogDic.Keys.ToList())
            {
                try
                {
                    item.Close();
                }
                catch { }
            }
        }

        private static void SetParentWindow(Window dialog)
        {
            try
            {
                // The MainWindow check keeps a window from becoming its own owner; with no main
                // window, or if setting the owner throws, the dialog centers on the screen.
                if (Application.Current.MainWindow != null && Application.Current.MainWindow != dialog)
                {
                    dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    dialog.Owner = Application.Current.MainWindow;
                }
                else
                {
                    dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }
            catch
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            _result = false;
            Close();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            _result = true;
            if (_isCloseOnClickingOK)
                Close();
        }

        private void OnCheckChanged(object sender, RoutedEventArgs e)
        {
            ok.IsEnabled = check.IsChecked == true;
        }

        private void Timer_Tick(object sender, System.EventArgs e)
        {
            _counter--;
            // Reaching -1 means the (0) label has already been shown for a tick; the timer stops,
            // OK gets its plain text back and is enabled, and the counter returns to its default
            // of 5.
            if (_counter < 0)
            {
                _timer.Stop();

                ok.IsEnabled = true;
                ok.Content = _okContent;
                _counter = 5;
                return;
            }

            ok.Content = string.Format("{0}({1})", _okContent, _counter);
        }
    }
}
