/*
 * Maps a bound value to Visibility so an element shows only when there is nothing to list: null,
 * or an ICollection with zero items, gives Visible.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WindowsPartitionManager.Converters
{
    public class CollectionIsEmptyToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-null value that is not an ICollection counts as non-empty, so for example a
            // bare IEnumerable always gives Collapsed.
            if (value != null && (!(value is ICollection collection) || collection.Count > 0))
                return Visibility.Collapsed;

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
