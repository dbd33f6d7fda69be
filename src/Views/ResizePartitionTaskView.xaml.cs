using System;
using System.Windows.Controls;
using System.Windows.Data;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Resize/move dialog (ResizePartitionTaskVM).
    /// </summary>
    public partial class ResizePartitionTaskView : UserControl
    {
        public ResizePartitionTaskView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A partition picked in the list goes to ExecutePartitionSelected; the view model's own
        /// target is not sent back.
        /// </summary>
        private void OnPartitionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0 && DataContext is ResizePartitionTaskVM vm && e.AddedItems[0] != vm.NewTask.Target)
            {
                vm.ExecutePartitionSelected.Execute(e.AddedItems[0]);
            }
        }

        /// <summary>
        /// A free space entered before or after the partition is applied at once, as the size slider
        /// did when a drag ended: the partition keeps the rest of the span it was selected with
        /// (SelectPartSize). Sizes that leave the partition smaller than it can shrink to, or a negative
        /// space, are put back to the last applied ones.
        /// </summary>
        private void OnSizeUpdated(object sender, DataTransferEventArgs e)
        {
            if (!(DataContext is ResizePartitionTaskVM vm))
            {
                return;
            }
            var target = vm.NewTask.Target;
            var size = vm.SelectPartSize - target.FrontSize - target.BackSize;
            // Compress_size is how far the service lets the partition shrink.
            var minSize = Math.Max(target.Used_size, target.Compress_size.HasValue ? vm.NewTask.Source.Total_size - target.Compress_size.Value : 0);
            if (target.FrontSize < 0 || target.BackSize < 0 || size < minSize)
            {
                target.FrontSize = vm.FrontTotalSize;
                target.BackSize = vm.BackTotalSize;
                ((TextBox)sender).GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
                return;
            }
            target.Total_size = size;
            // The view model drops the first adjustment after a partition is picked (the slider sent
            // one when it laid itself out); a second call applies nothing twice.
            vm.ExecuteSpaceAdjustCompleted.Execute(null);
            vm.ExecuteSpaceAdjustCompleted.Execute(null);
        }
    }
}
