/*
 * Defines the tokens that the Messenger uses to route messages between views and view models,
 * grouped into interface, disk, partition, page-switching and backup/restore sets.
 */
namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 消息类型：Messenger 消息的令牌（常常也作为消息内容本身发送）
    /// </summary>
    public enum MsgType
    {
        /// <summary>
        /// None is 0, so it is the value of any MsgType field that was never set.
        /// </summary>
        None,

        #region 界面
        /// <summary>
        /// 弹窗打开/关闭时主窗口置灰（bool）
        /// </summary>
        BackGray,
        /// <summary>
        /// 允许/禁止切换主界面标签（bool）
        /// </summary>
        EnableTab,
        /// <summary>
        /// 返回主界面（OperateType）
        /// </summary>
        BackToMain,
        CancelTipsType,
        CancelTopTipsType,
        CloseDiskRiskTipDialog,
        /// <summary>
        /// The DeviceStatus enum is what this message carries.
        /// </summary>
        DeviceChanged,
        #endregion

        #region 磁盘
        RefreshDisk,
        UpdateDisk,
        DiskOnline,
        RepairAutoMount,
        RepairDiskBoot,
        OpenBitLock,
        DecryptLock,
        DecryptProgress,
        DiskOverLimitToManager,
        DiskOverLimitToNext,
        #endregion

        #region 分区操作
        /// <summary>
        /// These tokens share names with PartitionOperationType members but not their numbers,
        /// because each enum counts from its own start: MsgType.ChangeLetter is 18, while
        /// PartitionOperationType.ChangeLetter is 0. The two enums therefore match only by name.
        /// </summary>
        ChangeLetter,
        Format,
        Create,
        Split,
        Merge,
        Resize,
        Extend,
        InitDiskType,
        NTFSToFAT32,
        PartitionAnalys,
        DataParse,
        MigrateOS,
        TaskDetail,
        TaskCompleted,
        #endregion

        #region 页面切换
        DiskClone,
        DiskCloneToData,
        DiskCloneToSysData,
        DiskCloneToMain,
        FormatConvert,
        MbrToGptConvert,
        Win11ToConverter,
        PEBurnPage,
        PreviewPEGuide,
        PreviewFolder,
        WindowsUpgrade,
        #endregion

        #region 备份还原
        BackupMainPage,
        BackupConfigurePageToMain,
        BackupMainPageToSystemBackup,
        BackupMainPageToFilesBackup,
        BackupMainPageToDiskOrPartitionBackup,
        BackupMainPageToSystemBackupAscertain,
        BackupMainPageToFilesBackupAscertain,
        BackupMainPageToDiskOrPartitionBackupAscertain,
        BackupMainPageToSystemBackingup,
        BackupMainPageToFilesBackingup,
        BackupMainPageToDiskOrPartitionBackingup,
        BackupTaskListDisableOrStartOperate,
        ShowBackupISnotThisAppBackupDialog,
        ImpartBackupShowRestoreBackupDialog,
        PERestorePageInitData,
        PERestorePageNotGetViewType,
        #endregion
    }
}
