namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Business constants shared by the reports.
    /// </summary>
    public static class BussinessConstant
    {
        /// <summary>
        /// GA label sent when a report carries no value.
        /// </summary>
        public const string Null = "Null";
    }
}
