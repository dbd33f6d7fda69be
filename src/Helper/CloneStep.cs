namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 克隆时卷影副本的状态（CloneProgressInfo.VolumeshaodwsStatus）
    /// <para>It only carries the value the service sends; nothing on this side names a value.</para>
    /// </summary>
    public enum CloneStep
    {
    }
}
