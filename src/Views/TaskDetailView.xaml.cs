using System.Windows.Controls;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Pending tasks shown before they run (TaskDetailVM).
    /// </summary>
    public partial class TaskDetailView : UserControl
    {
        public TaskDetailView()
        {
            InitializeComponent();
        }
    }
}
