/*
 * Chooses a DataTemplate for an OperateTypeInfo log entry by its OperateLog_Type. The choice comes
 * from six template properties that are normally assigned in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using WindowsPartitionManager.Models;
namespace WindowsPartitionManager.Converters
{
    /// <summary>
    /// ValueConversion only records the source and target types as metadata; it plays no part in
    /// how SelectTemplate chooses.
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(OperateTypeInfo), typeof(DataTemplate))]
    public class LogDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Any template property left unset stays null, so entries of that log type get no template
        /// from this selector.
        /// </summary>
        public DataTemplate CreateBackupTaskTemplate { get; set; }
        public DataTemplate ExecuteBackupTaskSuccessTemplate { get; set; }
        public DataTemplate ExecuteBackupTaskFailedTemplate { get; set; }
        public DataTemplate ExecuteRestoreTaskSuccessTemplate { get; set; }
        public DataTemplate ExecuteRestoreTaskFailedTemplate { get; set; }
        public DataTemplate DeleteBackupSuccessDoccumentTemplate { get; set; }

        /// <summary>
        /// Items that are not OperateTypeInfo, and log types without a case, fall through to null,
        /// meaning this selector supplies no template.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is OperateTypeInfo value)
            {
                switch (value.OperateLog_Type)
                {
                    case OperateLogType.CreateBackupTask:
                        return CreateBackupTaskTemplate;
                    case OperateLogType.ExecuteBackupTaskSuccess:
                        return ExecuteBackupTaskSuccessTemplate;
                    case OperateLogType.ExecuteBackupTaskFailed:
                        return ExecuteBackupTaskFailedTemplate;
                    case OperateLogType.ExecuteRestoreTaskSuccess:
                        return ExecuteRestoreTaskSuccessTemplate;
                    case OperateLogType.ExecuteRestoreTaskFailed:
                        return ExecuteRestoreTaskFailedTemplate;
                    case OperateLogType.DeleteBackupSuccessDoccument:
                        return DeleteBackupSuccessDoccumentTemplate;
                    default:
                        break;
                }
            }
            return null;
        }
    }
}
