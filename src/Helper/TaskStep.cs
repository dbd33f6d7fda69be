namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 分区任务的执行步骤
    /// <para>The service reports the step of a running task (TaskProgressInfo.Part_operate_step,
    /// Migration_step) and of an NTFS/FAT32 conversion (GetConvertStatus). CHECKPART and
    /// CHECKPARTFILESIZE are set here while the partition is checked before a task runs.</para>
    /// </summary>
    public enum TaskStep
    {
        /// <summary>
        /// 未知/尚未开始
        /// </summary>
        UNKNOWN,
        /// <summary>
        /// 转换：扫描文件
        /// </summary>
        FSCS_SACNFILE,
        /// <summary>
        /// 转换：检查空间
        /// </summary>
        FSCS_CHECKSIZE,
        /// <summary>
        /// 转换：移动文件
        /// </summary>
        FSCS_MOVEFILE,
        /// <summary>
        /// 转换：创建根目录
        /// </summary>
        FSCS_CREATE_ROOT,
        /// <summary>
        /// 转换：创建目录
        /// </summary>
        FSCS_CREATE_DIR,
        /// <summary>
        /// 转换：写引导扇区
        /// </summary>
        FSCS_WRITEBOOT,
        /// <summary>
        /// 修复文件系统
        /// </summary>
        REPAIR_FILESYS,
        /// <summary>
        /// 检测分区
        /// </summary>
        CHECKPART,
        /// <summary>
        /// 检测分区文件系统大小
        /// </summary>
        CHECKPARTFILESIZE,
    }
}
