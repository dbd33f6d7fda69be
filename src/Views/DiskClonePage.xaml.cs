using System.Windows;
using System.Windows.Controls;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Disk clone page (DiskClonePageVM): choice of the clone mode.
    /// </summary>
    public partial class DiskClonePage : UserControl
    {
        public DiskClonePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model the page was loaded with; on unload the DataContext may already be gone.
        /// </summary>
        private DiskClonePageVM _loadedViewModel;

        private void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            _loadedViewModel = DataContext as DiskClonePageVM;
            _loadedViewModel?.ExecutePageLoaded.Execute(null);
        }

        private void OnPageUnloaded(object sender, RoutedEventArgs e)
        {
            _loadedViewModel?.ExecutePageUnLoaded.Execute(null);
            _loadedViewModel = null;
        }
    }
}
