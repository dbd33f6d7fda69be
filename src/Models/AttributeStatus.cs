namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// S.M.A.R.T 属性的显示状态
    /// </summary>
    public enum AttributeStatus
    {
        /// <summary>
        /// 正常
        /// </summary>
        Good,
    }
}
