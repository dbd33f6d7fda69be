namespace WindowsPartitionManager.Models
{
    public enum RequestCmdType
    {
        /// <summary>
        /// Starts at 1, so the default value 0 matches no named command.
        /// </summary>
        DeviceClone = 1,
    }
}
