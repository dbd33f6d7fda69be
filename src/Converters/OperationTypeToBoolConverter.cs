/*
 * Reports whether a PartitionInfo can be extended. It asks a PartitionMenuConverter for the
 * partition's available operations and checks for one of type Extend; any other bound value gives
 * false.
 */
using System;
using System.Linq;
using System.Windows.Data;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Converters
{
    public class OperationTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value is PartitionInfo part)
                {
                    // A new PartitionMenuConverter is made on every call, so this converter keeps
                    // no state between conversions.
                    var converter = new PartitionMenuConverter();
                    var operationTypes = converter.GetPartitionOperations(part);
                    // A null operation list makes the ?. chain yield null, which compares equal to
                    // null and gives false.
                    return operationTypes?.FirstOrDefault(s => s.Type == PartitionOperationType.Extend) != null;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any exception while building the operations is logged and reported as false, so
                // it does not propagate into the binding.
                LoggerHelper.Log.Error("OperationTypeToBoolConverter", ex);
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
