namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 预迁移信息（MigrateStartResult.Debug_info）
    /// <para>Only kept for debugging; nothing on this side reads its fields.</para>
    /// </summary>
    public class MigrationStartInfo
    {
    }
}
