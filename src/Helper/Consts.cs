namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Partition layout constants. Partitions are aligned to whole MiB.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// One MiB in bytes (1048576), the alignment unit of partition offsets and sizes.
        /// </summary>
        public const long SizeInMiB = Constants.MB;
    }
}
