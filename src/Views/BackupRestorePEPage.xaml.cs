using System.Windows;
using System.Windows.Controls;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Backup page in the PE (BackupRestorePEPageVM): restore of a system backup.
    /// </summary>
    public partial class BackupRestorePEPage : UserControl
    {
        public BackupRestorePEPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model the page was loaded with; on unload the DataContext may already be gone.
        /// </summary>
        private BackupRestorePEPageVM _loadedViewModel;

        private void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            _loadedViewModel = DataContext as BackupRestorePEPageVM;
            _loadedViewModel?.ExecutePageLoaded.Execute(null);
        }

        private void OnPageUnloaded(object sender, RoutedEventArgs e)
        {
            _loadedViewModel?.ExecutePageUnLoaded.Execute(null);
            _loadedViewModel = null;
        }
    }
}
