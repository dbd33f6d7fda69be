using System.Text;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// All sizes are in bytes with binary units: KB 1024, MB 1024², GB 1024³, TB 1024⁴. Size308M is
    /// 300 MB plus 8 MB, which is 322961408. Size310M is multiplied in int, and a factor above 2047
    /// would overflow and fail to compile.
    /// </summary>
    public static class Constants
    {

        //容量常量
        /// <summary>
        /// TB
        /// </summary>
        public const long TB = 1099511627776;
        /// <summary>
        /// GB
        /// </summary>
        public const long GB = 1073741824;
        /// <summary>
        /// MB
        /// </summary>
        public const long MB = 1048576;
        /// <summary>
        /// KB
        /// </summary>
        public const long KB = 1024;


        /// <summary>
        /// 4k
        /// </summary>
        public const double Size4K = 4096d;
        /// <summary>
        /// 8k
        /// </summary>
        public const double Size8K = 8192d;
        /// <summary>
        /// 8M
        /// </summary>
        public const double Size8M = Constants.MB * 8;
        /// <summary>
        /// 10M
        /// </summary>
        public const double Size10M = Constants.MB * 10;//最小磁盘空间
                                                        /// <summary>
                                                        /// 300M
                                                        /// </summary>
        public const double Size300M = Constants.MB * 300;
        /// <summary>
        /// 308M
        /// </summary>
        public const double Size308M = Constants.Size300M + 1024 * 1024 * 8;

        /// <summary>
        /// 310M
        /// </summary>
        public const double Size310M = 1024 * 1024 * 310;

        //特殊字符
        public static string SpecialCharacter { get => new StringBuilder().Append(DriveHelper.InvalidDirveChars).ToString(); }
    }
}
