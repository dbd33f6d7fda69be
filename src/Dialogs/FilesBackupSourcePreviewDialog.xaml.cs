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

            // The view model ends the preview by raising CloseRequested, and this window closes
            // itself in response.
            FilesBackupSourcePreviewVM vm = new FilesBackupSourcePreviewVM(backup_task_guid);
            this.DataContext = vm;
            vm.CloseRequested += Vm_CloseRequested;
        }

        private void Vm_CloseRequested(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
