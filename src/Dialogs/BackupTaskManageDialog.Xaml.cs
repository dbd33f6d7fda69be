/*
 * Hosts a BackupTaskManageVM for one backup task id as the window's DataContext. The view model
 * can close the window by raising CloseRequested. However the window closes, its
 * ExecutePageUnLoaded command is then executed with a null parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WindowsPartitionManager.Dialogs
{
    public partial class BackupTaskManageDialog : System.Windows.Window
    {
        public BackupTaskManageDialog(string backup_task_guid)
        {
            InitializeComponent();
            var vm = new BackupTaskManageVM(backup_task_guid);
            DataContext = vm;
            vm.CloseRequested += Vm_CloseRequested;
            Closed += (s, e) => vm.ExecutePageUnLoaded.Execute(null);
        }

        private void Vm_CloseRequested(object sender, EventArgs e)
        {
           Close();
        }
    }
}
