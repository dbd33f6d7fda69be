namespace WindowsPartitionManager.Models
{
    public enum DataType
    {
        /// <summary>
        /// None is value 0, so an unset or default field reads as None.
        /// </summary>
        None,
        Excuting,
    }
}
