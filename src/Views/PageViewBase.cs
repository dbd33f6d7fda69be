using System.Windows;
using System.Windows.Controls;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Base of the pages the main window shows for a PageVMBase (partition manager, backup, backup
    /// in the PE, disk clone): loading the page runs the view model's ExecutePageLoaded, unloading
    /// it ExecutePageUnLoaded.
    /// </summary>
    public class PageViewBase : UserControl
    {
        /// <summary>
        /// The view model the page was loaded with; on unload the DataContext may already be gone.
        /// </summary>
        private PageVMBase _loadedViewModel;

        public PageViewBase()
        {
            Loaded += OnPageLoaded;
            Unloaded += OnPageUnloaded;
        }

        private void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            _loadedViewModel = DataContext as PageVMBase;
            _loadedViewModel?.ExecutePageLoaded.Execute(null);
        }

        private void OnPageUnloaded(object sender, RoutedEventArgs e)
        {
            _loadedViewModel?.ExecutePageUnLoaded.Execute(null);
            _loadedViewModel = null;
        }
    }
}
