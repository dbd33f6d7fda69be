/*
 * Supplies a minimum size as a double equal to 10 * MB for a DiskInfo; any other bound value gets
 * the same amount.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using WindowsPartitionManager.Models;
using static WindowsPartitionManager.Helper.Constants;

namespace WindowsPartitionManager.Converters
{
    public class MiniSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DiskInfo diskInfo)
            {
                // MBR, GPT and every other partition table type share one case, so Dpt_type has no
                // effect on the result.
                switch (diskInfo.Dpt_type)
                {
                    case PartitionTableType.MBR:
                    case PartitionTableType.GPT:
                    default:
                        return 10.0 * MB;
                }
            }
            // Non-DiskInfo values, including null, also get 10 * MB, so the binding always
            // receives a number.
            return 10.0 * MB;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
