/*
 * Drives a dialog that resizes a chosen partition by sliding its left or right edge into its
 * neighbours. The constructor flags which partitions in adjacent pairs may give or take space,
 * then runs the selection handler on the task's target so the slide flags exist before display.
 * Each selection recomputes the selected partition's left and right slide flags from its
 * neighbours and records matching source and target partitions on the task. Confirming either
 * cancels when nothing changed enough, or builds a numbered list of changed partitions before the
 * base confirm runs.
 */
using System;
using System.Linq;
using TS.Downloader;
using TS.Language;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.Helper;
using System.Windows;
using TS.MvvmLight.Command;

namespace WindowsPartitionManager.ViewModels
{
    public class ExtendPartitionTaskVM : PartitionTaskVMBase
    {
        /// <summary>
        /// A new command is built on every read of the property, and each one forwards the bound
        /// item to OnPartitionSelected.
        /// </summary>
        public DelegateCommand<object> ExecutePartitionSelected => new DelegateCommand<object>(OnPartitionSelected);
        protected override void OnCancel()
        {
            base.OnCancel();
            // The constructor copies this shared flag into each new task, so resetting it here
            // makes the next task start with false.
            DiskRiskTipHelper.IsLimitDiskNexDetail = false;
        }

        public ExtendPartitionTaskVM(TaskInfo task)
        {
            NewTask = task;
            var partitions = task.TargetDisk.Partitions;
            // Stopping one short of the end keeps partitions[i+1] in range, so a disk with zero or
            // one partition skips the loop. Unallocated space is never flagged, and native tasks
            // flag only NTFS partitions.
            for (int i = 0; i < partitions.Count - 1; i++)
            {
                var part = partitions[i];
                var nextpart = partitions[i+1];
                if (DiskInfo.IsAdjustPair(part, nextpart))
                {
                    part.IsCanExtend = part.Partition_type != PartitionType.Unallocated && (task.IsNativeTask?(part.System_type == FileSystemType.NTFS):true);

                    nextpart.IsCanExtend = nextpart.Partition_type != PartitionType.Unallocated && (task.IsNativeTask?(nextpart.System_type == FileSystemType.NTFS):true);
                }
            }
            // Selection must follow the loop, because the slide rules read the neighbours'
            // IsCanExtend flags.
            OnPartitionSelected(task.Target);
            task.Target.IsSelected = true;
            task.Target.IsEnabled = true;
            task.IsLimitDiskNexDetail = DiskRiskTipHelper.IsLimitDiskNexDetail;
        }
        private void OnPartitionSelected(object obj)
        {
            if (!(obj is PartitionInfo partition))
                return;
            // The position found here picks both neighbours and the source partition at the end.
            var index = NewTask.TargetDisk.Partitions.IndexOf(partition);
            //能否左拉
            if (partition.IsCanExtend && partition.Is_system_partition)
            {
                // A system partition that can extend keeps its left edge fixed.
                partition.EnableLeftSlide = false;
            }
            else
            {
                if (index > 0)
                {
                    var prepart = NewTask.TargetDisk.Partitions[index - 1];
                    // The left neighbour must be extendable or unallocated. For example, in a
                    // native task an extendable FAT32 neighbour passes this line but fails the
                    // NTFS check below, so left slide ends false.
                    partition.EnableLeftSlide = (prepart.IsCanExtend || prepart.Partition_type == PartitionType.Unallocated);
                    if(NewTask.IsNativeTask)
                    {
                        if (partition.EnableLeftSlide)
                        {
                            partition.EnableLeftSlide = prepart.System_type == FileSystemType.NTFS
                                    || prepart.Partition_type == PartitionType.Unallocated;
                        }
                    }
                    else
                    {
                        // Outside native tasks, the NTFS rule applies only when the neighbour
                        // holds virtual memory, is the system partition or is used by the current
                        // process, and then the selected partition must also be NTFS.
                        if (partition.EnableLeftSlide && (prepart.Is_set_Vmemory
                            || prepart.Is_system_partition
                            || prepart.IsExistCurrentProcess()))
                        {
                            partition.EnableLeftSlide = (prepart.System_type == FileSystemType.NTFS
                                    || prepart.Partition_type == PartitionType.Unallocated)
                                    && partition.System_type == FileSystemType.NTFS;
                        }
                    }
                }
                else
                {
                    partition.EnableLeftSlide = false;
                }
            }
            //能否右拉
            if (index < NewTask.TargetDisk.Partitions.Count - 1)
            {
                var nextpart = NewTask.TargetDisk.Partitions[index + 1];
                // The right neighbour must be extendable or unallocated and must not be the system
                // partition. The native and non-native checks below then narrow this in the same
                // way as for the left edge.
                partition.EnableRightSlide = (nextpart.IsCanExtend || (nextpart.Partition_type == PartitionType.Unallocated))
                    && (!nextpart.Is_system_partition);
                if (NewTask.IsNativeTask)
                {
                    if (partition.EnableRightSlide)
                    {
                        partition.EnableRightSlide = (nextpart.System_type == FileSystemType.NTFS
                            || nextpart.Partition_type == PartitionType.Unallocated);
                    }
                }
                else
                {
                    if (partition.EnableRightSlide && (nextpart.Is_set_Vmemory
                    || nextpart.Is_system_partition
                    || nextpart.IsExistCurrentProcess()))
                    {
                        partition.EnableRightSlide = (nextpart.System_type == FileSystemType.NTFS
                            || nextpart.Partition_type == PartitionType.Unallocated)
                            && partition.System_type == FileSystemType.NTFS;
                    }
                }
            }
            else
            {
                partition.EnableRightSlide = false;
            }
            // The source is taken by the same position on the source disk, so the pairing depends
            // on both partition lists keeping the same order.
            NewTask.Source = NewTask.SourceDisk.Partitions[index];
            NewTask.Target = partition;
        }

        protected override void OnConfirm()
        {
            // The dialog cancels when no partition is related, or when size and offset each moved
            // less than 3 MiB (3,145,728 bytes). For example, growing by 2 MiB without moving the
            // offset cancels.
            if (NewTask.TargetDisk.Partitions.Where(p => p.IsRelated).ToList().Count == 0
                || (Math.Abs(NewTask.Target.Total_size - NewTask.Source.Total_size) < 3 * 1024 * 1024
                    && Math.Abs(NewTask.Target.Disk_offset - NewTask.Source.Disk_offset) < 3 * 1024 * 1024))
            {
                OnCancel();
                return;
            }
            DeleteUnallocated8M();
            int index = 0;
            // Normal partitions whose offset and size still equal the source partition with the
            // same Device_id are unmarked, so they are left out of NewTargets.
            foreach (var relatePart in NewTask.TargetDisk.Partitions.Where(p => p.IsRelated))
            {
                if (relatePart.Partition_type == PartitionType.Normal)
                {
                    var sourcePart = NewTask.SourceDisk.Partitions.FirstOrDefault(s => s.Device_id == relatePart.Device_id);
                    if (sourcePart != null && sourcePart.Disk_offset == relatePart.Disk_offset
                        && sourcePart.Total_size == relatePart.Total_size)
                    {
                        relatePart.IsRelated = false;
                    }
                }
            }
            // Ids are assigned with a pre-increment, so they start at 1 and follow the disk order.
            NewTask.NewTargets = NewTask.TargetDisk.Partitions.Where(p => p.IsRelated).Select(p => new MultiPartitionInfo { Id = ++index, Partition = p }).ToList();
            base.OnConfirm();
        }
    }
}
