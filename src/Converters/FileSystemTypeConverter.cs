/*
 * FileSystemTypeItem pairs a FileSystemType with its display text for a ComboBox. The converter
 * takes a size and the ComboBox, seeds the ComboBox with NTFS and FAT32 items on first use, and
 * removes FAT32 at large sizes. It returns Binding.DoNothing, so all of its work happens on the
 * ComboBox.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using WindowsPartitionManager.Models;
using static WindowsPartitionManager.Helper.Constants;

namespace WindowsPartitionManager.Converters
{
    public class FileSystemTypeItem
    {
        public FileSystemType Key { get; set; }
        public string Value { get; set; }
    }
    public class FileSystemTypeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 2)
            {
                return Binding.DoNothing;
            }

            // The size is read through ToString and double.TryParse, so either a number or a
            // numeric string is accepted; anything else changes nothing.
            if (!double.TryParse(values[0].ToString(), out double size))
            {
                return Binding.DoNothing;
            }

            if (values[1] is not ComboBox comboBox)
            {
                return Binding.DoNothing;
            }

            // An existing collection is reused, so later calls change the same list. When
            // ItemsSource is null or of another type, the cast gives null and a fresh NTFS/FAT32
            // list replaces it.
            ObservableCollection<FileSystemTypeItem> items = comboBox.ItemsSource as ObservableCollection<FileSystemTypeItem>;
            if (items == null)
            {
                items = new ObservableCollection<FileSystemTypeItem>
                 {
                    new FileSystemTypeItem(){Key=FileSystemType.NTFS,Value=FileSystemType.NTFS.ToString()},
                    new FileSystemTypeItem(){Key=FileSystemType.FAT32,Value=FileSystemType.FAT32.ToString()},
                };

                comboBox.ItemsSource = items;
            }

            // The list is changed only when the size lies outside all three nested ranges (8 MB to
            // under 36 MB, 36 MB to under 4 GB, 4 GB to 32 GB) and is also at least 8 TB.
            if (!(size >= (8 * MB) && size < (36 * MB)))
            {
                if (!(size >= 36 * MB && size < 4 * GB))
                {
                    if (!(size >= 4 * GB && size <= 32 * GB))
                    {
                        if (size >= 8 * TB)
                        {
                            var fat16Item = items.FirstOrDefault(p => p.Key == FileSystemType.FAT32);
                            if (fat16Item != null)
                            {
                                if (comboBox.SelectedIndex > 1)
                                {
                                    comboBox.SelectedIndex = 0;
                                }
                                // Once removed, the FAT32 item does not come back if the size
                                // later drops, because items are only created while ItemsSource is
                                // null. Example: 9 TB leaves NTFS as the only choice.
                                items.Remove(fat16Item);
                            }
                        }
                    }
                }
            }

            return Binding.DoNothing;
        }

        /// <summary>
        /// 并不支持
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
