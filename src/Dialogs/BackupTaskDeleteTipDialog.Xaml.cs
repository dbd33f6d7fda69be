/*
 * A modal confirmation for removing a backup task or a successful-backup record, with an option to
 * also delete its backup files. The static ShowDialog builds the window, centres it on the main
 * window when there is one, stores the id and mode flag, and blocks until the window closes,
 * returning whether OK was pressed. On OK the buttons are disabled and a loading indicator is
 * shown. The file deletion runs on a worker thread only when the checkbox is ticked. Then, back on
 * the UI thread, the choice is passed to a GAUserBackUpOperation call, the record is removed and
 * the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;

namespace WindowsPartitionManager.Dialogs
{
    public partial class BackupTaskDeleteTipDialog : System.Windows.Window
    {       
        private bool _result;
        /// <summary>
        /// Mirrors the checkbox through its Checked and Unchecked handlers; false until the box is
        /// ticked.
        /// </summary>
        private bool _ischeck;
        private string _backuptask_id = string.Empty;
        /// <summary>
        /// Selects the successful-backup path rather than the task path in both the deletion and
        /// CloseWindow.
        /// </summary>
        private bool _issuccess_guid;
        public BackupTaskDeleteTipDialog()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns false on Cancel, when the window closes without OK, or when any exception
        /// occurs, since the exception is swallowed.
        /// </summary>
        public static bool ShowDialog(string backuptask_guid,string content_text = null, bool issuccess_guid = false)
        {
            try
            {
                BackupTaskDeleteTipDialog dialog = new BackupTaskDeleteTipDialog();

                SetParentWindow(dialog);

                if (!string.IsNullOrEmpty(content_text))
                {
                    dialog.Content_text.Text = content_text;
                }

                dialog._backuptask_id = backuptask_guid;
                dialog._issuccess_guid = issuccess_guid;
                dialog.ShowDialog();
                // ShowDialog blocks, so _result already holds the button outcome when it is read
                // here.
                return dialog._result;
            }
            catch (Exception)
            {
            }

            return false;
        }

        private static void SetParentWindow(Window dialog)
        {
            try
            {
                // Setting a window as its own owner throws in WPF, so that case falls back to
                // screen centring.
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

            this.Close();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {            
            _result = true;
            // Disabling every control stops a second OK, a Cancel or a checkbox change while the
            // deletion is running.
            this.close.IsEnabled = false;
            this.ok.IsEnabled = false;
            this.cancel.IsEnabled = false;
            this.check_box.IsEnabled = false;
            loadingiocn.Visibility = Visibility.Visible;       

            Task.Run(() =>
            {
                if (_ischeck)
                {                 
                    Managers.BackupTaskManager.Instance.DeleteBackupFile(_backuptask_id,_issuccess_guid);
                }
            }).ContinueWith((t) =>
            {
                // The continuation is scheduled on the captured UI context because CloseWindow
                // touches the window, and it runs even if the deletion threw.
                CloseWindow();

            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void CloseWindow()
        {
            if (_issuccess_guid)
            {
                Helper.GAUserBackUpOperation.SendDeleteBackupFile(_backuptask_id, _ischeck);
                Managers.BackupTaskManager.Instance.RemoveBackupSuccessDocument(_backuptask_id);

            }
            else
            {
                Helper.GAUserBackUpOperation.SendDeleteBackupWork(_backuptask_id, _ischeck);
                Managers.BackupTaskManager.Instance.RemoveBackupTask(_backuptask_id);
            }
       
            this.Close();
        }

        private void Check_box_Checked(object sender, RoutedEventArgs e)
        {
            _ischeck = true;
        }

        private void Check_box_Unchecked(object sender, RoutedEventArgs e)
        {
            _ischeck = false;
        }
    }
}
