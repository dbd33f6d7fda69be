using System;
using System.Windows.Controls;
using System.Windows.Data;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Split dialog (SplitPartitionTaskVM).
    /// </summary>
    public partial class SplitPartitionTaskView : UserControl
    {
        public SplitPartitionTaskView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A new partition size entered is applied at once, as the size slider did when a drag ended.
        /// The two partitions always cover the source: the remaining one takes the rest and keeps at
        /// least its used space.
        /// </summary>
        private void OnSizeUpdated(object sender, DataTransferEventArgs e)
        {
            if (!(DataContext is SplitPartitionTaskVM vm))
            {
                return;
            }
            var task = vm.NewTask;
            task.NewTarget.Total_size = Math.Min(Math.Max(task.NewTarget.Total_size, 0), task.Source.Total_size - task.Target.Used_size);
            task.Target.Total_size = task.Source.Total_size - task.NewTarget.Total_size;
            vm.ExecuteSpaceAdjustCompleted.Execute(null);
            // The view model raises a too small new partition to its minimum; the remaining one follows.
            if (task.Target.Total_size != task.Source.Total_size - task.NewTarget.Total_size)
            {
                task.Target.Total_size = task.Source.Total_size - task.NewTarget.Total_size;
                vm.ExecuteSpaceAdjustCompleted.Execute(null);
            }
            ((TextBox)sender).GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
        }
    }
}
