namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// IMAPI2 IMAPI_MEDIA_PHYSICAL_TYPE: the kind of disc in a recorder. The values are those of
    /// imapi2.h; MAX equals the last type (BD-RE).
    /// </summary>
    public enum IMAPI_MEDIA_PHYSICAL_TYPE
    {
        IMAPI_MEDIA_TYPE_UNKNOWN = 0,
        IMAPI_MEDIA_TYPE_CDR = 2,
        IMAPI_MEDIA_TYPE_CDRW = 3,
        IMAPI_MEDIA_TYPE_DVDRAM = 5,
        IMAPI_MEDIA_TYPE_DVDPLUSR = 6,
        IMAPI_MEDIA_TYPE_DVDPLUSRW = 7,
        IMAPI_MEDIA_TYPE_DVDPLUSR_DUALLAYER = 8,
        IMAPI_MEDIA_TYPE_DVDDASHR = 9,
        IMAPI_MEDIA_TYPE_DVDDASHRW = 10,
        IMAPI_MEDIA_TYPE_DVDDASHR_DUALLAYER = 11,
        IMAPI_MEDIA_TYPE_DVDPLUSRW_DUALLAYER = 13,
        IMAPI_MEDIA_TYPE_HDDVDR = 15,
        IMAPI_MEDIA_TYPE_BDR = 18,
        IMAPI_MEDIA_TYPE_MAX = 19,
    }

    /// <summary>
    /// IMAPI2 IMAPI_BURN_VERIFICATION_LEVEL (IBurnVerification.BurnVerificationLevel). The
    /// program names no value.
    /// </summary>
    public enum IMAPI_BURN_VERIFICATION_LEVEL
    {
    }

    /// <summary>
    /// IMAPI2 IMAPI_FORMAT2_DATA_MEDIA_STATE flags (IDiscFormat2Data.CurrentMediaStatus). The
    /// program names no value.
    /// </summary>
    [System.Flags]
    public enum IMAPI_FORMAT2_DATA_MEDIA_STATE
    {
    }

    /// <summary>
    /// IMAPI2 IMAPI_MEDIA_WRITE_PROTECT_STATE flags (IDiscFormat2Data.WriteProtectStatus). The
    /// program names no value.
    /// </summary>
    [System.Flags]
    public enum IMAPI_MEDIA_WRITE_PROTECT_STATE
    {
    }
}
