/*
 * Builds a view model from the invoke type and optional parameter and sets it as the window's
 * DataContext. The window closes when the view model raises CloseRequested, and runs the view
 * model's unload command once closed. Tree selection, tree expansion and grid row double-clicks
 * are passed on to view model commands. ImageUrlInfo only holds four strings.
 */
using System;
using System.Windows;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Dialogs
{
    public class ImageUrlInfo
    {
        public string Url { get; set; }
        public string Key { get; set; }
        public string LanguageKey { get; set; }
        public string Site { get; set; }
    }

    /// <summary>
    /// BackupRestoreImpartDialog.xaml 的交互逻辑
    /// </summary>
    public partial class BackupRestoreImpartDialog : Window
    {
        public BackupRestoreImpartDialog(BackupRestoreInvokeType restoreInvokeType, string parameter = null)
        {
            InitializeComponent();
            BackupRestoreImpartVM vm = new BackupRestoreImpartVM(restoreInvokeType, parameter);
            DataContext = vm;
            vm.CloseRequested += Vm_CloseRequested;
            // Handling Closed rather than CloseRequested means the unload command also runs when
            // the user closes the window directly.
            Closed += (s, e) => vm.ExecutePageUnLoaded.Execute(null);
        }

        private void Vm_CloseRequested(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// If DataContext is not a BackupRestoreImpartVM, the null-conditional call does nothing.
        /// </summary>
        private void OnTreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            (DataContext as BackupRestoreImpartVM)?.SelectedItemChangedCommand.Execute(e);
        }

        /// <summary>
        /// Passes the data item of the element that raised the event (OriginalSource), not the
        /// tree's own DataContext.
        /// </summary>
        private void OnTreeItemExpanded(object sender, RoutedEventArgs e)
        {
            (DataContext as BackupRestoreImpartVM)?.ExcuteExpandTreeItemCommand.Execute(((FrameworkElement)e.OriginalSource).DataContext);
        }

        /// <summary>
        /// The row's bound Item, not the row control, goes to the command.
        /// </summary>
        private void OnFileRowDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (DataContext as BackupRestoreImpartVM)?.ExcuteDataGridRowClickCommand.Execute(((System.Windows.Controls.DataGridRow)sender).Item);
        }
    }
}
