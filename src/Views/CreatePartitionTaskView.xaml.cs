using System;
using System.Windows.Controls;
using System.Windows.Data;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Create dialog (CreatePartitionTaskVM).
    /// </summary>
    public partial class CreatePartitionTaskView : UserControl
    {
        public CreatePartitionTaskView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A free space before or a size entered is applied at once, as the size slider did when a
        /// drag ended. Both are kept inside the unallocated space (the task's Source) and the free
        /// space after takes the rest.
        /// </summary>
        private void OnSizeUpdated(object sender, DataTransferEventArgs e)
        {
            if (!(DataContext is CreatePartitionTaskVM vm))
            {
                return;
            }
            var space = vm.NewTask.Source.Total_size;
            var target = vm.NewTask.Target;
            target.FrontSize = Math.Min(Math.Max(target.FrontSize, 0), space);
            target.Total_size = Math.Min(Math.Max(target.Total_size, 0), space - target.FrontSize);
            target.BackSize = space - target.FrontSize - target.Total_size;
            ((TextBox)sender).GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
            vm.ExecuteSpaceAdjustCompleted.Execute(null);
        }
    }
}
