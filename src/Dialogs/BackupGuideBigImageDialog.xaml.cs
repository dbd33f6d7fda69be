/*
 * A window with no logic of its own beyond loading its XAML layout.
 */
using System.Windows;

namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// BackupGuideBigImageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class BackupGuideBigImageDialog : Window
    {

        public BackupGuideBigImageDialog()
        {
            InitializeComponent();
        }
    }
}
