using System;
using System.Windows;
using System.Windows.Controls;

using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Dialogs
{
  public partial class SystemBackupRestorePEDialog : Window
  {
    public SystemBackupRestorePEDialog(DiskPartitionManagerItem diskPartitionManagerItem, DiskInfo TargetdiskInfo, BackupSuccessDocument successDocument)
    {
      this.InitializeComponent();

      var vm = new SystemBackupRestorePEVM(diskPartitionManagerItem, TargetdiskInfo, successDocument);
      this.DataContext = vm;

      // The view model has no reference to this window, so it requests closing through this event
      // instead.
      vm.CloseRequested += Vm_CloseRequested;
      // Once closed, the view model stops taking the restore engine's replies, so a later restore
      // is not answered by this dialog too.
      this.Closed += (s, e) => vm.ExecutePageUnLoaded.Execute(null);
    }

    private void Vm_CloseRequested(object sender, EventArgs e)
    {
      this.Close();
    }
  }
}
