namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 系统迁移页面的当前视图
    /// </summary>
    public enum MigrateViewType
    {
        /// <summary>
        /// 迁移进行中（此时关闭程序需提示）
        /// </summary>
        AutoExceptInfo,
    }
}
