namespace WindowsPartitionManager.ViewModels
{
    /// <summary>
    /// The disk clone view model behind ViewModelLocator.LastCloneDisk. The clone itself is not part
    /// of this program's files, so it holds only the flag the disk clone page sets, and no page
    /// creates it.
    /// </summary>
    public class CloneDiskVM
    {
        /// <summary>
        /// True when cloning the system disk, false for a data disk.
        /// </summary>
        public bool IsOSCloneDisk { get; set; }
    }
}
