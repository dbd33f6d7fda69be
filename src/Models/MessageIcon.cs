namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 消息弹窗的图标
    /// <para>The name is part of the resource key: DialogHelper looks up "Icon_Msg_" + name, so a
    /// value whose key is missing (e.g. None) shows no icon.</para>
    /// </summary>
    public enum MessageIcon
    {
        None,
        Info,
        Ok,
        Success,
        Question,
        Warn,
        Warning,
        Error,
    }
}
