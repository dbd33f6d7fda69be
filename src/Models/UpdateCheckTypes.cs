namespace WindowsPartitionManager.Models
{
    // Check results of UpdateCheckInfo (the Windows 11 upgrade check). The service sends each of
    // them as an int; nothing on this side names a value, so the enums carry none.

    /// <summary>
    /// UEFI 检测结果（UpdateCheckInfo.Bios_uefi）
    /// </summary>
    public enum BIOSType
    {
    }

    /// <summary>
    /// 安全启动检测结果（UpdateCheckInfo.Secure_boot）
    /// </summary>
    public enum SecureBootType
    {
    }

    /// <summary>
    /// TPM 2.0 检测结果（UpdateCheckInfo.Tpm2_0）
    /// </summary>
    public enum TPMType
    {
    }

    /// <summary>
    /// CPU 兼容性检测结果（UpdateCheckInfo.Comp_cpu）
    /// </summary>
    public enum CPUType
    {
    }

    /// <summary>
    /// 是否 64 位 Windows 的检测结果（UpdateCheckInfo.Is_64windows）
    /// <para>Not WindowsVersionType: this is the bitness check, not the Windows release.</para>
    /// </summary>
    public enum WindowsType
    {
    }
}
