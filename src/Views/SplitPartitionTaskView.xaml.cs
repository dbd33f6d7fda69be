using System.Windows.Controls;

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
    }
}
