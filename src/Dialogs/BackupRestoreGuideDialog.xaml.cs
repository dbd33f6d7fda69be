/*
 * Backs a WPF window with no behavior of its own beyond building its markup-defined content.
 */
using System.Windows;

namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// BackupRestoreGuideDialog 的交互逻辑
    /// </summary>
    public partial class BackupRestoreGuideDialog : Window
    {
        public BackupRestoreGuideDialog()
        {
            InitializeComponent();
        }
    }
}
