using System.Windows.Controls;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Create dialog (CreatePartitionTaskVM).
    /// </summary>
    public partial class CreatePartitionTaskView : UserControl
    {
        public CreatePartitionTaskView()
        {
            InitializeComponent();
        }
    }
}
