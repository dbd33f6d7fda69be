namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 当前运行的 Windows 版本（NativeHelper.GetSystemVersion）
    /// </summary>
    public enum WindowsVersionType
    {
        Win7,
        Win8,
        Win81,
        Win10,
        Win11,
    }
}
