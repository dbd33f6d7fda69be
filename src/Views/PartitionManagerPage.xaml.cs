using System.Windows.Controls;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Partition manager page (PartitionManagerPageVM): disks, partitions, operations and the
    /// task list.
    /// </summary>
    public partial class PartitionManagerPage : PageViewBase
    {
        public PartitionManagerPage()
        {
            InitializeComponent();
        }

        private PartitionManagerPageVM ViewModel => DataContext as PartitionManagerPageVM;

        /// <summary>
        /// A disk picked in the list goes to ExecuteDiskSelected.
        /// </summary>
        private void OnDiskSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                ViewModel?.ExecuteDiskSelected.Execute(e.AddedItems[0]);
            }
        }

        /// <summary>
        /// A partition picked in a disk's list goes to ExecutePartitionSelected; Handled keeps the
        /// event from reaching the disk list around it.
        /// </summary>
        private void OnPartitionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            // A selection made by the view model for its current partition is not sent back.
            if (e.AddedItems.Count == 0 || ViewModel == null || e.AddedItems[0] == ViewModel.CurrentPartition)
            {
                return;
            }
            ViewModel.ExecutePartitionSelected.Execute(e.AddedItems[0]);
        }

        /// <summary>
        /// The operations menu of the disk list opens only when it has operations to offer.
        /// </summary>
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ViewModel?.ContextMenuOpeningCmd(sender, e);
        }
    }
}
