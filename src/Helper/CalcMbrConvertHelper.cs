/*
 * Works out which partitions on an MBR disk must change between primary and logical when an
 * operation touches the partition list. Each of the three Primary methods sets the target's
 * Origin_partition_type and may pass other list positions to AddConvert. AddConvert marks that
 * partition LOGICAL, can move its start forward by 1 MB, and records before-and-after copies in
 * the shared static _convertParts list. Partitions are addressed by list position, although
 * PrimaryEqual3 also compares their Index property. Nothing here clears _convertParts, so its
 * entries build up across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    public static class CalcMbrConvertHelper
    {
        /// <summary>
        /// Created on first use by AddConvert. Each entry holds the disk id, a deep copy of the
        /// preceding partition, a deep copy of the partition before the change and the live
        /// partition object after it.
        /// </summary>
        public static List<PrimaryConvertLogicalMsg> _convertParts;

        #region MBR RESIZE
        /// <summary>
        /// （针对未开启入口3 ）主分区小于等于 3 个时  直接转换为主分区(逻辑分区有第一被影响的分区操作时，要排除这个目标分区，例如扩容C,并且有逻辑盘D，被影响分区为D，此时不应该排除D，而应该计算得出最后一个主分区)
        /// </summary>
        /// <param name="targetDisk"></param>
        /// <param name="targetIndex"></param>
        /// <param name="isContainExtend">是否包含扩展分区影响类型</param>
        public static void PrimaryLower3(DiskInfo targetDisk, int targetIndex, bool isContainExtend, PartitionInfo targetPart)
        {
            targetPart.Origin_partition_type = isContainExtend ? OriginPartitionType.LOGICAL : OriginPartitionType.PRIMARY;

            //指定原分区类型
            //前面或后面是LOGICAL的时候，转成PRIMARY
            PartitionInfo lastPart = null;
            PartitionInfo nextPart = null;
            // Neighbours are taken by list position and stay null at either end of the list.
            if (targetIndex > 0)
            {
                lastPart = targetDisk.Partitions[targetIndex - 1];
            }
            if (targetIndex < targetDisk.Partitions.Count - 1)
            {
                nextPart = targetDisk.Partitions[targetIndex + 1];
            }

            // The target becomes PRIMARY when either neighbour is LOGICAL or
            // EXTENDED_UNPARTITIONED, and LOGICAL otherwise; a null neighbour matches neither. For
            // example, PRIMARY, target, LOGICAL gives PRIMARY, and PRIMARY, target, PRIMARY gives
            // LOGICAL.
            targetPart.Origin_partition_type = ((lastPart?.Origin_partition_type == OriginPartitionType.LOGICAL
                                                || lastPart?.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED)
                                                || (nextPart?.Origin_partition_type == OriginPartitionType.LOGICAL
                                                || nextPart?.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED))
                                                ? OriginPartitionType.PRIMARY : OriginPartitionType.LOGICAL;
        }

        /// <summary>
        /// （针对未开启入口3 ）主分区等于 3 个时  直接转换为逻辑分区（当主分区有独立占有空间后，最后一个或者是第一个转换为主分区保障的个数平衡设计），
        ///  此刻最后一个主分区需要将除当前分区后的区域设置为 独立占有区域
        /// </summary>
        /// <param name="targetDisk"></param>
        /// <param name="targetIndex"></param>
        public static void PrimaryEqual3(DiskInfo targetDisk, int targetIndex, bool isContainExtend, PartitionInfo targetPart)
        {
            if (isContainExtend)
            {
                //第一的逻辑和最后一个逻辑(正常情况的第一个和最后一个排除当目标分区的情况,主要解决机械硬盘0容量的情况下,布局导致逻辑分区计算不合理)
                var firstOrDefault = targetDisk.Partitions.FirstOrDefault(s => s.Origin_partition_type == OriginPartitionType.LOGICAL || s.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED);
                // Together with the line above, this finds the first and last partition of the
                // logical run. If the disk has no such partition, both are null and the Index
                // reads below throw.
                var lastOrDefault = targetDisk.Partitions.LastOrDefault(s => s.Origin_partition_type == OriginPartitionType.LOGICAL || s.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED);
                // When the target lies after the run, every position from just past the run's end
                // up to the target (excluded) is converted, so the run reaches the target. For
                // example, a run ending at position 3 with the target at 6 converts positions 4
                // and 5.
                if (targetPart.Index > lastOrDefault.Index)
                {
                    var startIndex = targetDisk.Partitions.IndexOf(lastOrDefault) + 1;
                    for (int i = targetDisk.Partitions.IndexOf(targetPart), j = startIndex; j < i; j++)
                    {
                        if (targetPart != targetDisk.Partitions[j])
                        {
                            AddConvert(targetDisk, j);
                        }
                    }
                }
                // When the target lies before the run, the walk goes backward from just before the
                // run down to the target (excluded): a run starting at 5 with the target at 2
                // converts positions 4 and 3.
                if(targetPart.Index < firstOrDefault.Index)
                {
                    var startIndex = targetDisk.Partitions.IndexOf(firstOrDefault) - 1;
                    for (int i = targetDisk.Partitions.IndexOf(targetPart), j = startIndex; j > i; j--)
                    {
                        if (targetPart != targetDisk.Partitions[j])
                        {
                            AddConvert(targetDisk, j);
                        }
                    }

                }
            }

            //设置原分区类型
            targetPart.Origin_partition_type = OriginPartitionType.LOGICAL;
        }

        /// <summary>
        /// （针对未开启入口3 ）主分区大于 3 个时  直接转换为逻辑分区（当主分区有独立占有空间后，最后一个或者是第一个转换为主分区保障的个数平衡设计）
        /// </summary>
        /// <param name="targetDisk"></param>
        /// <param name="targetIndex"></param>
        public static void PrimaryEqual4(DiskInfo targetDisk, int targetIndex, bool isContainExtend, PartitionInfo targetPart)
        {
            //解决机械硬盘0大小的分区被误算为后面主分区，导致basic的误判，以当前分区来计算basic的个数
            var startIndex = targetDisk.Partitions.IndexOf(targetPart) + 1;
            //需要剩余一个主分区
            var num = 0;
            // Primaries at or before the target are counted, and each primary after it is
            // converted. Once four have been counted, the position where the fourth was found and
            // every later position are converted too. With positions 0 to 3 all PRIMARY and the
            // target at 3, AddConvert runs from position 3 onward.
            for (var i = 0; i < targetDisk.Partitions.Count; i++)
            {
                if (targetDisk.Partitions[i].Origin_partition_type == OriginPartitionType.PRIMARY)
                {
                    if (i < startIndex)
                    {
                        num++;
                    }
                    else
                    {
                        AddConvert(targetDisk, i);
                    }

                }
                if (num == 4)
                {
                    AddConvert(targetDisk, i);
                }
            }

            targetPart.Origin_partition_type = OriginPartitionType.LOGICAL;
        }

        ///<summary>
        /// 添加转换值
        ///</summary>
        public static string AddConvert(DiskInfo targetDisk, int i)
        {
            //主分区信息
            PartitionInfo part = targetDisk.Partitions[i];
            // The copy is taken before any change, so the record keeps the original values.
            PartitionInfo partTargetOld = part.DeepCopy();

            //当前目标分区是未分配的就默认是逻辑分区了，不需要转换
            if (part.Partition_type == PartitionType.Unallocated)
            {
                // Unallocated space is only marked EXTENDED_UNPARTITIONED; no record is added and
                // an empty string comes back.
                part.Origin_partition_type = OriginPartitionType.EXTENDED_UNPARTITIONED;
                return string.Empty;
            }

            if (i > 0)
            {
                var upPart = targetDisk.Partitions[i - 1];
                // If the allocated partition before this one ends within 32 KB of its start, and
                // is not NTFS or FAT32 with more than 1 MB free, this partition starts 1 MB later
                // and loses 1 MB of size. Example: a previous partition at 0 with 100 MB and this
                // one at 100 MB gives 100 MB plus 32 KB ≥ 100 MB, so this one moves to 101 MB.
                if (upPart.Disk_offset + upPart.Total_size + Constants.KB * 32 >= part.Disk_offset && upPart.Partition_type != PartitionType.Unallocated)
                {
                    if (!((upPart.System_type == FileSystemType.NTFS || upPart.System_type == FileSystemType.FAT32) && upPart.Free_size > Constants.MB))
                    {
                        part.Disk_offset += Constants.MB;
                        part.Total_size -= Constants.MB;
                    }
                }
            }

            part.Origin_partition_type = OriginPartitionType.LOGICAL;

            if (_convertParts == null)
            {
                _convertParts = new List<PrimaryConvertLogicalMsg>();
            }

            _convertParts.Add(new PrimaryConvertLogicalMsg()
            {
                Disk_id = targetDisk.Device_id,
                Last_part_info = i > 0 ? targetDisk.Partitions[i - 1].DeepCopy() : null,
                Target_part_info = partTargetOld,  //备份原始信息                 
                Target_part_info_new = part,
            });

            // Returns the converted partition's mount point.
            return part.Mount_point;
        }
        #endregion
    }
}
