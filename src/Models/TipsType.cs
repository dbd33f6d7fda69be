/*
 * Names the tips and task panels the main window can show over the page, one value for each panel.
 */
namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 主窗口弹出的提示/任务面板
    /// </summary>
    public enum TipsType
    {
        /// <summary>
        /// None is the zero value, so a field left unset holds it.
        /// </summary>
        None,
        LoadingTips,
        Format,
        ChangeLetter,
        Create,
        Split,
        Merge,
        Resize,
        Extend,
        PartitionAnalys,
        InitializeDisk,
        NTFSToFAT32,
        OpenBitLock,
        RestoreDetail,
        PreviewPEGuide,
        PreviewFolder,
        WindowsUpgrade,
        BackupTask,
    }
}
