/*
 * Forwards window events to the BackupCheckCompleteVM data context.
 */
namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// BackupCheckCompleteDialog.xaml 的交互逻辑
    /// </summary>
    public partial class BackupCheckCompleteDialog
    {
        public BackupCheckCompleteDialog()
        {
            InitializeComponent();
            // On close, runs the view model's unload command; if DataContext is another type,
            // nothing runs.
            Closed += (s, e) => (DataContext as BackupCheckCompleteVM)?.ExecutePageUnLoaded.Execute(null);
        }

        /// <summary>
        /// Hands the full event args, old and new item, to the selection command.
        /// </summary>
        private void OnTreeSelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            (DataContext as BackupCheckCompleteVM)?.TreeViewSelectChangeCommand.Execute(e);
        }
    }
}
