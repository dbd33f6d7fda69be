/*
 * Returns whether a double or int bound value is at least the converter parameter converted to
 * Int32; any other value type gives false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WindowsPartitionManager.Converters
{
    public class MaxValueToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                double percent = (double)value;
                // The parameter goes through ToString and Convert.ToInt32, so it must be an
                // integer string such as "80". With "80", a value of 79.5 gives false and 80.0
                // gives true.
                int parameterInt = System.Convert.ToInt32(parameter.ToString());
                return percent >= parameterInt;
            }
            if (value is int)
            {
                int count = (int)value;
                int parameterInt = System.Convert.ToInt32(parameter.ToString());
                return count >= parameterInt;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
