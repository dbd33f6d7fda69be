using System.Windows.Controls;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Disk initialisation dialog (InitDiskTypeVM).
    /// </summary>
    public partial class InitDiskTypeView : UserControl
    {
        public InitDiskTypeView()
        {
            InitializeComponent();
        }
    }
}
