/*
 * Code-behind for a file or folder picker that forwards data grid events to commands on a
 * SelectFileOrFolderVM taken from DataContext; when DataContext is not that type, both handlers do
 * nothing.
 */
using System.Windows;

namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// SelectFileOrFolderDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SelectFileOrFolderDialog : Window
    {
        public SelectFileOrFolderDialog()
        {
            InitializeComponent();
        }

        private void OnFileSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            (DataContext as SelectFileOrFolderVM)?.SelectFileOrFolderCommand.Execute(((System.Windows.Controls.DataGrid)sender).SelectedItem);
        }

        /// <summary>
        /// The double-clicked row's Item is its bound data, passed on unchanged.
        /// </summary>
        private void OnFileRowDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (DataContext as SelectFileOrFolderVM)?.ExcuteDataGridRowClickCommand.Execute(((System.Windows.Controls.DataGridRow)sender).Item);
        }
    }
}
