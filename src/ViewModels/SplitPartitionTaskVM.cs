/*
 * View model for splitting a partition. The constructor carves a new NTFS partition from the end
 * of the source and inserts it after the target. OnSpaceAdjustCompleted re-derives both sizes and
 * the new partition's offset after the user resizes. IsConfirmed stops this recomputation once the
 * task is confirmed.
 */
using System;
using System.Collections.Generic;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.ViewModels
{
    public class SplitPartitionTaskVM : AdjustPartitionTaskVMBase
    {
        public bool IsConfirmed { get; set; }


        public SplitPartitionTaskVM(TaskInfo task, List<string> allocatedLetters) : base(task, allocatedLetters)
        {
            NewTask.NewTarget = NewTask.Target.DeepCopyAsUnallocated();
            NewTask.NewTarget.Partition_type = PartitionType.Normal;
            NewTask.NewTarget.System_type = FileSystemType.NTFS;
            // The start size is half of free space minus Constants.Size300M, unless that half is
            // under Constants.Size10M, in which case the whole remainder is used. For example, 20
            // GB free gives (20 GB − 300 MB) / 2.
            NewTask.NewTarget.Total_size = task.Source.Free_size - Constants.Size300M;
            if (NewTask.NewTarget.Total_size / 2.00 >= Constants.Size10M)
            {
                NewTask.NewTarget.Total_size = NewTask.NewTarget.Total_size / 2.00;
            }
            NewTask.NewTarget.Free_size = NewTask.NewTarget.Total_size - NewTask.NewTarget.Used_size;
            // Target keeps the rest, so the two totals add up to the source total.
            NewTask.Target.Total_size = task.Source.Total_size - NewTask.NewTarget.Total_size;
            NewTask.Target.Free_size = NewTask.Target.Total_size - NewTask.Target.Used_size;

            // The new partition occupies the last bytes of the source region.
            NewTask.NewTarget.Disk_offset = task.Source.Disk_offset + (long)(task.Source.Total_size - NewTask.NewTarget.Total_size);
            var index = NewTask.TargetDisk.Partitions.IndexOf(NewTask.Target) + 1;
            NewTask.TargetDisk.Partitions.Insert(index, NewTask.NewTarget);
            NewTask.NewTarget.IsSelected = true;
        }

        protected override void OnSpaceAdjustCompleted()
        {
            if (IsConfirmed)
            {
                return;
            }
            // The new partition is held to a Size10M minimum, and the difference is taken back
            // from Target.
            if (NewTask.NewTarget.Total_size < Constants.Size10M)
            {
                NewTask.NewTarget.Total_size = Constants.Size10M;
                NewTask.Target.Total_size = NewTask.Source.Total_size - NewTask.NewTarget.Total_size;
            }
            NewTask.NewTarget.Disk_offset = NewTask.Source.Disk_offset + (long)(NewTask.Source.Total_size - NewTask.NewTarget.Total_size);
            NewTask.NewTarget.Free_size = NewTask.NewTarget.Total_size - NewTask.NewTarget.Used_size;
            NewTask.Target.Free_size = NewTask.Target.Total_size - NewTask.Target.Used_size;
            NewTask.Target.IsOverLimit = NewTask.Target.Free_size < NewTask.Target.Total_size * 0.1;

            // The entry is removed and re-added at the same index, so list order is unchanged.
            var index = NewTask.TargetDisk.Partitions.IndexOf(NewTask.NewTarget);
            NewTask.TargetDisk.Partitions.RemoveAt(index);
            NewTask.TargetDisk.Partitions.Insert(index, NewTask.NewTarget);
            NewTask.NewTarget.IsSelected = true;
        }

        protected override void OnConfirm()
        {
            // The label check applies to the new partition, not the original.
            if (!string.IsNullOrWhiteSpace(NewTask.NewTarget.Name) && NewTask.NewTarget.System_type != FileSystemType.NTFS)
            {
                this.HasSpecialCharacter = NewTask.NewTarget.Name.IndexOfAny(DriveHelper.InvalidDirveChars) >= 0;
                if (this.HasSpecialCharacter)
                {
                    return;
                }
            }
            // The partition count now includes the new partition.
            NewTask.TargetDisk.Volume_number = NewTask.TargetDisk.Partitions.Count;
            this.IsConfirmed = true;
            base.OnConfirm();
        }
    }
}
