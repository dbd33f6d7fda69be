namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// GA数据统计类型
    /// </summary>
    public enum GACategory : byte
    {
        /// <summary>
        /// 崩溃反馈
        /// </summary>
        Crash,
        /// <summary>
        /// 崩溃率
        /// </summary>
        CrashRate,
        /// <summary>
        /// 是不是首次打开
        /// </summary>
        IsItTheFirstTime,
        /// <summary>
        /// 电脑信息
        /// </summary>
        PCInfo,
        /// <summary>
        /// 硬盘信息
        /// </summary>
        DiskInfo,
        /// <summary>
        /// 购买来源
        /// </summary>
        BuyFrom,
        /// <summary>
        /// 功能点击
        /// </summary>
        FunctionClick,
        /// <summary>
        /// 系统迁移
        /// </summary>
        SystemMigrate,
        /// <summary>
        /// 使用者信息
        /// </summary>
        UserData,
        /// <summary>
        /// 分区管理
        /// </summary>
        PartitionManager,
        /// <summary>
        /// 使用者状态
        /// </summary>
        PmanagerUserData,
        /// <summary>
        /// 操作
        /// </summary>
        UserOperation,
        /// <summary>
        /// 执行结果
        /// </summary>
        ExeResult,
        /// <summary>
        /// 克隆系统盘
        /// </summary>
        CloneOSDisk,
        /// <summary>
        /// 克隆数据盘
        /// </summary>
        CloneDataDisk,
        /// <summary>
        /// 克隆分区
        /// </summary>
        ClonePartition,
        /// <summary>
        /// 主页
        /// </summary>
        MainPage,
        /// <summary>
        /// 转换磁盘类型
        /// </summary>
        CovertDisk,
        /// <summary>
        /// 制作PE
        /// </summary>
        CreatePE,

        /// <summary>
        /// Crash starts at 0 and the members above are numbered by position, which makes CreatePE
        /// 18. This explicit 19 only continues that run. Adding or removing a member above shifts
        /// CreatePE, and that can leave two names on one value, which C# accepts without a warning.
        /// The backing type is byte, so no member may exceed 255.
        /// </summary>
        PartitionM = 19,
        /// <summary>
        /// 数据恢复
        /// </summary>
        PartitionRec = 20,
        /// <summary>
        /// 分区修复
        /// </summary>
        PartitionRepair = 21,

        /// <summary>
        /// 启动修复
        /// </summary>
        BootRepair = 22,

        /// <summary>
        /// 盘点完成
        /// </summary>
        Native = 23,
        /// <summary>
        /// 硬件诊断
        /// </summary>
        Disk = 24,
        /// <summary>
        /// 磁盘健康诊断
        /// </summary>
        Healthy = 25,
        /// <summary>
        /// 注册提示
        /// </summary>
        RegistTip = 26,
        /// <summary>
        /// 点击PE
        /// </summary>
        ClickPE = 27,
        /// <summary>
        /// 失败原因
        /// </summary>
        CauseLose = 28,


        /// <summary>
        /// NF一键引导切换
        /// </summary>
        SwitchNF = 29,
        /// <summary>
        /// FN一键引导切换
        /// </summary>
        SwitchFN = 30,
        /// <summary>
        /// 擦除磁盘
        /// </summary>
        Eraser = 31,
        /// <summary>
        /// 知识传递
        /// </summary>
        KnowledgeTran = 32,
        /// <summary>
        /// 点击此处，去XX
        /// </summary>
        Clickhere = 33,


        #region Migrate

        /// <summary>
        /// 点击建议
        /// </summary>
        ClickSuggest = 34,

        #endregion

        #region PartitionManager

        /// <summary>
        /// 点击调整//移动大小
        /// </summary>
        ResizeAndMove = 35,
        /// <summary>
        /// 点击·推荐进行//一键优化
        /// </summary>
        Recommend = 36,
        /// <summary>
        /// 进入功能界面
        /// </summary>
        WinFunction = 37,

        /// <summary>
        /// 右下角告知弹窗↑
        /// </summary>
        UpWin11 = 38,

        #endregion

        #region Common

        /// <summary>
        /// 续费更新弹窗
        /// </summary>
        Renewal_Update_Popup = 39,
        /// <summary>
        /// 场景提醒弹框
        /// </summary>
        DiskNull_PopUp = 40,
        /// <summary>
        /// From PartitionM on, every member carries an explicit value, so moving lines here
        /// renumbers nothing. The highest value in use is UserCat4 = 105, which makes 106 the
        /// next free one.
        /// </summary>
        Healthy_PopUp = 41,
        Space_PopUp = 42,

        #endregion

        /// <summary>
        /// 分区备份
        /// </summary>
        CommenOfBackup = 43,
        /// <summary>
        /// 备份管理
        /// </summary>
        ManageBackup = 44,
        /// <summary>
        /// 启动前文件选择流程
        /// </summary>
        BeforeBackup = 45,
        /// <summary>
        /// 备份
        /// </summary>
        BackupInformation = 46,
        /// <summary>
        /// 还原功能
        /// </summary>
        RestoreProcess = 47,

        /// <summary>
        /// Refer拉Logo保护报告
        /// </summary>
        Refer4ddig = 48,
        /// <summary>
        /// 上传数据弹窗
        /// </summary>
        UpRecoveryData = 49,

        #region 报告中用到的其它分类

        /// <summary>
        /// Only the names matter, since reports send the category name. The values go on from
        /// UpRecoveryData.
        /// </summary>
        AI = 50,
        Active = 51,
        ActivePop = 52,
        AddTask = 53,
        AdvanceSet = 54,
        Backup = 55,
        BackupActivity = 56,
        BackupAndRestore = 57,
        BackupHistory = 58,
        BackupLogPage = 59,
        BackupRestore = 60,
        BackupSuccess = 61,
        Backup_Check_Complete_Dialog = 62,
        Buy = 63,
        DataBackup = 64,
        DeleteSpecialPartition = 65,
        Disk_Damage_Pop = 66,
        Disk_Damaged = 67,
        Disk_Null_Space_Pop = 68,
        Disk_Space_Pop = 69,
        Disk_clone = 70,
        Disk_clone_partition = 71,
        Execute = 72,
        FAT32 = 73,
        FileRestore = 74,
        FirstRun = 75,
        FirstRunBackupPage = 76,
        FormatPartition = 77,
        FreeTrial = 78,
        FunInterface = 79,
        NTFS = 80,
        NativeAlert = 81,
        NtfsToFat = 82,
        OpTime = 83,
        Operator = 84,
        Page_BackupManage = 85,
        PartInfo = 86,
        Partition = 87,
        Pmanager = 88,
        Prompt = 89,
        RegisterBuy = 90,
        Resize = 91,
        Restart = 92,
        RestorePageOperation = 93,
        ReturnToBackup = 94,
        SectionPageTurn = 95,
        SelectFunction = 96,
        SpaceMove = 97,
        Startup = 98,
        Statis = 99,
        Switch = 100,
        System = 101,
        Task = 102,
        TaskList = 103,
        UserCat1 = 104,
        UserCat4 = 105,

        #endregion
    }
    /// <summary>
    /// Google Analytics 类型
    /// </summary>
    public enum GAction
    {
        /// <summary>
        /// 崩溃反馈弹出
        /// </summary>
        CrashPopup,
        /// <summary>
        /// 启动
        /// </summary>
        Start,
        /// <summary>
        /// 关闭
        /// </summary>
        Close,
        /// <summary>
        /// 本次启动情况
        /// </summary>
        StartupSituation,
        /// <summary>
        /// 电脑屏幕DPI
        /// </summary>
        ScreenDpi,
        /// <summary>
        /// 本地电脑的型号
        /// </summary>
        BrandLocal,
        /// <summary>
        /// 外部电脑的型号
        /// </summary>
        BrandExternal,
        /// <summary>
        /// 硬盘个数
        /// </summary>
        HardDiskNumber,
        /// <summary>
        /// 本地硬盘个数
        /// </summary>
        PartitionNumberLocal,
        /// <summary>
        /// 外部硬盘个数
        /// </summary>
        PartitionNumberExternal,
        /// <summary>
        /// 本地硬盘大小
        /// </summary>
        PartitionSizeLocal,
        /// <summary>
        /// 外部硬盘大小
        /// </summary>
        PartitionSizeExternal,
        /// <summary>
        /// 本地硬盘格式
        /// </summary>
        DiskFormatLocal,
        /// <summary>
        /// 外部硬盘格式
        /// </summary>
        DiskFormatExternal,
        /// <summary>
        /// 本地硬盘文件系统
        /// </summary>
        FileSystemLocal,
        /// <summary>
        /// 外部硬盘文件系统
        /// </summary>
        FileSystemExternal,
        /// <summary>
        /// 因为迁移功能达到上线退出的机器
        /// </summary>
        FromMigrateOSLimit,
        /// <summary>
        /// 因为硬盘管理功能达到上线退出的机器
        /// </summary>
        FromPartitionManagerLimit,
        /// <summary>
        /// 软件标题
        /// </summary>
        Title,
        /// <summary>
        /// 菜单
        /// </summary>
        Menu,
        /// <summary>
        /// 注册
        /// </summary>
        Register,

        /// <summary>
        /// 到期提醒弹窗↑
        /// </summary>
        Main_Upgrade,

        /// <summary>
        /// 克隆系统盘
        /// </summary>
        ClickMigrateOS,

        /// <summary>
        /// Every GAction member up to NoSpaceTarget takes its value from its position, counting
        /// CrashPopup as 0. ClickPartitionManager is 23, and inserting anything above it moves it
        /// and every later implicit value by one.
        /// </summary>
        ClickPartitionManager,
        /// <summary>
        /// 源磁盘的型号
        /// </summary>
        BrandSource,
        /// <summary>
        /// 目标磁盘的型号
        /// </summary>
        BrandTarget,
        /// <summary>
        /// 源盘大小
        /// </summary>
        PartitionSizeSource,
        /// <summary>
        /// 目的盘大小
        /// </summary>
        HardDiskSizeTarget,
        /// <summary>
        /// 源盘格式
        /// </summary>
        DiskFormatSource,
        /// <summary>
        /// 目的盘格式
        /// </summary>
        DiskFormatTarget,
        /// <summary>
        /// 克隆向导窗口加载出来
        /// </summary>
        Load,
        /// <summary>
        /// 开始界面
        /// </summary>
        StartInterface,
        /// <summary>
        /// 选盘界面
        /// </summary>
        SelectDisk,
        /// <summary>
        /// 点击开始
        /// </summary>
        ClickStart,
        /// <summary>
        /// 点击开始迁移 执行之前
        /// </summary>
        BeforeLaunch,
        /// <summary>
        /// 克隆过程中重启警告弹窗
        /// </summary>
        RisWarning,
        /// <summary>
        /// 点击确认
        /// </summary>
        Confirm,
        /// <summary>
        /// 检测磁盘类型和容量判断是否符合迁移条件
        /// </summary>
        DiskCheck,
        /// <summary>
        /// 点击开始迁移
        /// </summary>
        Launch,
        /// <summary>
        /// 提示注册
        /// </summary>
        PromptRegister,
        /// <summary>
        /// 正在迁移界面
        /// </summary>
        Migrate,
        /// <summary>
        /// 点击停止
        /// </summary>
        Stop,
        /// <summary>
        /// 迁移结束
        /// </summary>
        END,
        /// <summary>
        /// 迁移成功
        /// </summary>
        Success,
        /// <summary>
        /// 迁移失败
        /// </summary>
        Retry,
        /// <summary>
        /// 失败代码
        /// </summary>
        FailedLog,
        /// <summary>
        /// 迁移用的时间
        /// </summary>
        MigrateTime,
        /// <summary>
        /// 软件首页
        /// </summary>
        Home,
        /// <summary>
        /// 进入分区管理器
        /// </summary>
        EnterPManager,
        /// <summary>
        /// 点击选择功能
        /// </summary>
        ClickFun,
        /// <summary>
        /// 进入功能界面
        /// </summary>
        FunInterface,
        /// <summary>
        /// 点了功能按钮
        /// </summary>
        Click,
        /// <summary>
        /// 到达功能界面
        /// </summary>
        TaskListInterface,
        /// <summary>
        /// 点击执行
        /// </summary>
        ClickExecute,
        /// <summary>
        /// 确认执行
        /// </summary>
        ConfirmExe,
        /// <summary>
        /// 弹出注册提示
        /// </summary>
        RegisterPrompt,
        /// <summary>
        /// 程序执行界面
        /// </summary>
        ExeInterface,
        /// <summary>
        /// 弹出占用提示
        /// </summary>
        PromptPgramOccup,
        /// <summary>
        /// 执行结束
        /// </summary>
        End,
        /// <summary>
        /// 执行成功
        /// </summary>
        Successful,
        /// <summary>
        /// 查询失败
        /// </summary>
        QuerySpace,
        /// <summary>
        /// 失败日志
        /// </summary>
        FailLog,
        /// <summary>
        /// 本地point后跟着的字段
        /// </summary>
        ExeTime,
        /// <summary>
        /// 格式化安全被拦截
        /// </summary>
        FormatWarning,
        /// <summary>
        /// 占用
        /// </summary>
        ProgramOccup,
        /// <summary>
        /// 选择待执行操作界面
        /// </summary>
        TaskList,
        /// <summary>
        /// ClickDisk is 66 and ClickPition 67. Moving them still shifts each following member up to
        /// NoSpaceTarget.
        /// </summary>
        ClickDisk,
        ClickPition,
        #region 具体功能
        /// <summary>
        /// 调整
        /// </summary>
        ResizeExecuted,
        /// <summary>
        /// 扩展
        /// </summary>
        ExtendExecuted,
        /// <summary>
        /// 添加磁盘
        /// </summary>
        AdDiskLayoutExecuted,
        /// <summary>
        /// 分割
        /// </summary>
        SplitExecuted,
        /// <summary>
        /// 合并
        /// </summary>
        MergeExecuted,
        /// <summary>
        /// 删除分区
        /// </summary>
        DeleteExecuted,
        /// <summary>
        /// 创建分区
        /// </summary>
        CreateExecuted,
        /// <summary>
        /// 格式化
        /// </summary>
        FormatExecuted,
        /// <summary>
        /// 修改盘符
        /// </summary>
        CDriveLetterExecuted,
        /// <summary>
        /// 克隆系统盘首页
        /// </summary>
        EnterOSClone,
        /// <summary>
        /// 提交
        /// </summary>
        SubmitOSDisk,
        /// <summary>
        /// 目标盘空间不足
        /// </summary>
        NoSpaceTargetOS,
        /// <summary>
        /// The system-disk clone steps run from 77 (EnterOSClone) to 85 (DiskCloneOSRetry), the
        /// data-disk steps from 86 to 94 and the partition steps from 95 to 100. The partition run
        /// is three members shorter because it has no no-space, adjust or error step.
        /// </summary>
        PreviewOSDisk,
        AdjustOSClone,
        DiskCloneOSStart,
        DiskCloneOSEnd,
        DiskCloneErrorOS,
        DiskCloneOSRetry,
        EnterDataClone,
        SubmitDataDisk,
        NoSpaceTargetData,
        PreviewDataDisk,
        AdjustDataClone,
        DiskCloneDataStart,
        DiskCloneDataEnd,
        DiskCloneErrorData,
        DiskCloneDataRetry,
        EnterPartitionClone,
        SubmitPartition,
        PreviewPartition,
        PartitionCloning,
        PartitionCloneEnd,
        PartiitonCloneRetry,
        SelectCovert,
        /// <summary>
        /// The digit in the _numDot_ names restarts with each sequence and is not the enum value.
        /// _numDot_1EnterDiskCovert is 102, _numDot_1StartDownload is 110 and _numDot_1SelectTarget
        /// is 115.
        /// </summary>
        _numDot_1EnterDiskCovert,
        _numDot_2SelectFormat,
        _numDot_3SelectDisk,
        _numDot_4Bitlocker,
        /// <summary>
        /// Check takes 106, between _numDot_4Bitlocker (105) and _numDot_5CovertStart (107).
        /// </summary>
        Check,

        _numDot_5CovertStart,
        _numDot_6CovertEnd,
        _numDot_7CoverteRetry,
        _numDot_1StartDownload,
        _numDot_2FinshDownload,
        _numDot_3StartCreate,
        _numDot_4FinshCreate,
        SelectPartiiton,
        _numDot_1SelectTarget,
        _numDot_2AddTask,
        _numDot_3SumTask,
        _numDot_4TaskStart,
        _numDot_5TaskEnd,
        SelectRepair,
        SelectPepairtype,
        QuickScan,
        DeepScan,
        TotalScan,
        RecStart,
        RecClose,
        EnterPartitionRepair,
        SelectPartition,
        RepairStart,
        RepairClose,
        EnterBootRepair,
        StartBootRepair,
        EndBootRepair,
        BuyShow,
        RightNow,
        BuyNow,
        BuyClick,
        RegisterSuc,
        BadSectors,
        /// <summary>
        /// 打开重启修复提示
        /// </summary>
        RebootTip,
        /// <summary>
        /// 点击重启修复弹窗
        /// </summary>
        RebootClick,
        /// <summary>
        /// 关闭安全软件弹窗
        /// </summary>
        SecureTip,
        SecureClick,
        DiskLayout,
        ULSize,
        /// <summary>
        /// 转换提示
        /// </summary>
        ConvertRebootTip,
        ConvertRebootClick,
        /// <summary>
        /// 失败日志
        /// </summary>
        ConvertFaillog,
        /// <summary>
        /// 磁盘权限
        /// </summary>
        DiskPerMission,
        DiskMayDestroyedC,
        VssSituation,
        SystemDisk,
        ClickFixBoot,
        ClickHealthy,
        GoToRegiste,
        /// <summary>
        /// NoSpaceTarget is 156, exactly one below the explicit ClickPE = 157 that follows.
        /// Inserting any member above this point makes NoSpaceTarget 157 as well, so it shares a
        /// value with ClickPE. Removing one makes it 155 and leaves 156 unused.
        /// </summary>
        NoSpaceTarget,
        #endregion
        #region PE 工具包
        /// <summary>
        /// 点击 PE工具包
        /// </summary>
        ClickPE = 157,
        /// <summary>
        /// AddPE is 158, and everything after it counts on from ClickPE = 157. Changes above
        /// ClickPE do not move these values, while an insert from here down shifts every later
        /// member.
        /// </summary>
        AddPE,

        EnterChoice,
        /// <summary>
        /// 点击去选择可用 PE 包
        /// </summary>
        ChoicePE,
        CheckTypeOfPartitionTable,
        GetPE,
        PEResult,
        ReloadPE,
        #endregion
        #region 故障分析指南
        /// <summary>
        /// 故障分析指南弹窗
        /// </summary>
        FirstToGuide,
        /// <summary>
        /// 失败原因
        /// </summary>
        CauseFail,

        #endregion

        #region 快捷入口事件
        PE,
        /// <summary>
        /// 快捷入口-PE加载
        /// </summary>
        ClickPELoad,
        /// <summary>
        /// 快捷入口-NF无损系统迁移
        /// </summary>
        DeleteSpecialPartition,
        /// <summary>
        /// GAction.Recommend (170) has a different value from GACategory.Recommend (36). ClickPE is
        /// likewise 157 here and 27 in GACategory, so only the enum type tells such pairs apart.
        /// </summary>
        Recommend,

        IntoSwitch,

        #endregion
        #region 无损切换系统
        /// <summary>
        /// 进入文件列表
        /// </summary>
        IntoFileList,
        /// <summary>
        /// 另存为
        /// </summary>
        SaveAS,
        /// <summary>
        /// 点击完成
        /// </summary>
        ClickFinish,
        /// <summary>
        /// 点击切换
        /// </summary>
        ClickSwitch,
        /// <summary>
        /// 开始切换
        /// </summary>
        StartSwitch,
        /// <summary>
        /// 关闭电源
        /// </summary>
        EndSwitch,
        #endregion
        #region 全盘格式化
        IntoEraser,
        /// <summary>
        /// 点击
        /// </summary>
        ClickEraser,

        ConfirmEraser,
        StartEraser,
        FinishEraser,
        #endregion
        #region 知识传递引导页
        /// <summary>
        /// 点击向上箭头回到功能列表
        /// </summary>
        ClickUpToFunc,
        /// <summary>
        /// 点击跳转网页
        /// </summary>
        ClickFontLink,
        /// <summary>
        /// 点击 去修复 前往磁盘诊断页
        /// </summary>
        ClickFixTurn,

        #endregion
        /// <summary>
        /// 是否调整克隆过程
        /// </summary>
        AdjustClone,
        #region 磁盘操作多节点调整
        /// <summary>
        /// 添加调整任务
        /// </summary>
        AddResize,

        IntoResize,
        /// <summary>
        /// 具体数据
        /// </summary>
        ResizeInfo,
        ResizeFinish,
        #endregion  
        /// <summary>
        /// 不调整克隆失败原因
        /// </summary>
        AdjustFailReason,

        /// <summary>
        /// 调整磁盘操作 失败原因
        /// </summary>
        ResizeFailReason,


        /// <summary>
        /// 克隆过程失败原因
        /// </summary>
        DiskCloneError,
        Turn4D,

        WindowsUp11,
        WindowsDown,

        /// <summary>
        /// 进入安装界面
        /// </summary>
        EnterInstall,
        EnterWinDownload,
        StartWinProcess,
        WinProcessEnd,
        WinFailReason,

        #region 在线升级
        /// <summary>
        /// 进入升级界面
        /// </summary>
        EnterUpdate,
        /// <summary>
        /// 点击 内容比较
        /// </summary>
        ClickCandU,
        /// <summary>
        /// 进入选择英文界面
        /// </summary>
        EnterChoiceLan,
        /// <summary>
        /// 点击生成U盘
        /// </summary>
        ClickStartWin11Up,
        /// <summary>
        /// 完成需要重启
        /// </summary>
        Win11UpFinish,
        UpFailReason,
        /// <summary>
        /// U盘制作过程中，提示无法制作U盘，当前磁盘分区表格式 MBR 格式。
        /// </summary>
        MBRCantUp,
        #endregion

        /// <summary>
        /// 右下角续费更新弹窗出现
        /// </summary>
        Trigger_Renewal_Update_Popup,
        /// <summary>
        /// 点击立即续费
        /// </summary>
        Click_Claim_Now,
        /// <summary>
        /// 右下角续费更新弹窗关闭
        /// </summary>
        Close_Renewal_Update_Popup,
        /// <summary>
        /// 弹窗点击关闭后，返回场景，用户还执行的操作结果
        /// </summary>
        ReturnResult,
        /// <summary>
        /// 当前磁盘空闲 场景弹窗 展示
        /// </summary>
        Disk_Null_Tips,
        /// <summary>
        /// 出现场景弹窗时，点击“去克隆系统盘” 人数， “去创建DiskGenius便携版启动盘” 人数
        /// </summary>
        Scene_ToClone,
        Disk_Null_Trans,
        /// <summary>
        /// “磁盘有损坏扇区提示” 弹窗 展示
        /// </summary>
        Disk_Damage_Tips,
        Disk_Damage_Detail,
        Disk_Damage_Know,
        /// <summary>
        /// “空间不足提示”弹窗展示场景
        /// </summary>
        Disk_Space_Tips,
        Disk_Space_Detail,
        Disk_Space_Trans,
        Disk_Space_Register,
        /// <summary>
        /// “磁盘格式不支持克隆” 弹窗上 用户点击“去转换MBR”
        /// </summary>
        Up_TransTo_Convert,
        IntoUpdateWin11,

        #region 33.0数据保护可视化：分区备份
        /// <summary>
        /// UI1.0首次使用进入还原选盘向导页面
        /// </summary>
        FirstRunBackupSelect,
        ConfigTime,
        KnownHowToBackup,
        FirstClickRestore,
        ClickRestoreOS,
        BackupLog,
        /// <summary>
        /// 备份管理 功能恢复数据
        /// </summary>
        ClickBackupManage,
        ClickImportInRestore,
        ChangeBackup,
        DeleteBackupWork,
        DeleteBackupFile,
        /// <summary>
        /// 备份管理工作 备份文件已不存在 - 重新添加
        /// </summary>
        BackupNoExist,
        ReturnSelectDisk,
        SuggestSplitRestore,
        ClickChangeStorageInDisk,
        WillReturnBackupType,
        ReturnBackupType,
        TypeOfBackup,
        SelectedDiskFinish,
        SelectedDiskFinishForPart,
        TurnPathInBackup,
        AllChoice,
        PartAllChoice,
        ReviewFile,
        TurnPathInReview,
        UserSetting,
        /// <summary>
        /// 开始备份
        /// </summary>
        StartBackup,
        /// <summary>
        /// 系统盘/磁盘备份
        /// </summary>
        StartBackupOS,
        /// <summary>
        /// 分区备份
        /// </summary>
        StartBackupPart,
        /// <summary>
        /// 备份频率选择
        /// </summary>
        BackupFrequency,
        /// <summary>
        /// 点击停止备份
        /// </summary>
        StopBackup,
        /// <summary>
        /// BackupFinish, BackupFinishOS and BackupFinishPart mirror StartBackup, StartBackupOS and
        /// StartBackupPart. The general event and the per-type events are separate members with
        /// separate values.
        /// </summary>
        BackupFinish,
        /// <summary>
        /// 完成备份 系统盘/磁盘备份
        /// </summary>
        BackupFinishOS,
        /// <summary>
        /// 完成备份 分区备份
        /// </summary>
        BackupFinishPart,

        /// <summary>
        /// 进入还原页面
        /// </summary>
        IntoRestore,
        /// <summary>
        /// SaveAs below and SaveAS in the switch-system region differ only in letter case. C#
        /// treats them as two members with different values.
        /// </summary>
        TurnPath,
        /// <summary>
        /// 备份文件另存为
        /// </summary>
        SaveAs,
        ClickStore,
        ClickTipsOfRestore,
        RestoreFile,
        /// <summary>
        /// 备份文件还原盘符
        /// </summary>
        RestorePartition,
        RestoreToSource,
        /// <summary>
        /// 系统还原 先下载 后修复
        /// </summary>
        BurnOSLocalPE,
        PullOSRestoreWindow,
        ClickRebootRestoreOS,
        StopWarnning,
        /// <summary>
        /// 点击停止还原
        /// </summary>
        StopRestore,
        RestoreFinish,

        BackUpCrashMemory,
        AfterRegist,

        ClickRefer4d,
        ShowUpload,
        ClickUpload,
        ClickUploadUrl,
        SureUpload,
        EndDetail,
        /// <summary>
        /// 转换AI
        /// </summary>
        TransAI,
        ClickBackupVerify,
        StartVerify,
        EndVerify,
        /// <summary>
        /// Members after CloseBackupVerify are appended. Appending is the only change that leaves
        /// every existing value intact. An insert elsewhere shifts the implicitly numbered members
        /// below it, up to the next explicit value.
        /// </summary>
        CloseBackupVerify,

        #endregion

        #region 报告中用到的其它操作

        /// <summary>
        /// Appended after CloseBackupVerify, so no existing value moves.
        /// </summary>
        BackupLoading,
        ClickManage,
        ConfigBeforeBackup,
        DiskNumberLocal,
        FormatConfirm,
        ResizeFailFs,
        RestoreToTarget,
        _numDot_5TaskNoOk,
        _numDot_5TaskOk,

        #endregion
    }
}
