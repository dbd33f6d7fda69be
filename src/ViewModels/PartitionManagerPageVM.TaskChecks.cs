/*
 * Snaps the offsets and sizes of a pending partition task to whole units, and for MBR disks
 * decides whether new or split partitions become primary or logical. CheckPartitionOffsetSize
 * changes the task's PartitionInfo objects in place. CheckPartitionConvert picks one of the
 * Primary* helpers from the number of primary partitions. Those helpers call AddConvert for each
 * neighbour that must become logical, which records offsets and builds commands through
 * NativeHelper and returns mount points. CheckConvertPart then asks the user to confirm those
 * mount points, and its answer decides whether the task goes ahead. OnDeleteAllTask turns the
 * target disk back into a single unallocated region.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Management;
using System.Text;
using System.Timers;
using System.Windows;
using Microsoft.VisualBasic.FileIO;
using NLog;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
namespace WindowsPartitionManager.ViewModels
{
    public partial class PartitionManagerPageVM : PageVMBase
    {
        /// <summary>
        /// 检查所有任务分区是否满足4k对齐
        /// </summary>
        /// <param name="task"></param>
        private void CheckPartitionOffsetSize(TaskInfo task)
        {
            // Native and non-native tasks follow the same Split, Create and Merge rules. In
            // Resize, the native branch recomputes the offset whenever either the offset or the
            // size changed, while the other branch leaves an unchanged offset alone. In Extend,
            // the native branch snaps a moved offset relative to the old partition using the
            // largest block size, while the other branch rounds the absolute offset up to a
            // multiple of 8192.
            if (task.IsNativeTask)
            {
                switch (task.Type)
                {
                    // A delete removes space rather than placing it, so there is no offset or size
                    // to snap.
                    case PartitionOperationType.Delete:
                        break;
                    case PartitionOperationType.Split:
                        // The new piece is cut from the tail of Source. Its size is floored to a
                        // multiple of Consts.SizeInMiB, and the rest stays with Target. With
                        // Source at offset O and size S, and a requested size of 2.5 units,
                        // NewTarget gets 2 units and starts at O+S-2 units. Target keeps S-2
                        // units, so the two pieces meet exactly.
                        task.NewTarget.Total_size = Math.Floor((double)task.NewTarget.Total_size / Consts.SizeInMiB)*Consts.SizeInMiB;
                        task.NewTarget.Disk_offset =
                            (long)(task.Source.Disk_offset + task.Source.Total_size - task.NewTarget.Total_size);
                        task.Target.Total_size = task.Source.Total_size - task.NewTarget.Total_size;
                        break;
                    case PartitionOperationType.Create:
                        if (task.Type == PartitionOperationType.Create || (task.Type == PartitionOperationType.Resize &&
                                                                           task.Source.Disk_offset != task.Target.Disk_offset))
                        {
                            // A misaligned offset is rounded up, never down, so the partition
                            // cannot start before the space it was given. For example, 10000 gives
                            // floor(10000/8192)=1, then 8192+8192=16384. An offset of 16384 is
                            // kept as it is.
                            task.Target.Disk_offset = task.Target.Disk_offset % 8192 == 0
                            ? task.Target.Disk_offset
                                : (long)((Math.Floor((double)task.Target.Disk_offset / 8192) * 8192) + 8192);
                        }
                        // Flooring alone can still leave the end past the end of Source, because
                        // rounding the offset up pushes the whole partition right. When that
                        // happens, one more unit is taken off the size.
                        task.Target.Total_size = Math.Floor((double)task.Target.Total_size / Consts.SizeInMiB)*Consts.SizeInMiB;
                        if (task.Target.Disk_offset + task.Target.Total_size > task.Source.Disk_offset + task.Source.Total_size)
                        {
                            task.Target.Total_size -= Consts.SizeInMiB;
                        }
                        break;
                    case PartitionOperationType.Resize:
                        // Only Normal partitions are compared. Target and source are matched by
                        // their position in these two filtered lists, so both disks must list
                        // their Normal partitions in the same order, and the source list must be
                        // at least as long.
                        var sourcePart =
                            task.SourceDisk.Partitions.Where(s => s.Partition_type != PartitionType.Unallocated && s.Partition_type == PartitionType.Normal)
                                .ToList();
                        var targetPart =
                            task.TargetDisk.Partitions.Where(s => s.Partition_type != PartitionType.Unallocated && s.Partition_type == PartitionType.Normal)
                                .ToList();
                        foreach (var part in targetPart)
                        {
                            var index = targetPart.IndexOf(part);
                            var oldpart = sourcePart[index];

                            if (part.Disk_offset != oldpart.Disk_offset || part.Total_size != oldpart.Total_size)
                            {
                                // The offset shift is computed with whole-number division before
                                // the cast. That floors the shift to a whole number of blocks and
                                // then adds one more block. For example, a shift of 10000 with
                                // Block_size 4096 gives 10000/4096=2, then 8192+4096=12288 past
                                // the old offset. A shift of 0 still gives one block.
                                var tempOffset = Math.Floor((double)((part.Disk_offset - oldpart.Disk_offset) / oldpart.Block_size)) * oldpart.Block_size +
                                                 oldpart.Block_size;
                                part.Disk_offset = oldpart.Disk_offset + (long)tempOffset;
                                // After the move, the size is floored to whole units. If the
                                // partition would now run past the old partition's end, one unit
                                // is trimmed, the same way as in Create.
                                part.Total_size = Math.Floor((double)part.Total_size / Consts.SizeInMiB) * Consts.SizeInMiB;
                                if (part.Disk_offset + part.Total_size > oldpart.Disk_offset + oldpart.Total_size)
                                {
                                    part.Total_size -= Consts.SizeInMiB;
                                }
                            }
                        }
                        break;
                    case PartitionOperationType.Merge:
                        // Only merges with an unallocated neighbour change sizes here. The free
                        // space is floored to whole units and added to Source's size, which sets
                        // the merged Target size.
                        if (task.NewTarget != null && task.NewTarget.Partition_type == PartitionType.Unallocated)
                        {
                            task.NewTarget.Total_size = Math.Floor((double)task.NewTarget.Total_size / Consts.SizeInMiB) * Consts.SizeInMiB;
                            task.Target.Total_size = task.Source.Total_size + task.NewTarget.Total_size;
                        }
                        break;
                    case PartitionOperationType.Extend:
                        // Using the largest block size among all extended pieces makes every
                        // shifted offset a multiple that suits each of them. Max throws on an
                        // empty sequence, so an Extend task must carry at least one NewTargets
                        // entry.
                        long maxBlockSize = task.NewTargets.Max(s => s.Partition.Block_size);
                        foreach (var part in task.NewTargets.Select(p => p.Partition))
                        {
                            // The old partition is first found at the same position on the source
                            // disk. For Normal partitions it is then looked up by Device_id
                            // instead, so that a shifted list order does not pair the wrong
                            // partitions.
                            var index = task.TargetDisk.Partitions.IndexOf(part);
                            var oldPart = task.SourceDisk.Partitions[index];
                            if (part.Partition_type == PartitionType.Normal)
                            {
                                oldPart = task.SourceDisk.Partitions.FirstOrDefault(s => s.Device_id == part.Device_id);
                            }
                            if (part.Disk_offset != oldPart.Disk_offset)
                            {
                                //备注：适配4Kb扇区
                                if (part.Disk_offset > oldPart.Disk_offset)
                                {
                                    // Moving right snaps the offset forward and shrinks the size
                                    // by the extra shift, so the end stays put. For example, a
                                    // shift of 5000 with maxBlockSize 4096 gives 4096+4096=8192,
                                    // and the size drops by 8192-5000=3192.
                                    double tempOffset =
                                        Math.Floor((double)((part.Disk_offset - oldPart.Disk_offset) / maxBlockSize)) * maxBlockSize +
                                        maxBlockSize;
                                    long newOffset = oldPart.Disk_offset + (long)tempOffset;
                                    part.Total_size -= newOffset - part.Disk_offset;
                                    part.Disk_offset = newOffset;
                                }
                                else
                                {
                                    // Moving left truncates the distance to whole blocks. For
                                    // example, a distance of 5000 with maxBlockSize 4096 leaves
                                    // 4096, so the start lands 904 bytes right of the requested
                                    // one. The size change of -904 again keeps the end in place.
                                    double tempOffset = Math.Truncate((double)(oldPart.Disk_offset - part.Disk_offset) / maxBlockSize) * maxBlockSize;
                                    long newOffset = oldPart.Disk_offset - (long)tempOffset;
                                    part.Total_size += part.Disk_offset - newOffset;
                                    part.Disk_offset = newOffset;
                                }
                            }
                            // The size is floored after the offset is snapped, so the end can move
                            // left by less than one unit. For unallocated pieces, free space is
                            // kept equal to the new total.
                            part.Total_size = Math.Floor((double)part.Total_size / Consts.SizeInMiB) * Consts.SizeInMiB;
                            if (part.Partition_type == PartitionType.Unallocated)
                            {
                                part.Free_size = part.Total_size;
                            }
                        }
                        break;
                }
                return;

            }
            else
            {
                switch (task.Type)
                {
                    case PartitionOperationType.Split:
                        task.NewTarget.Total_size = Math.Floor((double)task.NewTarget.Total_size / Consts.SizeInMiB) * Consts.SizeInMiB;
                        task.NewTarget.Disk_offset =
                            (long)(task.Source.Disk_offset + task.Source.Total_size - task.NewTarget.Total_size);
                        task.Target.Total_size = task.Source.Total_size - task.NewTarget.Total_size;
                        break;
                    case PartitionOperationType.Resize:
                        var sourcePart =
                            task.SourceDisk.Partitions.Where(s => s.Partition_type != PartitionType.Unallocated && s.Partition_type == PartitionType.Normal)
                                .ToList();
                        var targetPart =
                            task.TargetDisk.Partitions.Where(s => s.Partition_type != PartitionType.Unallocated && s.Partition_type == PartitionType.Normal)
                                .ToList();
                        foreach (var part in targetPart)
                        {
                            var index = targetPart.IndexOf(part);
                            var oldpart = sourcePart[index];

                            // Here only a moved offset triggers the one-block-past snap, using the
                            // same whole-number division as the native branch. A size-only change
                            // goes to the else branch.
                            if (part.Disk_offset != oldpart.Disk_offset)
                            {
                                var tempOffset = Math.Floor((double)((part.Disk_offset - oldpart.Disk_offset) / oldpart.Block_size)) * oldpart.Block_size +
                                                 oldpart.Block_size;
                                part.Disk_offset = oldpart.Disk_offset + (long)tempOffset;
                                part.Total_size = Math.Floor((double)part.Total_size / Consts.SizeInMiB) * Consts.SizeInMiB;
                                if (part.Disk_offset + part.Total_size > oldpart.Disk_offset + oldpart.Total_size)
                                {
                                    part.Total_size -= Consts.SizeInMiB;
                                }
                            }
                            else
                            {
                                // When the offset is unchanged but the size changed, the size is
                                // floored to whole units. It then loses one more unit if it would
                                // pass the old partition's end.
                                if (part.Total_size != oldpart.Total_size)
                                {
                                    part.Total_size = Math.Floor((double)part.Total_size / Consts.SizeInMiB) * Consts.SizeInMiB;
                                    if (part.Disk_offset + part.Total_size > oldpart.Disk_offset + oldpart.Total_size)
                                    {
                                        part.Total_size -= Consts.SizeInMiB;
                                    }
                                }
                            }
                        }
                        break;
                    case PartitionOperationType.Create:
                        if (task.Type == PartitionOperationType.Create || (task.Type == PartitionOperationType.Resize &&
                                                                           task.Source.Disk_offset != task.Target.Disk_offset))
                        {
                            task.Target.Disk_offset = task.Target.Disk_offset % 8192 == 0
                                ? task.Target.Disk_offset
                                : (long)((Math.Floor((double)task.Target.Disk_offset / 8192) * 8192) + 8192);
                        }
                        task.Target.Total_size = Math.Floor((double)task.Target.Total_size / Consts.SizeInMiB) * Consts.SizeInMiB;
                        if (task.Target.Disk_offset + task.Target.Total_size > task.Source.Disk_offset + task.Source.Total_size)
                        {
                            task.Target.Total_size -= Consts.SizeInMiB;
                        }
                        break;
                    case PartitionOperationType.Merge:
                        if (task.NewTarget != null && task.NewTarget.Partition_type == PartitionType.Unallocated)
                        {
                            task.NewTarget.Total_size = Math.Floor((double)task.NewTarget.Total_size / Consts.SizeInMiB) * Consts.SizeInMiB;
                            task.Target.Total_size = task.Source.Total_size + task.NewTarget.Total_size;
                        }
                        break;
                    case PartitionOperationType.Extend:
                        {
                            foreach (var part in task.NewTargets.Select(p => p.Partition))
                            {
                                var index = task.TargetDisk.Partitions.IndexOf(part);
                                var oldPart = task.SourceDisk.Partitions[index];
                                if (part.Partition_type == PartitionType.Normal)
                                {
                                    oldPart = task.SourceDisk.Partitions.FirstOrDefault(s => s.Device_id == part.Device_id);
                                }
                                if (part.Disk_offset != oldPart.Disk_offset)
                                {
                                    // For non-native Extend, a moved offset is rounded up to the
                                    // next multiple of 8192 on the disk itself, not relative to
                                    // the old partition. For example, 20000 becomes 24576.
                                    part.Disk_offset = part.Disk_offset % 8192 == 0
                                           ? part.Disk_offset
                                           : (long)((Math.Floor((double)part.Disk_offset / 8192) * 8192) + 8192);
                                }
                                part.Total_size = Math.Floor((double)part.Total_size / Consts.SizeInMiB) * Consts.SizeInMiB;
                                if (part.Partition_type == PartitionType.Unallocated)
                                {
                                    part.Free_size = part.Total_size;

                                }
                            }
                        }
                        break;
                    case PartitionOperationType.Delete:
                        break;
                }
            }
        }

        #region MBR转GPT检查
        /// <summary>
        /// 检查是否要转换类型
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private bool CheckPartitionConvert(TaskInfo task)
        {
            // The result stays true unless CheckConvertPart shows a confirmation and the user
            // declines it. Non-MBR disks skip every check and return true.
            var flag = true;
            //MBR转GPT检查
            if (task.SourceDisk.Dpt_type == PartitionTableType.MBR)
            {
                // A merged partition inherits Source's primary or logical type.
                if (task.Type == PartitionOperationType.Merge)
                {
                    task.Target.Origin_partition_type = task.Source.Origin_partition_type;
                    // The trim applies only when all three conditions hold. Target must be the
                    // last entry on the disk, the merged space must lie after Source, and the
                    // merged end must come within 3145728 bytes of the disk's total size. In that
                    // case 3145728 bytes are taken off Target.
                    if (task.TargetDisk.Partitions.IndexOf(task.Target) ==
                        task.TargetDisk.Partitions.Count - 1 &&
                        task.NewTarget.Disk_offset > task.Source.Disk_offset &&
                        task.Target.Disk_offset + task.Target.Total_size + 3145728 > task.SourceDisk.Total_size)
                    {
                        task.Target.Total_size -= 3145728;
                    }
                }

                if (task.Type == PartitionOperationType.Split)
                {
                    // The number of primary partitions on the source disk selects the helper. A
                    // count above 4 matches no case, which leaves convertLetters empty, so
                    // CheckConvertPart returns true without asking.
                    var primaryCount =
                        task.SourceDisk.Partitions.Count(s => s.Origin_partition_type == OriginPartitionType.PRIMARY);
                    var containExtend = task.SourceDisk.Partitions.Any(
                        s => s.Origin_partition_type == OriginPartitionType.LOGICAL || s.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED);
                    var newPartIndex = task.TargetDisk.Partitions.IndexOf(task.NewTarget);

                    // Splitting a logical partition always produces a logical piece. Only a
                    // primary source can push neighbours through a conversion.
                    if (task.Source.Origin_partition_type == OriginPartitionType.PRIMARY)
                    {
                        var convertLetters = new List<string>();
                        switch (primaryCount)
                        {
                            case 0:
                            case 1:
                            case 2:
                                PrimaryLower3(task, newPartIndex, containExtend, task.NewTarget);
                                break;
                            case 3:
                                PrimaryEqual3(task, newPartIndex, containExtend, task.NewTarget, convertLetters);
                                break;
                            case 4:
                                PrimaryEqual4(task, newPartIndex, containExtend, task.NewTarget, convertLetters);
                                break;
                        }
                        flag = CheckConvertPart(task, convertLetters);
                    }
                    else
                    {
                        task.NewTarget.Origin_partition_type = OriginPartitionType.LOGICAL;
                    }
                    // If the first piece ends within 32768 bytes of the new piece, or overlaps it,
                    // the new piece starts one Consts.SizeInMiB later and its size drops by the
                    // same amount. For example, Target ending at 100000 against NewTarget at
                    // 120000 gives 132768 > 120000, so the piece is moved.
                    if (task.Target.Disk_offset + task.Target.Total_size + 32768 > task.NewTarget.Disk_offset)
                    {
                        task.NewTarget.Disk_offset += Consts.SizeInMiB;
                        task.NewTarget.SetTotalSize(task.NewTarget.Total_size - Consts.SizeInMiB);
                    }
                }
                if (task.Type == PartitionOperationType.Create)
                {
                    var primaryCount =
                        task.SourceDisk.Partitions.Count(s => s.Origin_partition_type == OriginPartitionType.PRIMARY);
                    var containExtend = task.SourceDisk.Partitions.Any(
                        s => s.Origin_partition_type == OriginPartitionType.LOGICAL || s.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED);

                    var targetIndex = task.TargetDisk.Partitions.IndexOf(task.Target);

                    // New space taken from PRIMARY_UNPARTITIONED space goes through the same
                    // primary-count rules as Split. Space taken from anywhere else becomes
                    // logical.
                    if (task.Source.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED)
                    {
                        var convertLetters = new List<string>();
                        switch (primaryCount)
                        {
                            case 0:
                            case 1:
                            case 2:
                                PrimaryLower3(task, targetIndex, containExtend, task.Target);
                                break;
                            case 3:
                                PrimaryEqual3(task, targetIndex, containExtend, task.Target, convertLetters);
                                break;
                            case 4:
                                PrimaryEqual4(task, targetIndex, containExtend, task.Target, convertLetters);
                                break;
                        }
                        flag = CheckConvertPart(task, convertLetters);
                    }
                    else
                    {
                        task.Target.Origin_partition_type = OriginPartitionType.LOGICAL;
                    }
                }
            }
            return flag;
        }


        private void PrimaryLower3(TaskInfo task, int targetIndex, bool isContainExtend, PartitionInfo targetPart)
        {
            // The value set here is always replaced by the neighbour-based rule below.
            targetPart.Origin_partition_type = isContainExtend ? OriginPartitionType.PRIMARY : OriginPartitionType.LOGICAL;
            PartitionInfo prePart = null;
            PartitionInfo afterPart = null;
            if (targetIndex > 0)
            {
                prePart = task.TargetDisk.Partitions[targetIndex - 1];
            }
            if (targetIndex < task.TargetDisk.Partitions.Count - 1)
            {
                afterPart = task.TargetDisk.Partitions[targetIndex + 1];
            }
            // With fewer than three primaries, the partition becomes logical only if the entry
            // directly before or after it is logical or extended-unpartitioned. Otherwise it is
            // primary. At either end of the list the missing neighbour is null, and the ?.
            // comparisons then count as false.
            targetPart.Origin_partition_type = prePart?.Origin_partition_type == OriginPartitionType.LOGICAL ||
                                               prePart?.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED ||
                                               afterPart?.Origin_partition_type == OriginPartitionType.LOGICAL ||
                                               afterPart?.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED
                ? OriginPartitionType.LOGICAL
                : OriginPartitionType.PRIMARY;
        }

        /// <summary>
        /// With three primaries, the target becomes logical. When an extended region already
        /// exists, every entry between it and the target is converted through AddConvert, so the
        /// logical entries stay next to each other. Mount points that AddConvert returns are
        /// collected for the confirmation prompt.
        /// </summary>
        private void PrimaryEqual3(TaskInfo task, int targetIndex, bool isContainExtend, PartitionInfo targetPart, List<string> convertletters)
        {
            if (isContainExtend)
            {
                var extendPart =
                    task.TargetDisk.Partitions.FirstOrDefault(
                        s => s.Origin_partition_type == OriginPartitionType.LOGICAL || s.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED);
                var lastpart =
                    task.TargetDisk.Partitions.LastOrDefault(
                        s => s.Origin_partition_type == OriginPartitionType.LOGICAL || s.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED);
                // The target lies after the extended region. Entries from just past the last
                // logical or extended-unpartitioned entry up to the target are converted, walking
                // forward.
                if (task.Target.Index > lastpart.Index)
                {
                    int maxIndex = task.TargetDisk.Partitions.IndexOf(lastpart) + 1;
                    int ii = task.TargetDisk.Partitions.IndexOf(targetPart);
                    for (int i = maxIndex; i < ii; i++)
                    {
                        if (!ReferenceEquals(targetPart, task.TargetDisk.Partitions[i]))
                        {
                            string character = AddConvert(task, i);
                            if (!String.IsNullOrEmpty(character))
                            {
                                convertletters.Add(character);
                            }
                        }
                    }
                }

                // The target lies before the extended region. Entries from just before the first
                // logical or extended-unpartitioned entry back to the target are converted,
                // walking backward.
                if (targetPart.Index < extendPart.Index)
                {
                    int minIndex = task.TargetDisk.Partitions.IndexOf(extendPart) - 1;
                    int ii = task.TargetDisk.Partitions.IndexOf(targetPart);
                    for (int i = minIndex; i > ii; i--)
                    {
                        if (!ReferenceEquals(targetPart, task.TargetDisk.Partitions[i]))
                        {
                            string character = AddConvert(task, i);
                            if (!String.IsNullOrEmpty(character))
                            {
                                convertletters.Add(character);
                            }
                        }
                    }
                }
            }
            targetPart.Origin_partition_type = OriginPartitionType.LOGICAL;

        }

        /// <summary>
        /// With four primaries, the target becomes logical and one existing primary is converted as
        /// well. The loop counts primaries before the target and converts the first primary found
        /// after it. If a fourth primary is reached before the target, that one is converted
        /// instead. It stops after the first conversion that returns a mount point.
        /// </summary>
        private void PrimaryEqual4(TaskInfo task, int targetIndex, bool isContainExtend, PartitionInfo targetPart, List<string> convertletters)
        {
            int startIndex = task.TargetDisk.Partitions.IndexOf(targetPart) + 1;
            int primaryNum = 0;
            for (int i = 0; i < task.TargetDisk.Partitions.Count; i++)
            {
                if (task.TargetDisk.Partitions[i].Origin_partition_type == OriginPartitionType.PRIMARY)
                {
                    if (i < startIndex)
                    {
                        primaryNum++;
                    }
                    else
                    {
                        string character = AddConvert(task, i);
                        if (!String.IsNullOrEmpty(character))
                        {
                            convertletters.Add(character);
                            break;
                        }
                    }
                }
                // This is checked after counting, so i is the fourth primary itself. For example,
                // with primaries at 0, 1, 2 and 3 before the target, the count reaches 4 at i=3
                // and that partition is converted. If AddConvert returns empty, the loop goes on.
                if (primaryNum == 4)
                {
                    string character = AddConvert(task, i);
                    if (!String.IsNullOrEmpty(character))
                    {
                        convertletters.Add(character);
                        break;
                    }
                }
            }
            targetPart.Origin_partition_type = OriginPartitionType.LOGICAL;
        }



        /// <summary>
        /// 是否需要转换盘符，弹出确认框
        /// </summary>
        /// <param name="task"></param>
        /// <param name="convertletters"></param>
        /// <returns></returns>
        private bool CheckConvertPart(TaskInfo task, List<string> convertletters)
        {
            // Each mount point is wrapped in braces and followed by a space. For example, ["D:",
            // "E:"] becomes "{D:} {E:} ". The text is stored on the task and placed in the
            // localized prompt, and the dialog's answer becomes the result. A null or empty list
            // returns true without any prompt.
            if (convertletters != null && convertletters.Any())
            {
                StringBuilder letterBuilder = new StringBuilder();
                foreach (string str in convertletters)
                {
                    letterBuilder.Append("{");
                    letterBuilder.Append(str);
                    letterBuilder.Append("} ");
                }
                task.ConvertLetter = letterBuilder.ToString();
                return DialogHelper.ShowDialog(string.Format(LanguageHelper.GetString("partition_create_convert"), task.ConvertLetter),
                    LanguageHelper.GetString("Btn_Sure"), LanguageHelper.GetString("Btn_Cancel"));
            }
            return true;
        }

        /// <summary>
        /// 构造转换盘符命令
        /// </summary>
        /// <param name="task"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        private string AddConvert(TaskInfo task, int i)
        {
            // Converts the partition at position i of the target disk to logical. It returns its
            // mount point, or empty or null when nothing is to be shown. Unallocated space is only
            // relabelled, and a partition with no source entry of the same Id is left untouched.
            PartitionInfo convertPart = task.TargetDisk.Partitions[i];
            if (convertPart.Partition_type == PartitionType.Unallocated)
            {
                convertPart.Origin_partition_type = OriginPartitionType.EXTENDED_UNPARTITIONED;
                return String.Empty;
            }
            var oldPart = task.SourceDisk.Partitions.FirstOrDefault(s => s.Id == convertPart.Id);
            if (oldPart == null)
            {
                return null;
            }
            //增加一个逻辑，如果前一个分区与当前分区无空隙的话，需要给当前分区留出1MB的空隙来做转换。
            if (i > 0)
            {
                var prePart = task.TargetDisk.Partitions[i - 1];
                // A gap of up to 32768 bytes, or an overlap, with a previous partition that holds
                // data counts as touching. Room is then made before the conversion is recorded.
                if ((prePart.Disk_offset + prePart.Total_size + 32768) >= convertPart.Disk_offset && prePart.Partition_type != PartitionType.Unallocated)
                {
                    if (prePart.System_type == FileSystemType.NTFS || prePart.System_type == FileSystemType.FAT32)
                    {
                        // An NTFS or FAT32 neighbour with more than one Consts.SizeInMiB free
                        // gives up that space at its end. Otherwise the converted partition itself
                        // starts later and shrinks by the same amount.
                        if (prePart.Free_size > Consts.SizeInMiB)
                        {
                            prePart.Total_size -= Consts.SizeInMiB;
                            NativeHelper.BuildResizeMoveCommand(task, task.TargetDisk, prePart);
                            // Resizing a system partition, or one the current process is using,
                            // marks the whole task as not convertible.
                            if (prePart.Is_system_partition || prePart.IsExistCurrentProcess())
                            {
                                task.IsCanConvert = false;
                            }
                        }
                        else
                        {
                            convertPart.Disk_offset += Consts.SizeInMiB;
                            convertPart.Total_size -= Consts.SizeInMiB;
                            NativeHelper.BuildResizeMoveCommand(task, task.TargetDisk, convertPart);
                        }
                    }
                    else
                    {
                        convertPart.Disk_offset += Consts.SizeInMiB;
                        convertPart.Total_size -= Consts.SizeInMiB;
                        NativeHelper.BuildResizeMoveCommand(task, task.TargetDisk, convertPart);
                    }
                }
            }
            // The partition is marked logical only after any shift, so the offset recorded below
            // is the final one.
            convertPart.Origin_partition_type = OriginPartitionType.LOGICAL;

            // ConvertPartInfos is created only when first needed. Each call appends one old and
            // new offset pair.
            if (task.ConvertPartInfos == null)
            {
                task.ConvertPartInfos = new List<ConvertPartInfo>();
            }
            //记录需要转换的分区的原本偏移量和现在的偏移量
            task.ConvertPartInfos.Add(new ConvertPartInfo()
            {
                Old_offset = oldPart.Disk_offset,
                New_offset = convertPart.Disk_offset
            });
            if (convertPart.Is_system_partition || convertPart.IsExistCurrentProcess())
            {
                task.IsCanConvert = false;
            }
            // BuildConvertCommand runs after any BuildResizeMoveCommand above, so the commands are
            // added to the task in that order.
            NativeHelper.BuildConvertCommand(task, convertPart);
            return convertPart.Mount_point;

        }
        #endregion

        /// <summary>
        /// 移除克隆任务时，将分区信息恢复
        /// </summary>
        /// <param name="task"></param>
        private void OnDeleteAllTask(TaskInfo task)
        {
            // Resets Target to a blank unallocated region, so the target disk holds only that one
            // entry.
            task.Target.Device_id = null;
            task.Target.Block_size = 0;
            task.Target.System_type = FileSystemType.UNKNOWN;
            task.Target.Is_system_partition = false;
            task.Target.Mount_point = "*:";
            task.Target.Used_size = 0;
            task.Target.Index = 0;
            task.Target.Device_id = null;
            task.Target.Name = null;
            task.Target.Partition_type = PartitionType.Unallocated;
            task.Target.Bitlocker_status = BitLockerStatus.None;
            task.Target.Is_set_Vmemory = false;
            task.Target.IsOverLimit = false;
            task.Target.Compress_size = null;
            task.Target.Origin_partition_type = OriginPartitionType.PRIMARY_UNPARTITIONED;

            // For a disk of total size T, the region starts at 2 × Consts.SizeInMiB and spans
            // T-6291456 bytes. Actual_size and Free_size are set to that same total.
            task.Target.Total_size = task.SourceDisk.Total_size - 6291456L;
            task.Target.Disk_offset = Consts.SizeInMiB * 2;
            task.Target.Actual_size = Convert.ToInt64(task.Target.Total_size);
            task.Target.Free_size = task.Target.Total_size;
            // The partition list is cleared before Target is added back, so any other planned
            // partitions on the target disk are dropped.
            task.TargetDisk.Partitions.Clear();
            task.TargetDisk.Partitions.Add(task.Target);
        }
    }
}
