namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Backup page in the PE (BackupRestorePEPageVM): restore of a system backup.
    /// </summary>
    public partial class BackupRestorePEPage : PageViewBase
    {
        public BackupRestorePEPage()
        {
            InitializeComponent();
        }
    }
}
