namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Disk clone page (DiskClonePageVM): choice of the clone mode.
    /// </summary>
    public partial class DiskClonePage : PageViewBase
    {
        public DiskClonePage()
        {
            InitializeComponent();
        }
    }
}
