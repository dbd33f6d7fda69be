using System;
using System.Globalization;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Turns byte counts and loosely typed values (S.M.A.R.T. readings, elapsed seconds) into
    /// numbers and display text.
    /// </summary>
    public static class SizeStringHelper
    {
        #region 容量

        /// <summary>
        /// Size as text with its unit, e.g. 1610612736 gives "1.50 GB". The value starts in unit
        /// and moves up one unit while it is 1024 or more, up to TB; with isFixedUnit it stays in
        /// unit, so (1610612736, 0, MB, true) gives "1536 MB".
        /// </summary>
        public static string ByteToString(double size, int decimals = 2, SizeUnit unit = SizeUnit.B, bool isFixedUnit = false)
        {
            double value = ByteToValue(size, unit);
            while (!isFixedUnit && Math.Abs(value) >= 1024 && unit < SizeUnit.TB)
            {
                value /= 1024;
                unit++;
            }
            return $"{value.ToString("F" + decimals)} {unit}";
        }

        /// <summary>
        /// Size in the given unit, e.g. 3221225472 bytes in GB gives 3.
        /// </summary>
        public static double ByteToValue(double size, SizeUnit unit)
        {
            return size / Math.Pow(1024, (int)unit);
        }

        #endregion

        #region 转换

        /// <summary>
        /// The value as an int (doubles are rounded); 0 when it cannot be converted, e.g. null,
        /// "" or a JSON array.
        /// </summary>
        public static int ObjectToInt(object value)
        {
            try
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// The value as a double; 0 when it cannot be converted. Strings are read with the
        /// invariant culture, so "12.5" gives 12.5.
        /// </summary>
        public static double ObjectToDouble(object value)
        {
            try
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// The number with a fixed count of decimals, e.g. (12.345, 2) gives "12.35".
        /// </summary>
        public static string GetFormatString(double value, int decimals = 2)
        {
            return value.ToString("F" + decimals);
        }

        #endregion
    }
}
