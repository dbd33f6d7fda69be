using System.Windows.Controls;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Merge dialog (MegrePartitionTaskVM).
    /// </summary>
    public partial class MegrePartitionTaskView : UserControl
    {
        public MegrePartitionTaskView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The partition chosen to be kept goes to ExecuteMegrePartitionChanged; the view model
        /// ignores the changes it makes itself.
        /// </summary>
        private void OnKeptPartitionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                (DataContext as MegrePartitionTaskVM)?.ExecuteMegrePartitionChanged.Execute(e.AddedItems[0]);
            }
        }
    }
}
