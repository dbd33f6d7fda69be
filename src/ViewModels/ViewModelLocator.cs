using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager
{
    /// <summary>
    /// Application resource "Locator". The main window and its pages bind their view models
    /// through it. Each view model is created on first read and then kept, so a Last* property
    /// is the instance the window shows, or null while that page has not been opened.
    /// </summary>
    public class ViewModelLocator
    {
        #region Fields

        private MainWindowVM _main;
        private PartitionManagerPageVM _partitionManager;
        private BackupMainPageVM _backupMain;
        private BackupRestorePEPageVM _backupRestorePE;
        private DiskClonePageVM _cloneDisk;

        #endregion

        #region View models

        public MainWindowVM Main
        {
            get
            {
                return _main ?? (_main = new MainWindowVM());
            }
        }

        public PartitionManagerPageVM PartitionManager
        {
            get
            {
                return _partitionManager ?? (_partitionManager = new PartitionManagerPageVM());
            }
        }

        /// <summary>
        /// Backup page outside PE.
        /// </summary>
        public BackupMainPageVM BackupMain
        {
            get
            {
                return _backupMain ?? (_backupMain = new BackupMainPageVM());
            }
        }

        /// <summary>
        /// Backup and restore page in PE.
        /// </summary>
        public BackupRestorePEPageVM BackupRestorePE
        {
            get
            {
                return _backupRestorePE ?? (_backupRestorePE = new BackupRestorePEPageVM());
            }
        }

        public DiskClonePageVM CloneDisk
        {
            get
            {
                return _cloneDisk ?? (_cloneDisk = new DiskClonePageVM());
            }
        }

        #endregion

        #region Last opened

        public MainWindowVM LastMain { get { return _main; } }

        public PartitionManagerPageVM LastPartitionManager { get { return _partitionManager; } }

        public BackupRestorePEPageVM LastBackupRestorePE { get { return _backupRestorePE; } }

        /// <summary>
        /// The disk clone itself is not part of this program, so it is never open.
        /// </summary>
        public CloneDiskVM LastCloneDisk { get { return null; } }

        /// <summary>
        /// The files backup page is not part of this program, so it is never open.
        /// </summary>
        public IViewTypePage<FilesBackupViewType> LastBackupFiles { get { return null; } }

        /// <summary>
        /// The system migration page is not part of this program, so it is never open.
        /// </summary>
        public IViewTypePage<MigrateViewType> LastSystemMigration { get { return null; } }

        /// <summary>
        /// The partition recovery page is not part of this program, so it is never open.
        /// </summary>
        public IViewTypePage<RepairLostViewType> LastFindOrRecoveryPartition { get { return null; } }

        #endregion
    }
}
