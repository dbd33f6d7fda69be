namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 迁移Windows的返回消息
    /// <para>用于获取Debug信息</para>
    /// </summary>
    public class MigrateStartResult
    {
        /// <summary>
        /// 预迁移信息
        /// </summary>
        public MigrationStartInfo Debug_info { get; set; }
    }
}
