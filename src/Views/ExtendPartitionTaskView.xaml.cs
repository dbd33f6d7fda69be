using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Views
{
    /// <summary>
    /// Extend dialog (ExtendPartitionTaskVM).
    /// </summary>
    public partial class ExtendPartitionTaskView : UserControl
    {
        public ExtendPartitionTaskView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A partition picked in the list goes to ExecutePartitionSelected; the view model's own
        /// target is not sent back. Space taken for the previous pick is given back first.
        /// </summary>
        private void OnPartitionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0 && DataContext is ExtendPartitionTaskVM vm && e.AddedItems[0] != vm.NewTask.Target)
            {
                for (int i = 0; i < vm.NewTask.TargetDisk.Partitions.Count; i++)
                {
                    Restore(vm.NewTask.TargetDisk.Partitions[i], vm.NewTask.SourceDisk.Partitions[i]);
                }
                takeBefore.Text = "0";
                takeAfter.Text = "0";
                vm.ExecutePartitionSelected.Execute(e.AddedItems[0]);
            }
        }

        /// <summary>
        /// Moves the partition's edges into its neighbours by the sizes entered, as the size slider
        /// did when a drag ended: the partition before gives up its end, the one after its start
        /// (unallocated space all of it, a partition what it can shrink by). Every partition whose
        /// extent changes is marked IsRelated, which OnConfirm turns into the task's NewTargets.
        /// </summary>
        private void OnTakeSpaceLostFocus(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is ExtendPartitionTaskVM vm))
            {
                return;
            }
            var task = vm.NewTask;
            var parts = task.TargetDisk.Partitions;
            var target = task.Target;
            var index = parts.IndexOf(target);
            // Each entry replaces the previous one, so the three partitions start from the disk as it is.
            for (int i = Math.Max(0, index - 1); i <= Math.Min(parts.Count - 1, index + 1); i++)
            {
                Restore(parts[i], task.SourceDisk.Partitions[i]);
            }
            if (target.EnableLeftSlide && index > 0)
            {
                var before = parts[index - 1];
                var size = Take(takeBefore, before);
                before.Total_size -= size;
                before.Free_size -= size;
                target.Disk_offset -= (long)size;
                target.Total_size += size;
                target.Free_size += size;
                before.IsRelated = target.IsRelated = size > 0;
            }
            if (target.EnableRightSlide && index < parts.Count - 1)
            {
                var after = parts[index + 1];
                var size = Take(takeAfter, after);
                after.Disk_offset += (long)size;
                after.Total_size -= size;
                after.Free_size -= size;
                target.Total_size += size;
                target.Free_size += size;
                after.IsRelated = size > 0;
                target.IsRelated |= size > 0;
            }
        }

        /// <summary>
        /// The size entered in the box, kept between 0 and what the neighbour can give, and shown
        /// back as used.
        /// </summary>
        private static double Take(TextBox box, PartitionInfo neighbour)
        {
            double.TryParse(box.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var size);
            // Compress_size is how far the service lets a partition shrink.
            var most = neighbour.Partition_type == PartitionType.Unallocated ? neighbour.Total_size : (neighbour.Compress_size ?? neighbour.Free_size);
            size = Math.Min(Math.Max(size, 0), Math.Max(most, 0));
            box.Text = size.ToString(CultureInfo.CurrentCulture);
            return size;
        }

        /// <summary>
        /// Puts a partition of the planned layout back to its extent on the disk.
        /// </summary>
        private static void Restore(PartitionInfo part, PartitionInfo source)
        {
            part.Disk_offset = source.Disk_offset;
            part.Total_size = source.Total_size;
            part.Free_size = source.Free_size;
            part.IsRelated = false;
        }
    }
}
