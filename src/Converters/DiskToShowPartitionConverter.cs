/*
 * Turns a BackDiskInfo into text listing its partitions' letters, each followed by "; ". A "true"
 * converter parameter narrows the list, and any other bound value gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Converters
{
    /// <summary>
    /// 显示分区号
    /// </summary>
    public class DiskToShowPartitionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is BackDiskInfo model)
            {
                string strPartition = "";
                // The parameter is compared after ToString and ToLower, so "True" also matches. No
                // parameter, or any other value, lists every partition.
                if (parameter != null && parameter.ToString().ToLower() == "true")
                {
                    // && binds tighter than ||, so this keeps every partition with a
                    // Windows_version, plus those with Boot_type 1 and no version. Example: C with
                    // a version, D with Boot_type 1 and no version, and E with Boot_type 0 and no
                    // version give "C; D; ". A null Part_infos gives an empty string.
                    foreach (var part in model.Part_infos?.Where(e => e.Boot_type == 1 && string.IsNullOrEmpty(e.Windows_version) || !string.IsNullOrEmpty(e.Windows_version)) ?? Enumerable.Empty<BackPartitionInfo>())
                    {
                        strPartition += $"{part.Letter}; ";
                    }
                    return strPartition;
                }
                else
                {

                    // A null Part_infos falls back to an empty list, giving an empty string.
                    foreach (var part in model?.Part_infos ?? new List<BackPartitionInfo>())
                    {
                        strPartition += $"{part.Letter}; ";
                    }
                    return strPartition;
                }
            }
            return "";
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
