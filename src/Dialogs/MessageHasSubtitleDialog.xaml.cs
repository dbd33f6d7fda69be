/*
 * Shows a modal confirmation window with an icon, main text, an optional subtitle and OK/Cancel
 * buttons. The static ShowDialog builds and positions the window, fills its named elements and
 * blocks until it closes, then returns whether OK was clicked.
 */
using System.Windows;
using System.Windows.Media;

namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// MessageHasSubtitleDialog.xaml 的交互逻辑
    /// </summary>
    public partial class MessageHasSubtitleDialog : Window
    {
        private bool _result;

        public MessageHasSubtitleDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any exception while building or showing the window is swallowed and reported as false,
        /// the same as Cancel.
        /// </summary>
        public static bool ShowDialog(string text, string subtitleText, string okText, string canceText, ImageSource icon)
        {
            try
            {
                var dialog = new MessageHasSubtitleDialog();
                SetParentWindow(dialog);
                dialog.icon.Source = icon;
                dialog.text.Text = text;
                dialog.ok.Content = okText;
                dialog.cancel.Content = canceText;
                dialog.cancel.Visibility = string.IsNullOrEmpty(canceText) ? Visibility.Collapsed : Visibility.Visible;
                dialog.subtitle_text.Text = subtitleText;
                // The subtitle, like Cancel, is collapsed when its text is null or empty, so
                // passing an empty string gives a plain message dialog.
                dialog.subtitle_text.Visibility = string.IsNullOrEmpty(subtitleText) ? Visibility.Collapsed : Visibility.Visible;
                dialog.ShowDialog();
                return dialog._result;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// The owner is set only to a main window other than the dialog; otherwise, or if that
        /// fails, the window centers on the screen.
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
