namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 磁盘介质类型
    /// <para>Travels as a plain int (Volume.EnumDiskType, DiskInfo.EnumDiskType). The values follow
    /// the Windows storage MediaType numbering (Unspecified 0, HDD 3, SSD 4).</para>
    /// </summary>
    public enum DiskMediaType
    {
        Unknown = 0,
        HDD = 3,
        SSD = 4,
    }
}
