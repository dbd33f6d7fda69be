/*
 * Backs a WPF window whose constructor just builds the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using TS.Language;

namespace WindowsPartitionManager.Dialogs
{
    public partial class BackupLogManagerDialog : System.Windows.Window
    {
        public BackupLogManagerDialog()
        {
            // Creates the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
