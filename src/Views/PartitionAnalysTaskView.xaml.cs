using System.Windows.Controls;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Disk health and partition analysis (PartitionAnalysTaskVM).
    /// </summary>
    public partial class PartitionAnalysTaskView : UserControl
    {
        public PartitionAnalysTaskView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A disk picked by the user goes to ExcuteSelectDiskChanged.
        /// </summary>
        private void OnDiskSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0 && DataContext is PartitionAnalysTaskVM vm && e.AddedItems[0] != vm.SelectDisk)
            {
                vm.ExcuteSelectDiskChanged.Execute(e.AddedItems[0]);
            }
        }

        /// <summary>
        /// A partition picked by the user goes to ExcuteSelectPartitionChanged.
        /// </summary>
        private void OnPartitionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0 && DataContext is PartitionAnalysTaskVM vm && e.AddedItems[0] != vm.SelectPartition)
            {
                vm.ExcuteSelectPartitionChanged.Execute(e.AddedItems[0]);
            }
        }
    }
}
