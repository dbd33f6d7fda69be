using System.Windows.Controls;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// NTFS to FAT32 dialog (NTFSToFATVM).
    /// </summary>
    public partial class NTFSToFATView : UserControl
    {
        public NTFSToFATView()
        {
            InitializeComponent();
        }
    }
}
