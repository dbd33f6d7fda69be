/*
 * Shows a modal confirmation window with a title line as well as an icon, text and OK/Cancel
 * buttons. The static ShowDialog creates the window, places it over the main window through
 * SetParentWindow, fills its named elements and blocks until it closes, returning the flag set by
 * the last button clicked.
 */
using System.Windows;
using System.Windows.Media;

namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// MessageDialogEx.xaml 的交互逻辑
    /// </summary>
    public partial class MessageDialogEx : Window
    {
        private bool _result;

        public MessageDialogEx()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true only after OK; without OK, _result keeps its default false, and any
        /// exception while building or showing the window also yields false. A null or empty cancel
        /// text hides Cancel.
        /// </summary>
        public static bool ShowDialog(string title, string text, string okText, string canceText, ImageSource icon)
        {
            try
            {
                var dialog = new MessageDialogEx();
                SetParentWindow(dialog);
                dialog.icon.Source = icon;
                dialog.title.Text = title;
                dialog.text.Text = text;
                dialog.ok.Content = okText;
                dialog.cancel.Content = canceText;
                dialog.cancel.Visibility = string.IsNullOrEmpty(canceText) ? Visibility.Collapsed : Visibility.Visible;
                dialog.ShowDialog();
                return dialog._result;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Falls back to screen centering when there is no main window, when the main window is the
        /// dialog itself, or when setting the owner throws.
        /// </summary>
        private static void SetParentWindow(Window dialog)
        {
            try
            {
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
            Close();
        }
    }
}
