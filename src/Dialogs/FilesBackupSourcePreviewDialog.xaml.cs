/*
 * Shows a preview window for one backup task, built around a FilesBackupSourcePreviewVM created
 * from the task guid and set as DataContext. The tree and grid handlers only forward event data to
 * that view model's commands; the view model closes the window through CloseRequested, and closing
 * runs its page-unloaded command.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// FilesBackupSourcePreviewDialog.xaml 的交互逻辑
    /// </summary>
    public partial class FilesBackupSourcePreviewDialog : Window
    {
        public FilesBackupSourcePreviewDialog(string backup_task_guid)
        {
            InitializeComponent();

            FilesBackupSourcePreviewVM vm = new FilesBackupSourcePreviewVM(backup_task_guid);
            this.DataContext = vm;
            vm.CloseRequested += Vm_CloseRequested;
            // Runs on every close, whether the view model or the user closed the window.
            Closed += (s, e) => vm.ExecutePageUnLoaded.Execute(null);
        }

        private void Vm_CloseRequested(object sender, EventArgs e)
        {
            this.Close();
        }

        private void OnTreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            (DataContext as FilesBackupSourcePreviewVM)?.SelectedItemChangedCommand.Execute(e);
        }

        /// <summary>
        /// The expanded element's own DataContext is the tree item's data, which is what the expand
        /// command receives.
        /// </summary>
        private void OnTreeItemExpanded(object sender, RoutedEventArgs e)
        {
            (DataContext as FilesBackupSourcePreviewVM)?.ExcuteExpandTreeItemCommand.Execute(((FrameworkElement)e.OriginalSource).DataContext);
        }

        private void OnFileRowDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (DataContext as FilesBackupSourcePreviewVM)?.ExcuteDataGridRowClickCommand.Execute(((DataGridRow)sender).Item);
        }
    }
}
