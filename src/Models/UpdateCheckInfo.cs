namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 更新检查信息
    /// </summary>
    public class UpdateCheckInfo
    {
        /// <summary>
        /// 分区表类型
        /// </summary>
        public PartitionTableType DiskTableType { get; set; }
        /// <summary>
        /// 分区大小
        /// </summary>
        public double TotalSize { get; set; }
        /// <summary>
        /// UEFI
        /// </summary>
        public BIOSType Bios_uefi { get; set; }
        /// <summary>
        /// SECURE BOOT
        /// </summary>
        public SecureBootType Secure_boot { get; set; }
        /// <summary>
        /// TPM2.0
        /// </summary>
        public TPMType Tpm2_0 { get; set; }
        /// <summary>
        /// CPU
        /// </summary>
        public CPUType Comp_cpu { get; set; }
        /// <summary>
        /// 核数
        /// </summary>
        public int Core_count { get; set; }
        /// <summary>
        /// CPU速度
        /// </summary>
        public long Base_speed { get; set; }
        /// <summary>
        /// 内存大小
        /// </summary>
        public long Ram_size_gb { get; set; }
        /// <summary>
        /// CPU是否支持64位
        /// </summary>
        public bool Is_64cpu { get; set; }
        /// <summary>
        /// 支持DX12
        /// </summary>
        public bool Is_DX12 { get; set; }
        /// <summary>
        /// 是否64位Windows
        /// </summary>
        public WindowsType Is_64windows { get; set; }
    }
}
