namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 分区的 BitLocker 状态
    /// <para>Travels as a plain int. None is 0: the analytics flag is "N" for an int value of 0.</para>
    /// </summary>
    public enum BitLockerStatus
    {
        /// <summary>
        /// 未加密
        /// </summary>
        None = 0,
        /// <summary>
        /// 已加密且锁定
        /// </summary>
        Lock,
        /// <summary>
        /// 已加密且已解锁
        /// </summary>
        Unlock,
        /// <summary>
        /// 其他状态（如加密/解密进行中）
        /// </summary>
        Else,
    }
}
