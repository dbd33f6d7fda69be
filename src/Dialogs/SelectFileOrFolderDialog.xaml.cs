using System.Windows;

namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// SelectFileOrFolderDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SelectFileOrFolderDialog : Window
    {
        /// <summary>
        /// Only loads the XAML; the window defines no behavior of its own.
        /// </summary>
        public SelectFileOrFolderDialog()
        {
            InitializeComponent();
        }
    }
}
