namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Binary size units. The value is the power of 1024 the unit stands for, so MB (2) is
    /// 1024 * 1024 bytes.
    /// </summary>
    public enum SizeUnit
    {
        B,
        KB,
        MB,
        GB,
        TB,
    }
}
