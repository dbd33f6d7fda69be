using System.Runtime.InteropServices.ComTypes;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// None = 0 means success. Every member has an explicit value, and the ranges group them:
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// 执行成功
        /// </summary>
        None = 0,
        /// <summary>
        /// 执行成功，与 None 同值
        /// </summary>
        Success = 0,
        /// <summary>
        /// 操作失败
        /// </summary>
        Failed_Unkonow = 1,
        /// <summary>
        /// 操作停止
        /// </summary>
        Stop = 2,
        /// <summary>
        /// 参数错误
        /// </summary>
        ERROR_PARA = 3,
        /// <summary>
        /// 网络异常 下载过程失败
        /// </summary>
        Failed_DownloadFail = 4,
        /// <summary>
        /// 空间不足
        /// </summary>
        Failed_OutofSpace = 5,
        /// <summary>
        /// 网络异常
        /// </summary>
        Failed_NetWorkError = 6,
        /// <summary>
        /// 解压错误
        /// </summary>
        Failed_UnzipError = 7,
        #region 1400->
        /// <summary>
        /// 进程占用
        /// </summary>
        Failed_ProcessOccupy = 1400,

        /// <summary>
        /// 数据校验不正确
        /// </summary>
        Failed_DataCheck = 1401,

        /// <summary>
        /// 失去驱动器号
        /// </summary>
        Failed_ChangeLetter = 1402,
        /// <summary>
        /// 盘符被占用
        /// </summary>
        Failed_LetterOccupy = 1403,
        /// <summary>
        /// 打开磁盘失败
        /// </summary>
        Failed_OpenDisk = 1404,
        /// <summary>
        /// 获取磁盘布局失败
        /// </summary>
        Failed_GetDiskLayout = 1405,
        /// <summary>
        /// 设置磁盘失败
        /// </summary>
        Failed_SetDiskLayout = 1406,
        /// <summary>
        /// 坏扇区传递失败
        /// </summary>
        Failed_BadTrack = 1407,
        /// <summary>
        /// 格式化失败
        /// </summary>
        Failed_Format = 1408,
        /// <summary>
        /// 磁盘分区超出空间失败
        /// </summary>
        Failed_Allocate = 1409,
        /// <summary>
        /// 打开分区失败
        /// </summary>
        Failed_CompressOpen = 1410,
        /// <summary>
        /// 移动数据失败
        /// </summary>
        Failed_CompressMove = 1411,
        /// <summary>
        /// 数据移动失败
        /// </summary>
        Failed_Move = 1412,
        /// <summary>
        /// 获取扇区失败
        /// </summary>
        Failed_GetFreeSpace = 1413,
        /// <summary>
        /// 获取原盘扇区失败
        /// </summary>
        Failed_GetFile = 1414,
        /// <summary>
        /// 文件剩余空间足够
        /// </summary>
        Failed_MoveFile = 1415,
        /// <summary>
        /// 分区空间不足以压缩
        /// </summary>
        Failed_CompressPart = 1416,
        /// <summary>
        /// 扩展扇区读取失败
        /// </summary>
        Failed_ExtendRead = 1417,
        /// <summary>
        /// 扩展扇区不足
        /// </summary>
        Failed_ExtendMove = 1418,

        /// <summary>
        /// 合并之后分区太大
        /// </summary>
        Failed_OverMegreSpace = 1419,
        /// <summary>
        /// 文件无法排序
        /// </summary>
        Failed_NoSort = 1420,
        /// <summary>
        /// 验证扩展操作失败
        /// </summary>
        Failed_OverExtendSpace = 1421,
        /// <summary>
        /// 查询文件系统单元大小失败
        /// </summary>
        Failed_QueryCompress = 1422,
        /// <summary>
        /// 锁定当前系统盘
        /// </summary>
        Failed_LockPartition = 1423,
        /// <summary>
        /// 没有任何文件被压缩
        /// </summary>
        Failed_NoMoveFile = 1424,
        /// <summary>
        /// 系统组件待修复
        /// </summary>
        Failed_RepairSystem = 1425,
        /// <summary>
        /// 系统文件错误
        /// </summary>
        Failed_BadSystemFile = 1426,
        /// <summary>
        /// 分区N启用压缩
        /// </summary>
        Failed_CompressNotSupport = 1427,
        /// <summary>
        /// 转换分区表为GPT失败
        /// </summary>
        Failed_ConvertDpt = 1428,
        /// <summary>
        /// 刻录界面入参错误
        /// </summary>
        Failed_BURNING_PARAMETER = 1440, 
        /// <summary>
        /// 刻录iso里面包含异常
        /// </summary>
        Failed_BURNING_ISO_ABN = 1441, 
        /// <summary>
        /// 刻录时格式化
        /// </summary>
        Failed_BURNING_FORMAT = 1442, 
        /// <summary>
        /// 刻录模块复制出错
        /// </summary>
        Failed_BURNING_ISO_COPY = 1443,
        /// <summary>
        /// 打开设备失败
        /// </summary>
        OPEN_DEVICE_FAIL = 1450,
        /// <summary>
        /// 无法处理的设备类型
        /// </summary>
        NOT_FIND_VOLUME = 1451,
        /// <summary>
        /// 磁盘空间不满足要求
        /// </summary>
        DISK_SIZE_NOTENOUGH = 1452,
        /// <summary>
        /// 删除分区失败
        /// </summary>
        DELETE_PARTITION = 1453,
        /// <summary>
        /// 克隆数据分区失败
        /// </summary>
        CLONE_PARTITION = 1454,
        /// <summary>
        /// 用户强行退出
        /// </summary>
        Failed_USER_EXIT = 1455,
        /// <summary>
        /// 读写磁盘失败
        /// </summary>
        READ_WRITE = 1456,
        /// <summary>
        /// 复制数据失败
        /// </summary>
        COPY_DATA = 1457,
        /// <summary>
        /// 创建分区失败
        /// </summary>
        CREATE_PARTITION = 1458,
        /// <summary>
        /// 磁盘RAW格式
        /// </summary>
        DISK_RAW = 1459,
        /// <summary>
        /// 暂时不支持win7 32位系统
        /// </summary>
        OS_64 = 1470,
        /// <summary>
        /// 找不到目的磁盘
        /// </summary>
        NOFIND_DESTDISK = 1471,
        /// <summary>
        /// 清除目标盘信息失败
        /// </summary>
        CLEAR_DESTDISK_ERR = 1472,
        /// <summary>
        /// 源磁盘非GPT，不支持UEFI机型
        /// </summary>
        SRCDISK_TYPE_NOGPT = 1473,
        /// <summary>
        /// 获取源磁盘信息失败
        /// </summary>
        GET_SRCDISK_INFO = 1474,
        /// <summary>
        /// 创建目的磁盘失败
        /// </summary>
        SET_DESTDISK_INFO = 1475,
        /// <summary>
        /// 无法为新磁盘 设置ESP、MSR分区的GUID
        /// </summary>
        SET_ESP_MSR_GUID = 1476,
        /// <summary>
        /// 磁盘映像失败
        /// </summary>
        DISKCOPY_ERR = 1477,
        /// <summary>
        /// 克隆后 无法联机磁盘
        /// </summary>
        DISK_ONLINE_FAIL = 1478,
        /// <summary>
        /// 默认盘符设置失败
        /// </summary>
        ASSIGN_LETTER_ERR = 1479,
        /// <summary>
        /// 克隆后设置引导失败
        /// </summary>
        BCD_REPAIR_ERR = 1480,
        /// <summary>
        /// 用户停止
        /// </summary>
        USER_STOP = 1481,
        /// <summary>
        /// 打开磁盘失败
        /// </summary>
        OPENDISK_ERR = 1482,
        /// <summary>
        /// 获取簇大小失败
        /// </summary>
        GETCLUSTERINFO_ERR = 1483,
        /// <summary>
        /// 克隆过程 目标分区不足
        /// </summary>
        CREATETARGETVOLUME_ERR = 1484,


        #endregion
        #region 提升盘符转换相关

        /// <summary>
        /// FileSystemConvert未初始化
        /// </summary>
        TSFC_NOT_INIT = 1500,

        /// <summary>
        /// FS未初始化
        /// </summary>
        TSFC_INIT_FILESYSTEM = 1501,

        /// <summary>
        /// FS扫描系统文件错误
        /// </summary>
        TSFC_SCANFILE = 1502,

        /// <summary>
        /// FS 移动磁盘前段簇的大文件 错误
        /// </summary>
        TSFC_MOVE_LAGERFILE = 1503,

        /// <summary>
        /// FS 无法转换
        /// </summary>
        TSFC_CONVERT = 1504,

        /// <summary>
        /// 提升盘符转换FS 无剩余空间
        /// </summary>
        TSFC_NOT_ENOUGH_SPACE = 1505,

        /// <summary>
        /// FS 更改分区类型错误
        /// </summary>
        TSFC_CHANGE_PARTITION_TYPR = 1506,
        
        /// <summary>
        /// FS 处理大系统文件错误
        /// </summary>
        TSFC_GET_THROW_FILE = 1507,

        #endregion
        #region 磁盘克隆的异常

        /// <summary>
        /// 磁盘克隆预览失败
        /// </summary>
        DISKCLONEPREVIEWFAILED = 2400,

        /// <summary>
        /// 退出磁盘修复
        /// </summary>
        REPAIR_EXIT = 2401,
        /// <summary>
        /// 扫描完毕
        /// </summary>
        REPAIR_SCANOVER = 2402,
        /// <summary>
        /// 磁盘修复分区超出360
        /// </summary>
        REPAIR_OVERLIMIT = 2403,
        /// <summary>
        /// 磁盘修复，文件大小超过了4G
        /// </summary>
        REPAIR_SIZEOVET = 2404,
        /// <summary>
        /// 系统分区无法修复
        /// </summary>
        REPAIR_SYSTEMPROTECT = 2405,
        /// <summary>
        /// 分区损坏，无法修复
        /// </summary>
        FAILED_PARTBAD = 2406,
        /// <summary>
        /// 修复后文件大小改变
        /// </summary>
        PARTFILESIZE_ERROR = 2407,
        /// <summary>
        /// PE空间不足报错
        /// </summary>
        PE_DISKUNENOUGHSPACE = 2408,
        /// <summary>
        /// PE 网络环境错误
        /// </summary>
        PE_NETWORKLOW = 2409,
        /// <summary>
        /// pe ISO下载失败
        /// </summary>
        PE_GETISOERROR = 2410,
        /// <summary>
        /// pe 制作失败
        /// </summary>
        PE_NONEERROR = 2411,
        /// <summary>
        /// iso制作usb 读写时数据校验失败
        /// </summary>
        PE_DEVICEERROR = 2412,
        /// <summary>
        /// ESD转ISO失败
        /// </summary>
        ESD_TO_ISOERROR = 2413,
        /// <summary>
        /// ISO启动失败
        /// </summary>
        ISO_START_ERROR = 2414,
        /// <summary>
        /// 系统升级，7/8盘符占用
        /// </summary>
        Win_Update_DOWNLOAD_CANCEL = 2415,
        /// <summary>
        /// 系统升级，7/8下载网络超时
        /// </summary>
        Win_Update_NetWorkError = 2416,
        /// <summary>
        /// 系统升级，7/8下载过程失败
        /// </summary>
        Win_Update_Failed_Unkonow = 2417,
        

        #endregion
        /// <summary>
        /// These 1000–2307 values come after the 2400 region in the source but are lower in number,
        /// so check the whole enum before choosing a new value. The 1000s hold the SERVER codes,
        /// the 1100s device I/O, the 1200s context, disk and partition table, the 2000s clone and
        /// boot, and the 2300s TSFC.
        /// </summary>
        ERROR_SERVER_INIT_FAILED = 1000,
        ERROR_SERVER_SEND_FAILED = 1001,
        ERROR_SERVER_INVALID_CMD = 1002,
        /// <summary>
        /// The device I/O codes run from 1100 to 1108 with no gaps.
        /// </summary>
        ERROR_DEVICE_IO_INVALID_PERAMETER = 1100,
        ERROR_DEVICE_IO_FAIL_OPEN = 1101,
        ERROR_DEVICE_IO_NOT_OPEN = 1102,
        ERROR_DEVICE_IO_FAIL_READ = 1103,
        ERROR_DEVICE_IO_READ_TIMEOUT = 1104,
        ERROR_DEVICE_IO_FAIL_WRITE = 1105,
        ERROR_DEVICE_IO_WRITE_OUTTIME = 1106,
        ERROR_DEVICE_IO_SKIP = 1107,
        ERROR_DEVICE_IO_NOT_SKIP = 1108,
        ERROR_CONTEXT = 1200,
        ERROR_OPERATION = 1201,
        ERROR_DISK_OPEN = 1202,
        ERROR_DISK_IO = 1203,
        ERROR_OP_INIT = 1204,
        ERROR_PART_TABLE = 1205,
        ERROR_PART_TABL_INIT = 1206,
        ERROR_PART_TABL_OVERLAP = 1207,
        ERROR_FIND_TARGET_PART = 1208,
        ERROR_CLONE_DATA = 2000,
        ERROR_THEARD = 2001,
        ERROR_REPAIR_BOOT = 2002,
        ERROR_DISK_OPT = 2003,
        ERROR_FILESYSTEM = 2004,
        /// <summary>
        /// ERROR_TSFC_* repeats the TSFC_* suffixes at an offset of 800. TSFC_CONVERT is 1504 and
        /// ERROR_TSFC_CONVERT 2304; TSFC_GET_THROW_FILE is 1507 and ERROR_TSFC_GET_THROW_FILE 2307.
        /// They are separate members, so a check for one value never matches its counterpart.
        /// </summary>
        ERROR_TSFC_NOT_INIT = 2300,
        ERROR_TSFC_INIT_FILESYSTEM = 2301,
        ERROR_TSFC_SCANFILE = 2302,
        ERROR_TSFC_MOVE_LAGERFILE = 2303,
        ERROR_TSFC_CONVERT = 2304,
        ERROR_TSFC_NOT_ENOUGH_SPACE = 2305,
        ERROR_TSFC_CHANGE_PARTITION_TYPR = 2306,
        /// <summary>
        /// The next region resumes the 2400 run at RSC_ERROR = 2418, directly after
        /// Win_Update_Failed_Unkonow = 2417, even though this block lies between them in the
        /// source.
        /// </summary>
        ERROR_TSFC_GET_THROW_FILE = 2307,
        #region 系统修复的子任务异常
        /// <summary>
        /// 盘符修复失败
        /// </summary>
        RSC_ERROR=2418,
        
        /// <summary>
        /// CP修复失败
        /// </summary>
        CPSC_ERROR=2419,

        /// <summary>
        /// 用户共享位置修复失败
        /// </summary>
        USC_ERROR=2420,

        /// <summary>
        /// 恢复环境分区修复失败
        /// </summary>
        REC_ERROR=2421,

        /// <summary>
        /// 启动分区修复
        /// </summary>
        POH_ERROR = 2422,
        /// <summary>
        /// 容量转换异常
        /// </summary>
        OverLimit_Disk_ERROR = 2423,
        #endregion

        #region 备份异常

        /// <summary>
        /// 文件备份失败
        /// </summary>
        BackUpFile_Operate_Fail = 2700,
        /// <summary>
        /// 磁盘备份失败
        /// </summary>
        BackUpDisk_operate_Fail = 2701,
        /// <summary>
        /// 分区备份失败
        /// </summary>
        BackUpPart_Operate_Fail = 2702,
        /// <summary>
        /// 文件还原失败
        /// </summary>
        RestoreFile_Operate_Fail = 2703,
        /// <summary>
        /// 磁盘还原失败
        /// </summary>
        RestoreDisk_operate_Fail = 2704,
        /// <summary>
        /// 分区还原失败
        /// </summary>
        RestorePart_Operate_Fail = 2705,
        /// <summary>
        /// EFI引导修复失败
        /// </summary>
        RestoreBoot_Operate_Fail = 2706,
        /// <summary>
        /// 预览文件读取失败
        /// </summary>
        PreviewFile_Operate_Fail = 2707,
        /// <summary>
        /// 打开磁盘失败
        /// </summary>
        Open_Disk_Fail = 2708,
        /// <summary>
        /// 分区丢失
        /// </summary>
        Part_Lost = 2709,
        /// <summary>
        /// 修复过程异常
        /// </summary>
        FileSystem_Exception = 2710,
        /// <summary>
        /// IO设备异常
        /// </summary>
        DeviceIO_Exception = 2711,
        /// <summary>
        /// 备份文件读取失败
        /// </summary>
        FileBackUp_Fail = 2801,

        /// <summary>
        /// 备份文件操作不当
        /// </summary>
        FileBackUp_Oprate_Fail = 2802,

        /// <summary>
        /// 备份文件打开失败
        /// </summary>
        FileBackUp_Open_Fail = 2803,

        /// <summary>
        /// 备份文件读取失败
        /// </summary>
        FileBackUp_Read_Fail = 2804,

        /// <summary>
        /// 备份文件写入失败
        /// </summary>
        FileBackUp_Write_Fail = 2805,
        /// <summary>
        /// 无效备份文件
        /// </summary>
        Invaild_BackUpFile = 2900,
        #endregion

        #region 无损切换系统


        /// <summary>
        /// 目标分区不存在
        /// </summary>
        RestoreSourceTarget_NotExists = 10001,
        /// <summary>
        /// Restore_Has_BitLock is 10002, the value after RestoreSourceTarget_NotExists. This region
        /// keeps its codes above every other range.
        /// </summary>
        Restore_Has_BitLock = 10002,
        #endregion
    }
}
