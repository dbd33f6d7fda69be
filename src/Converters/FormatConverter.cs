/*
 * Formats a message from a multi-binding. The last value is the composite format string, and the
 * values before it fill its placeholders. Example: 3, "D:" and "{0} partitions on {1}" give "3
 * partitions on D:".
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using WindowsPartitionManager.Helper;

namespace WindowsPartitionManager.Converters
{
    public class FormatConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // At least two values are needed, and the first two must be non-null; with exactly
                // two, values[0] is the single argument and values[1] is the format.
                if (values == null || values.Length < 2 || values[0] == null || values[1] == null)
                {
                    return Binding.DoNothing;
                }
                return string.Format(values[values.Length - 1].ToString(), values.Take(values.Length - 1).ToArray());
            }
            catch
            {
                // A bad format, such as {2} with only two arguments, throws FormatException; it is
                // logged here and the target is left unchanged.
                WindowsPartitionManager.Helper.LoggerHelper.Log.Info("formatConvert error");
            }
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
