namespace WindowsPartitionManager.Models
{
    public enum StatusType
    {
        /// <summary>
        /// None is value 0, so an unset or default field reads as None.
        /// </summary>
        None,
        Excuting,
        /// <summary>
        /// 结束：一个请求的最后一条消息，Error_code 为结果
        /// </summary>
        Finish,
    }
}
