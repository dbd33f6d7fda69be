// Stand-in for the maker's common library (TS.Common.Enums): the bus a disk is attached by, as the
// disk service reports it. The values follow the Windows storage bus numbering (STORAGE_BUS_TYPE).
namespace TS.Common.Enums
{
    /// <summary>
    ///     Bus type of a disk.
    /// </summary>
    public enum InterfaceType
    {
        Unknown = 0,
        SCSI = 1,
        ATAPI = 2,
        ATA = 3,
        IEEE1394 = 4,
        SSA = 5,
        Fibre = 6,
        USB = 7,
        RAID = 8,
        iSCSI = 9,
        SAS = 10,
        SATA = 11,
        SD = 12,
        MMC = 13,
        Virtual = 14,
        FileBackedVirtual = 15,
        Spaces = 16,
        NVMe = 17,
        SCM = 18,
        UFS = 19
    }
}
