/*
 * Names the bars the main window can show across its top.
 */
namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 主窗口顶部的提示条
    /// </summary>
    public enum TopTipsType
    {
        /// <summary>
        /// None is the zero value, not Start.
        /// </summary>
        None,
        /// <summary>
        /// 启动时的提示条（默认值）
        /// </summary>
        Start,
        RefreshDisk,
        DiskRepair,
        DecryptLock,
        RepairAutoMount,
        DiskOnline,
    }
}
