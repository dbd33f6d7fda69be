/*
 * Code-behind that only loads the dialog's XAML in its constructor; it holds no other logic.
 */
using System.Windows.Controls;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Format dialog (FormatPartitionTaskVM).
    /// </summary>
    public partial class FormatPartitionTaskView : UserControl
    {
        public FormatPartitionTaskView()
        {
            InitializeComponent();
        }
    }
}
