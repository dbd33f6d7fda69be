/*
 * Looks up a localized message for a non-success ErrorCode in the first bound value, using the
 * resource key "partition_task_error_" followed by the code's integer value. Success, a
 * non-ErrorCode value, or any exception leaves the target unchanged.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using WindowsPartitionManager.Helper;

namespace WindowsPartitionManager.Converters
{
    public class ErrorCodeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // An empty values array makes values[0] throw IndexOutOfRangeException, which the
                // catch below turns into Binding.DoNothing.
                if (values != null && values[0] is ErrorCode error && error != ErrorCode.Success)
                {
                    return LanguageHelper.GetString($"partition_task_error_{(int)error}");
                }
                else
                {
                    return Binding.DoNothing;
                }
            }
            catch
            {
                return Binding.DoNothing;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
