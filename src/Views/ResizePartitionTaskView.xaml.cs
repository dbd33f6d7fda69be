using System.Windows.Controls;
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
    }
}
