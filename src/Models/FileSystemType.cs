namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 文件系统类型
    /// <para>Travels as a plain int (PartitionInfo.EnumSystemType, Volume.EnumSystemType) and is
    /// written as an int into the native engine's command file.</para>
    /// </summary>
    public enum FileSystemType
    {
        /// <summary>
        /// 未知（或无文件系统，如未分配空间）
        /// </summary>
        UNKNOWN,
        NTFS,
        FAT12,
        FAT16,
        FAT32,
        exFAT,
    }
}
