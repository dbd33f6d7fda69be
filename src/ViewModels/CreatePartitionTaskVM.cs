/*
 * View model for creating a partition in unallocated space. The constructor turns the task's
 * target into a new NTFS partition with a fresh id. Whenever the user finishes resizing, it
 * rebuilds unallocated placeholders in front of and behind the target in the target disk's list.
 * Source is the original free region, and FrontSize and BackSize are the gaps left on each side.
 * After confirmation, IsConfirmed freezes the layout and DeleteUnallocated8M runs before the base
 * confirmation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.ViewModels
{
    public class CreatePartitionTaskVM : AdjustPartitionTaskVMBase
    {
        public bool IsConfirmed { get; set; }


        public CreatePartitionTaskVM(TaskInfo task, List<string> allocatedLetters) : base(task, allocatedLetters)
        {
            // The target starts empty: no label, nothing used, so free equals total.
            task.Target.Id = Guid.NewGuid();
            task.Target.Name = null;
            task.Target.Partition_type = PartitionType.Normal;
            task.Target.System_type = FileSystemType.NTFS;
            task.Target.Used_size = 0;
            task.Target.Free_size = task.Target.Total_size;
            task.Target.IsSelected = true;
            task.Target.Is_used_disk_id = false;
        }

        protected override void OnSpaceAdjustCompleted()
        {
            if (IsConfirmed)
            {
                return;
            }
            // Placeholders are marked IsRelated, so each rebuild first removes the previous ones.
            // ToList snapshots the matches so the list can be changed while iterating.
            foreach (var item in NewTask.TargetDisk.Partitions.Where(p => p.IsRelated).ToList())
            {
                NewTask.TargetDisk.Partitions.Remove(item);
            }
            // The target begins FrontSize bytes into the source region. For example, a source at 1
            // GiB with a 2 MiB front gap puts the target at 1 GiB + 2 MiB.
            NewTask.Target.Disk_offset = NewTask.Source.Disk_offset + (long)NewTask.Target.FrontSize;
            NewTask.Target.Free_size = NewTask.Target.Total_size - NewTask.Target.Used_size;
            NewTask.Target.Is_set_Vmemory = false;
            if (NewTask.Target.FrontSize >= Constants.MB)
            {
                // A gap gets a placeholder only from Constants.MB up. On MBR disks it must also
                // reach 3145728 bytes, because the placeholder loses 1 MiB at each end; a 3 MiB
                // gap becomes a 1 MiB placeholder starting 1 MiB into the gap.
                if (NewTask.SourceDisk.Dpt_type != PartitionTableType.MBR || NewTask.Target.FrontSize >= 3145728)
                {
                    var p = NewTask.Target.DeepCopyAsUnallocated();
                    p.IsRelated = true;
                    p.Total_size = NewTask.Target.FrontSize;
                    p.Disk_offset = NewTask.Source.Disk_offset;
                    if (NewTask.SourceDisk.Dpt_type == PartitionTableType.MBR)
                    {
                        p.Disk_offset += 1024 * 1024;
                        p.Total_size -= (2 * 1024 * 1024);
                    }
                    p.Free_size = p.Total_size;
                    var index = NewTask.TargetDisk.Partitions.IndexOf(NewTask.Target);
                    // Inserting at the target's own index places the front placeholder just before
                    // it.
                    NewTask.TargetDisk.Partitions.Insert(index, p);
                }
            }
            if (NewTask.Target.BackSize >= Constants.MB)
            {
                if (NewTask.SourceDisk.Dpt_type != PartitionTableType.MBR || NewTask.Target.BackSize >= 3145728)
                {
                    var p = NewTask.Target.DeepCopyAsUnallocated();
                    p.IsRelated = true;
                    p.Total_size = NewTask.Target.BackSize;
                    // The back gap is the last BackSize bytes of the source region. For example, a
                    // 10 GiB source at offset 0 with a 4 MiB back gap starts at 10 GiB − 4 MiB.
                    p.Disk_offset = NewTask.Source.Disk_offset + (long)(NewTask.Source.Total_size - NewTask.Target.BackSize);
                    if (NewTask.SourceDisk.Dpt_type == PartitionTableType.MBR)
                    {
                        p.Disk_offset += 1024 * 1024;
                        p.Total_size -= (2 * 1024 * 1024);
                    }
                    p.Free_size = p.Total_size;
                    // The +1 places the back placeholder directly after the target.
                    var index = NewTask.TargetDisk.Partitions.IndexOf(NewTask.Target) + 1;
                    NewTask.TargetDisk.Partitions.Insert(index, p);
                }
            }
        }

        protected override void OnConfirm()
        {
            // For a non-NTFS file system, a label containing any DriveHelper.InvalidDirveChars
            // sets HasSpecialCharacter and stops confirmation. Empty labels and NTFS skip this
            // check.
            if (!string.IsNullOrWhiteSpace(NewTask.Target.Name) && NewTask.Target.System_type != FileSystemType.NTFS)
            {
                this.HasSpecialCharacter = NewTask.Target.Name.IndexOfAny(DriveHelper.InvalidDirveChars) >= 0;
                if (this.HasSpecialCharacter)
                {
                    return;
                }
            }
            // Set before the base confirmation so any later OnSpaceAdjustCompleted call leaves the
            // layout alone.
            this.IsConfirmed = true;
            DeleteUnallocated8M();
            base.OnConfirm();
        }
    }
}
