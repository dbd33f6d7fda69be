/*
 * View model for merging a partition with one adjacent neighbour. The constructor disables every
 * partition on the source disk, then enables only the immediate neighbours that can absorb the
 * merged data. Selecting a neighbour makes Target the combined size and removes that neighbour,
 * held as NewTask.NewTarget, from the target disk list. MegrePartitions then holds the source and
 * the neighbour so the user can pick the survivor, and OnMegrePartitionChanged swaps Target and
 * NewTarget to match. The _isUpdating flag suppresses that swap while the view model changes the
 * selection itself.
 */
using System.Collections.Generic;
using System.Linq;
using TS.MvvmLight.Command;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.ViewModels
{
    public class MegrePartitionTaskVM : PartitionTaskVMBase
    {
        private bool _enableMergeChanged = true;
        private List<PartitionInfo> _megrePartitions;
        private int _selectedIndex;
        /// <summary>
        /// True while the view model sets MegrePartitions or SelectedIndex itself, so the resulting
        /// change command is ignored. OnCancel sets it and leaves it set.
        /// </summary>
        private bool _isUpdating;

        public DelegateCommand<object> ExecutePartitionSelected { get { return new DelegateCommand<object>(OnPartitionSelected); } }

        public DelegateCommand<object> ExecuteMegrePartitionChanged { get { return new DelegateCommand<object>(OnMegrePartitionChanged); } }

        public List<PartitionInfo> MegrePartitions { get { return _megrePartitions; } set { if (_megrePartitions != value) { _megrePartitions = value; RaisePropertyChanged("MegrePartitions"); } } }

        public bool EnableMergeChanged { get { return _enableMergeChanged; } set { if (_enableMergeChanged != value) { _enableMergeChanged = value; RaisePropertyChanged("EnableMergeChanged"); } } }

        public int SelectedIndex { get { return _selectedIndex; } set { if (_selectedIndex != value) { _selectedIndex = value; RaisePropertyChanged("SelectedIndex"); } } }



        public MegrePartitionTaskVM(TaskInfo task)
        {
            this.NewTask = task;
            task.Source.IsSource = true;
            foreach (var item in task.SourceDisk.Partitions)
            {
                item.IsEnabled = false;
                item.IsChecked = false;
            }
            // Only the partitions directly before and after the source are candidates; the first
            // entry has no previous neighbour and the last has no next.
            var index = task.SourceDisk.Partitions.IndexOf(task.Source);
            if (index > 0)
            {
                var p = task.SourceDisk.Partitions[index - 1];
                // temp is a reserve: 104857600 bytes (100 MiB) when combined free space exceeds
                // 1.073741824E9 bytes (1 GiB), otherwise 10 MiB. For example, 800 MB plus 500 MB
                // free reserves 100 MiB.
                var temp = task.Source.Free_size + p.Free_size > 1.073741824E9 ? 104857600 : 10485760;
                // The neighbour is enabled only if it supports merging, the combined free space
                // minus the reserve exceeds its used size, and it has the source's file system or
                // is unallocated.
                p.IsEnabled = PartitionInfo.IsSupportMerge(p) && task.Source.Free_size + p.Free_size - temp > p.Used_size && (p.System_type == task.Source.System_type || p.Partition_type == PartitionType.Unallocated);
                if (task.SourceDisk.Dpt_type == PartitionTableType.MBR && p.IsEnabled)
                {
                    // On MBR disks, a logical source may merge only with a logical neighbour or
                    // unpartitioned extended space. Any other source may merge only with a primary
                    // partition or unpartitioned primary space.
                    p.IsEnabled = task.Source.Origin_partition_type == OriginPartitionType.LOGICAL ? p.Origin_partition_type == OriginPartitionType.LOGICAL || p.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED : p.Origin_partition_type == OriginPartitionType.PRIMARY || p.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED;
                }
            }
            // The next neighbour uses the same reserve and rules.
            if (index < task.SourceDisk.Partitions.Count - 1)
            {
                var p = task.SourceDisk.Partitions[index + 1];
                var temp = task.Source.Free_size + p.Free_size > 1.073741824E9 ? 104857600 : 10485760;
                p.IsEnabled = PartitionInfo.IsSupportMerge(p) && task.Source.Free_size + p.Free_size - temp > p.Used_size && (p.System_type == task.Source.System_type || p.Partition_type == PartitionType.Unallocated);
                if (task.SourceDisk.Dpt_type == PartitionTableType.MBR && p.IsEnabled)
                {
                    p.IsEnabled = task.Source.Origin_partition_type == OriginPartitionType.LOGICAL ? p.Origin_partition_type == OriginPartitionType.LOGICAL || p.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED : p.Origin_partition_type == OriginPartitionType.PRIMARY || p.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED;
                }
            }
            task.Target.IsSelected = true;
        }

        /// <summary>
        /// OK stays unavailable until a neighbour is picked.
        /// </summary>
        protected override bool CanConfirm()
        {
            return NewTask.NewTarget != null;
        }

        private void OnPartitionSelected(object obj)
        {
            var partition = obj as PartitionInfo;
            if (partition == null)
            {
                return;
            }
            // A previous selection exists, so it is undone before the new one is applied.
            if (this.MegrePartitions != null)
            {
                //恢复到初始状态

                if (!NewTask.Source.IsSource)
                {
                    // If the survivor was switched earlier, swapping back with MegrePartitions[0],
                    // the original source, restores Target and Source.
                    this.OnMegrePartitionChanged(MegrePartitions[0]);
                }
                foreach (var p in this.MegrePartitions)
                {
                    p.IsChecked = false;
                }
                // Target reverts to the source's own figures.
                NewTask.Target.Total_size = NewTask.Source.Total_size;
                NewTask.Target.Free_size = NewTask.Source.Free_size;
                NewTask.Target.Used_size = NewTask.Source.Used_size;
                NewTask.Target.Disk_offset = NewTask.Source.Disk_offset;
                NewTask.Target.IsOverLimit = NewTask.Source.IsOverLimit;

                if (NewTask.NewTarget != null)
                {
                    // MegrePartitions[1] is the previously chosen neighbour. NewTarget regains its
                    // original figures and is reinserted at that neighbour's index in the source
                    // disk list.
                    var noTarget = this.MegrePartitions[1];
                    var index = NewTask.SourceDisk.Partitions.IndexOf(noTarget);
                    NewTask.NewTarget.Total_size = noTarget.Total_size;
                    NewTask.NewTarget.Free_size = noTarget.Free_size;
                    NewTask.NewTarget.Used_size = noTarget.Used_size;
                    NewTask.NewTarget.Disk_offset = noTarget.Disk_offset;
                    NewTask.NewTarget.IsOverLimit = noTarget.IsOverLimit;
                    NewTask.TargetDisk.Partitions.Insert(index, NewTask.NewTarget);
                }
            }
            //选中状态则增加空间
            if (partition.IsChecked)
            {
                // The totals are summed, used is derived as total minus free, and used is clamped
                // at 0. For example, a 50 GB source with 20 GB free plus a 30 GB empty neighbour
                // gives 80 GB total, 50 GB free and 30 GB used.
                NewTask.Target.Total_size = NewTask.Source.Total_size + partition.Total_size;
                NewTask.Target.Free_size = NewTask.Source.Free_size + partition.Free_size;
                NewTask.Target.Used_size = NewTask.Target.Total_size - NewTask.Target.Free_size;

                if (NewTask.Target.Used_size < 0) { NewTask.Target.Used_size = 0; }


                // The merged partition starts at the lower of the two offsets.
                NewTask.Target.Disk_offset = NewTask.Source.Disk_offset < partition.Disk_offset ? NewTask.Source.Disk_offset : partition.Disk_offset;
                // Over limit when free space is under 10% of total; 80 GB total needs at least 8
                // GB free.
                NewTask.Target.IsOverLimit = NewTask.Target.Free_size < NewTask.Target.Total_size * 0.1;
                NewTask.Target.Origin_partition_type = NewTask.Source.Origin_partition_type;

                // The neighbour's entry in the target list, matched by Id, becomes NewTarget and
                // is removed, so only the merged partition is shown.
                NewTask.NewTarget = NewTask.TargetDisk.Partitions.First(p => p.Id == partition.Id);
                NewTask.TargetDisk.Partitions.Remove(NewTask.NewTarget);

                this._isUpdating = true;
                // With _isUpdating set, rebinding the list and selecting index 0 (the source
                // survives) trigger no swap.
                this.MegrePartitions = new List<PartitionInfo> { NewTask.Source, partition };
                this.SelectedIndex = 0;
                this._isUpdating = false;
                // A non-NTFS source with an NTFS neighbour forces the NTFS neighbour to survive.
                // The choice is locked, the swap is applied directly, and index 1 is shown.
                if (NewTask.Source.System_type != FileSystemType.NTFS && partition.System_type == FileSystemType.NTFS)
                {
                    this.EnableMergeChanged = false;
                    this.OnMegrePartitionChanged(partition);
                    this._isUpdating = true;
                    this.SelectedIndex = 1;
                    this._isUpdating = false;
                }
                else
                {
                    // Otherwise the user may choose only when the neighbour is allocated and is
                    // not a non-NTFS partition next to an NTFS source.
                    this.EnableMergeChanged = partition.Partition_type != PartitionType.Unallocated && (NewTask.Source.System_type != FileSystemType.NTFS || partition.System_type == FileSystemType.NTFS);
                }
                return;
            }
            else
            {
                // Unchecking clears the choice list and NewTarget, which also disables OK through
                // CanConfirm.
                _isUpdating = true;
                MegrePartitions = null;
                NewTask.NewTarget = null;
                _isUpdating = false;
            }
        }

        private void OnMegrePartitionChanged(object obj)
        {
            var selected = obj as PartitionInfo;
            // The call is ignored during internal updates, for non-partition arguments, or when no
            // neighbour is selected.
            if (_isUpdating || selected == null || NewTask.NewTarget == null)
            {
                return;
            }
            // NewTarget takes the merged figures and Target reverts to the source figures. The two
            // are then swapped, and Target's entry in the list is replaced, so the chosen
            // partition becomes the merge result.
            NewTask.NewTarget.Total_size = NewTask.Target.Total_size;
            NewTask.NewTarget.Free_size = NewTask.Target.Free_size;
            NewTask.NewTarget.Used_size = NewTask.Target.Used_size;
            NewTask.NewTarget.Disk_offset = NewTask.Target.Disk_offset;
            NewTask.NewTarget.IsOverLimit = NewTask.Target.IsOverLimit;

            NewTask.Target.Total_size = NewTask.Source.Total_size;
            NewTask.Target.Free_size = NewTask.Source.Free_size;
            NewTask.Target.Used_size = NewTask.Source.Used_size;
            NewTask.Target.Disk_offset = NewTask.Source.Disk_offset;
            NewTask.Target.IsOverLimit = NewTask.Source.IsOverLimit;

            var index = NewTask.TargetDisk.Partitions.IndexOf(NewTask.Target);
            var temp = NewTask.Target;
            NewTask.Target = NewTask.NewTarget;
            NewTask.NewTarget = temp;
            NewTask.TargetDisk.Partitions.RemoveAt(index);
            NewTask.TargetDisk.Partitions.Insert(index, NewTask.Target);
            // Source now refers to the chosen partition; OnPartitionSelected checks its IsSource
            // flag to detect an active swap.
            NewTask.Source = selected;
        }

        protected override void OnCancel()
        {
            // _isUpdating stays true so later change commands are ignored. Every partition on the
            // source disk loses its checked, enabled and source flags.
            _isUpdating = true;
            foreach (var item in NewTask.SourceDisk.Partitions)
            {
                item.IsChecked = false;
                item.IsEnabled = false;
                item.IsSource = false;
            }
            base.OnCancel();
        }
    }
}
