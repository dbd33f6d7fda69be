namespace WindowsPartitionManager.Helper.DiskDrive
{
    /// <summary>
    /// Win32 STORAGE_BUS_TYPE: the bus a disk is attached by.
    /// </summary>
    public enum STORAGE_BUS_TYPE
    {
        BusTypeUsb = 7,
    }
}
