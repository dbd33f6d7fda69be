namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 一条备份日志
    /// </summary>
    public class OperateTypeInfo
    {
        /// <summary>
        /// 操作类型，LogDataTemplateSelector 据此选择显示模板
        /// </summary>
        public OperateLogType OperateLog_Type { get; set; }

        /// <summary>
        /// 操作详情
        /// </summary>
        public OperateDetailInfo OperateDetailInfo { get; set; }
    }
}
