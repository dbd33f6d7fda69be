using System.Windows;
using System.Windows.Controls;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Backup page (BackupMainPageVM): backup tasks, their commands and the backup settings.
    /// </summary>
    public partial class BackupMainPage : UserControl
    {
        public BackupMainPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model the page was loaded with; on unload the DataContext may already be gone.
        /// </summary>
        private BackupMainPageVM _loadedViewModel;

        private void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            _loadedViewModel = DataContext as BackupMainPageVM;
            _loadedViewModel?.ExecutePageLoaded.Execute(null);
        }

        private void OnPageUnloaded(object sender, RoutedEventArgs e)
        {
            _loadedViewModel?.ExecutePageUnLoaded.Execute(null);
            _loadedViewModel = null;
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
