namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Content of PEGuidInfo.json, the marker that ties a PE boot medium to the disk and Windows
    /// install it was made for.
    /// </summary>
    public class PEConfigInfo
    {
        /// <summary>
        /// Fix GUID of the disk the medium was made for.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Name of the marker file under Windows\System32\config of that install.
        /// </summary>
        public string GuidFileName { get; set; }

        /// <summary>
        /// Interface language to use in PE.
        /// </summary>
        public string PELanguageKey { get; set; }

        /// <summary>
        /// Backup file to restore from in PE.
        /// </summary>
        public string BackupFilePath { get; set; }
    }
}
