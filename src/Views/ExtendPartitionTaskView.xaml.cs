using System.Windows.Controls;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Extend dialog (ExtendPartitionTaskVM).
    /// </summary>
    public partial class ExtendPartitionTaskView : UserControl
    {
        public ExtendPartitionTaskView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A partition picked in the list goes to ExecutePartitionSelected; the view model's own
        /// target is not sent back.
        /// </summary>
        private void OnPartitionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0 && DataContext is ExtendPartitionTaskVM vm && e.AddedItems[0] != vm.NewTask.Target)
            {
                vm.ExecutePartitionSelected.Execute(e.AddedItems[0]);
            }
        }
    }
}
