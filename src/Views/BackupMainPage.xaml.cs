using System.Windows.Controls;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Backup page (BackupMainPageVM): backup tasks, their commands and the backup settings.
    /// </summary>
    public partial class BackupMainPage : PageViewBase
    {
        public BackupMainPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The selected task (null when the selection is cleared) goes to ExecuteSelectedChanged.
        /// </summary>
        private void OnBackupTaskSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as BackupMainPageVM)?.ExecuteSelectedChanged.Execute(((ListBox)sender).SelectedItem);
        }
    }
}
