using System.Windows.Controls;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Drive letter dialog (ChangeLetterTaskVM).
    /// </summary>
    public partial class ChangeLetterTaskView : UserControl
    {
        public ChangeLetterTaskView()
        {
            InitializeComponent();
        }
    }
}
