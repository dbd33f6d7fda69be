namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// PartitionManagerService 管道的命令。
    /// The value travels as an integer in PipeMsg.Cmd and is echoed in PipeReturnResult.Cmd.
    /// </summary>
    public enum PipeMsgCmd
    {
        #region 磁盘信息
        /// <summary>
        /// 枚举磁盘
        /// </summary>
        Enum,
        /// <summary>
        /// 是否多系统
        /// </summary>
        MultiSystem,
        /// <summary>
        /// 检查文件系统大小
        /// </summary>
        CheckFileSystemSize,
        /// <summary>
        /// 获取分区卷号
        /// </summary>
        GetVolumeNumber,
        /// <summary>
        /// 删除卷影副本
        /// </summary>
        DeleteShadowCopy,
        /// <summary>
        /// 自动分配盘符
        /// </summary>
        AutoMountPoint,
        /// <summary>
        /// 磁盘联机
        /// </summary>
        DiskOnline,
        #endregion

        #region 分区操作
        /// <summary>
        /// 更改盘符
        /// </summary>
        ChangeLetter,
        /// <summary>
        /// 删除分区
        /// </summary>
        Delete,
        /// <summary>
        /// 格式化分区
        /// </summary>
        Format,
        /// <summary>
        /// 创建分区
        /// </summary>
        Create,
        /// <summary>
        /// 拆分分区
        /// </summary>
        Split,
        /// <summary>
        /// 合并分区
        /// </summary>
        Merge,
        /// <summary>
        /// 调整分区大小
        /// </summary>
        Resize,
        /// <summary>
        /// 扩展分区
        /// </summary>
        Extend,
        /// <summary>
        /// 主分区与逻辑分区互转
        /// </summary>
        PrimaryConvertLogical,
        /// <summary>
        /// 初始化磁盘
        /// </summary>
        InitDiskType,
        /// <summary>
        /// 删除全部分区
        /// </summary>
        DiskClean,
        /// <summary>
        /// 计算可压缩大小
        /// </summary>
        CompressSize,
        #endregion

        #region 任务执行
        /// <summary>
        /// 执行任务
        /// </summary>
        Task,
        /// <summary>
        /// 执行调整大小任务
        /// </summary>
        ResizeTask,
        /// <summary>
        /// 无损转换（带恢复）
        /// </summary>
        NotTransWithRecovery,
        /// <summary>
        /// 无损转换（不带恢复）
        /// </summary>
        NotTransWithoutRecovery,
        /// <summary>
        /// 检查程序占用
        /// </summary>
        ProgramOccupy,
        /// <summary>
        /// 统计操作行为
        /// </summary>
        RegistActionStatistics,
        #endregion

        #region 迁移与克隆
        /// <summary>
        /// 开始迁移系统
        /// </summary>
        StartMigrate,
        /// <summary>
        /// 停止迁移
        /// </summary>
        StopMigrate,
        /// <summary>
        /// 迁移进度
        /// </summary>
        MigrateInfo,
        /// <summary>
        /// 磁盘克隆
        /// </summary>
        DiskClone,
        /// <summary>
        /// 分区克隆
        /// </summary>
        PartitionClone,
        /// <summary>
        /// 停止克隆
        /// </summary>
        StopClone,
        /// <summary>
        /// 克隆进度
        /// </summary>
        CloneInfo,
        /// <summary>
        /// 设置启动盘
        /// </summary>
        SetStartDisk,
        /// <summary>
        /// 计算磁盘克隆预览
        /// </summary>
        CalcDiskAutoPreview,
        #endregion

        #region 分区体检
        /// <summary>
        /// 分区体检
        /// </summary>
        PartitionAnalys,
        #endregion

        #region 格式转换
        /// <summary>
        /// 磁盘格式转换（MBR/GPT）
        /// </summary>
        DiskConvertFormat,
        /// <summary>
        /// 扫描分区文件
        /// </summary>
        ScanPartFile,
        /// <summary>
        /// 停止扫描分区文件
        /// </summary>
        StopScanPartFile,
        /// <summary>
        /// 检查断点文件
        /// </summary>
        CheckPartConvert,
        /// <summary>
        /// 获取大文件列表
        /// </summary>
        GetFileInfo,
        /// <summary>
        /// 移动大文件
        /// </summary>
        MoveLargeFile,
        /// <summary>
        /// 已移动大小
        /// </summary>
        GetMovedSize,
        /// <summary>
        /// 开始文件系统转换
        /// </summary>
        StartConvert,
        /// <summary>
        /// 转换状态
        /// </summary>
        GetConvertStatus,
        /// <summary>
        /// 释放转换资源
        /// </summary>
        DestroyConvert,
        #endregion

        #region PE刻录
        /// <summary>
        /// 开始刻录PE
        /// </summary>
        PEStartBurn,
        /// <summary>
        /// 获取刻录设备
        /// </summary>
        GetBurnDevice,
        /// <summary>
        /// 销毁刻录任务
        /// </summary>
        DestoryBurn,
        #endregion

        #region 其它
        /// <summary>
        /// 擦除BitLocker分区
        /// </summary>
        DeleteBitLocker,
        /// <summary>
        /// 查询备份
        /// </summary>
        QueryBackup,
        /// <summary>
        /// 检查更新
        /// </summary>
        UpdateCheck,
        /// <summary>
        /// 升级Win11
        /// </summary>
        Win11Update,
        #endregion

        #region 数据恢复
        /// <summary>
        /// 停止数据解析
        /// </summary>
        StopDataParse,
        /// <summary>
        /// 数据解析进度
        /// </summary>
        GetDataParseProgress,
        #endregion
    }
}
