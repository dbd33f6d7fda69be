/*
 * Builds the context-menu operation list for a selected disk or partition, as a one-way WPF value
 * converter. Convert asks GetPartitionOperations for a new list, then sets IsEnabled flags for
 * dynamic disks, all-BitLocker disks, and partitions on dynamic disks or of type Other, and passes
 * the list to GABizHelper before returning it. GetPartitionOperations picks a base list from the
 * object kind, the BitLocker lock state and the partition type. CreatePartitionOperation covers
 * normal partitions by file system, free space and system status. MBR primary/logical rules then
 * add or remove entries, and PartitionAnalys survives only on SSD or Unknown media whose disk
 * index has SMART data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Converters
{
    public class PartitionMenuConverter : IValueConverter
    {
        /// <summary>
        /// Returns null both when the value is neither a DiskInfo nor a PartitionInfo (including
        /// null) and when the built list is empty, so the binding gets no menu in either case.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            List<PartitionOperation> operations = GetPartitionOperations(value);
            if (operations == null || operations.Count == 0)
                return null;

            if (value is DiskInfo disk)
            {
                // A dynamic disk keeps its full menu but with every entry greyed out.
                if (disk.Is_dynamic)
                {
                    foreach (PartitionOperation partitionOperation in operations)
                        partitionOperation.IsEnabled = false;
                }
                else
                {
                    if (disk.IsAllBitLocker)
                    {
                        foreach (PartitionOperation partitionOperation in operations)
                        {
                            partitionOperation.IsEnabled = false;
                        }

                        // Index 0 is safe because the count was checked above. For a disk list it
                        // is always MigrateOS, which is added first and never removed, so only
                        // that entry stays usable on an all-BitLocker disk.
                        operations[0].IsEnabled = true;
                    }
                }

                // Called after the IsEnabled flags are final, so it receives the list exactly as
                // it will be shown.
                GABizHelper.GAClickDisk(disk, operations);
            }

            if (value is PartitionInfo partition)
            {
                // Reads OwerDisk without a null check, so every PartitionInfo reaching here must
                // have its owning disk set.
                if (partition.OwerDisk.Is_dynamic || partition.Partition_type == PartitionType.Other)
                {
                    foreach (PartitionOperation partitionOperation in operations)
                        partitionOperation.IsEnabled = false;
                }

                GABizHelper.GAClickPartition(partition, operations);
            }

            return operations;
        }

        /// <summary>
        /// Each call allocates new PartitionOperation objects, so flags set by Convert never leak
        /// between calls. The result is null for values of other types, and also for a
        /// PartitionInfo whose type matches no switch case, because later steps use
        /// null-conditional calls.
        /// </summary>
        public List<PartitionOperation> GetPartitionOperations(object value)
        {
            List<PartitionOperation> partitionOperations = null;
            SmartInfoHelper smartInfoHelper = SmartInfoHelper.Instance;
            // Falls back to an empty set when the helper or its SmartInfos is null, which strips
            // every PartitionAnalys entry below. Select is deferred, so each Contains call
            // re-enumerates SmartInfos.
            IEnumerable<int> indexsWithSMart = smartInfoHelper?.SmartInfos?.Select(t => t.Index) ??
                                               new List<int>();

            if (value is DiskInfo diskInfo)
            {
                partitionOperations = new List<PartitionOperation>()
                {
                    new PartitionOperation() { Type = PartitionOperationType.MigrateOS },
                    new PartitionOperation() { Type = PartitionOperationType.PartitionAnalys }
                };
                // DeleteAllPartition is offered only on a non-system disk where no partition
                // returns true from IsExistCurrentProcess.
                if (!diskInfo.Is_system_disk)
                {
                    if (!diskInfo.Partitions.Any(s => s.IsExistCurrentProcess()))
                    {
                        partitionOperations.Add(new PartitionOperation()
                        { Type = PartitionOperationType.DeleteAllPartition });
                    }
                }

                if (diskInfo.Dpt_type == PartitionTableType.NULL)
                {
                    // All on an empty collection yields true, so a disk with no partitions still
                    // qualifies. A null Partitions gives null, which is not true, so no entry is
                    // added.
                    if (diskInfo?.Partitions?.All(s => s.Partition_type == PartitionType.Unallocated) == true)
                    {
                        partitionOperations.Add(new PartitionOperation()
                        { Type = PartitionOperationType.InitDiskType });
                    }
                }

                // Partition analysis stays only for SSD or Unknown media, and the next check
                // further requires SMART data for this disk.
                if (diskInfo.Disk_type != DiskMediaType.SSD && diskInfo.Disk_type != DiskMediaType.Unknown)
                {
                    partitionOperations?.RemoveAll(p => p.Type == PartitionOperationType.PartitionAnalys);
                }

                // Example: if SMART data exists for indexes 0 and 2, a disk with Index 1 loses
                // PartitionAnalys even when it is an SSD.
                if (!indexsWithSMart.Contains(diskInfo.Index))
                {
                    partitionOperations?.RemoveAll((p) => p.Type == PartitionOperationType.PartitionAnalys);
                }
            }

            // Any value that is not a PartitionInfo leaves here: a DiskInfo returns its finished
            // list, anything else returns null.
            if (!(value is PartitionInfo part))
                return partitionOperations;

            // A locked BitLocker partition returns this fixed list at once, skipping the MBR rules
            // and the later removals. It has no Format or PartitionAnalys, so those filters would
            // change nothing.
            if (part.Bitlocker_status == BitLockerStatus.Lock)
            {
                partitionOperations = new List<PartitionOperation>()
                {
                    new PartitionOperation() { Type = PartitionOperationType.MigrateOS },
                    new PartitionOperation() { Type = PartitionOperationType.DataParse },
                    new PartitionOperation() { Type = PartitionOperationType.Resize },
                    new PartitionOperation() { Type = PartitionOperationType.Extend },
                    new PartitionOperation() { Type = PartitionOperationType.Split },
                    new PartitionOperation() { Type = PartitionOperationType.Merge },
                    new PartitionOperation() { Type = PartitionOperationType.Delete },
                    new PartitionOperation() { Type = PartitionOperationType.ChangeLetter }
                };
                return partitionOperations;
            }

            // Chooses the base list by partition type. Normal partitions get the detailed rules in
            // CreatePartitionOperation, and any type not listed leaves the list null.
            switch (part.Partition_type)
            {
                case PartitionType.None:
                    partitionOperations = new List<PartitionOperation>()
                    {
                        new PartitionOperation() { Type = PartitionOperationType.MigrateOS },
                        new PartitionOperation() { Type = PartitionOperationType.DataParse },
                        new PartitionOperation() { Type = PartitionOperationType.Delete },
                    };
                    break;
                case PartitionType.Normal:
                    partitionOperations = CreatePartitionOperation(part);
                    break;
                case PartitionType.Unallocated:
                    partitionOperations = new List<PartitionOperation>()
                    {
                        new PartitionOperation() { Type = PartitionOperationType.MigrateOS },
                        new PartitionOperation() { Type = PartitionOperationType.DataParse },
                        new PartitionOperation() { Type = PartitionOperationType.Create },
                    };
                    break;
                case PartitionType.ESP:
                    partitionOperations = new List<PartitionOperation>()
                    {
                        new PartitionOperation() { Type = PartitionOperationType.MigrateOS },
                        new PartitionOperation() { Type = PartitionOperationType.DataParse },
                        new PartitionOperation() { Type = PartitionOperationType.PartitionAnalys },
                    };
                    // An ESP partition can be deleted only when it is not on the system disk.
                    if (!part.OwerDisk.Is_system_disk)
                    {
                        partitionOperations.Add(new PartitionOperation() { Type = PartitionOperationType.Delete });
                    }

                    break;
                case PartitionType.OEM:
                    partitionOperations = new List<PartitionOperation>()
                    {
                        new PartitionOperation() { Type = PartitionOperationType.MigrateOS },
                        new PartitionOperation() { Type = PartitionOperationType.DataParse },
                        new PartitionOperation() { Type = PartitionOperationType.Delete },
                        new PartitionOperation() { Type = PartitionOperationType.PartitionAnalys },
                    };
                    break;
                case PartitionType.MSR:
                    partitionOperations = new List<PartitionOperation>()
                    {
                        new PartitionOperation() { Type = PartitionOperationType.MigrateOS },
                        new PartitionOperation() { Type = PartitionOperationType.DataParse },
                        new PartitionOperation() { Type = PartitionOperationType.PartitionAnalys },
                    };
                    // The same system-disk rule as for ESP decides whether an MSR partition can be
                    // deleted.
                    if (!part.OwerDisk.Is_system_disk)
                    {
                        partitionOperations.Add(new PartitionOperation() { Type = PartitionOperationType.Delete });
                    }

                    break;
                // WRE and Other share one read-only list. Convert later disables every entry for
                // type Other.
                case PartitionType.WRE:
                case PartitionType.Other:
                    partitionOperations = new List<PartitionOperation>()
                    {
                        new PartitionOperation() { Type = PartitionOperationType.MigrateOS },
                        new PartitionOperation() { Type = PartitionOperationType.DataParse },
                        new PartitionOperation() { Type = PartitionOperationType.PartitionAnalys },
                    };
                    break;
            }

            // The remaining MBR rules depend on list position among the disk's partitions: lispart
            // marks the first entry and endpart the last. They guard the index-1 and index+1 reads
            // below through short-circuit evaluation.
            if (part.OwerDisk.Dpt_type == PartitionTableType.MBR && part.Partition_type == PartitionType.Normal)
            {
                ObservableCollection<PartitionInfo> disk = part.OwerDisk.Partitions;
                int index = disk.IndexOf(part);
                bool lispart = index == 0;
                bool endpart = index == (disk.Count - 1);

                if (part.Origin_partition_type == OriginPartitionType.LOGICAL)
                {
                    // With fewer than three primaries, either side is enough: the partition is
                    // last or followed by a primary or unpartitioned-primary entry, or it is first
                    // or preceded by one. Example: two primaries, and a logical at position 3 of 5
                    // followed by a PRIMARY gets LogicalToPrimary.
                    if (disk.Where(s => s.Origin_partition_type == OriginPartitionType.PRIMARY).Count() < 3)
                    {
                        if ((endpart || disk[index + 1]?.Origin_partition_type == OriginPartitionType.PRIMARY
                                     || disk[index + 1]?.Origin_partition_type ==
                                     OriginPartitionType.PRIMARY_UNPARTITIONED)
                            || (lispart || disk[index - 1]?.Origin_partition_type == OriginPartitionType.PRIMARY
                                        || disk[index - 1]?.Origin_partition_type ==
                                        OriginPartitionType.PRIMARY_UNPARTITIONED))
                        {
                            partitionOperations?.Add(new PartitionOperation()
                            {
                                Type = PartitionOperationType.LogicalToPrimary
                            });
                        }
                    }
                }

                if (part.Origin_partition_type == OriginPartitionType.LOGICAL)
                {
                    // With exactly three primaries, both sides must qualify (&&). Example: P P P
                    // L, where L is last and preceded by a primary, so it is offered. The count
                    // tests are exclusive (< 3 versus == 3), so LogicalToPrimary is added at most
                    // once.
                    if (disk.Where(s => s.Origin_partition_type == OriginPartitionType.PRIMARY).Count() == 3)
                    {
                        if ((endpart || disk[index + 1]?.Origin_partition_type == OriginPartitionType.PRIMARY
                                     || disk[index + 1]?.Origin_partition_type ==
                                     OriginPartitionType.PRIMARY_UNPARTITIONED)
                            && (lispart || disk[index - 1]?.Origin_partition_type == OriginPartitionType.PRIMARY
                                        || disk[index - 1]?.Origin_partition_type ==
                                        OriginPartitionType.PRIMARY_UNPARTITIONED))
                        {
                            partitionOperations?.Add(new PartitionOperation()
                            {
                                Type = PartitionOperationType.LogicalToPrimary
                            });
                        }
                    }
                }

                // A non-system primary can become logical when the disk has no logical or
                // extended-unpartitioned entries at all, or when a neighbour is one. The !endpart
                // and !lispart guards keep the neighbour reads in range.
                if (!part.Is_system_partition && part.Origin_partition_type == OriginPartitionType.PRIMARY)
                {
                    if (disk.Where(s => s.Origin_partition_type == OriginPartitionType.LOGICAL ||
                                        s.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED)
                            .Count() == 0 || (
                            (!endpart && (disk[index + 1]?.Origin_partition_type == OriginPartitionType.LOGICAL
                                          || disk[index + 1]?.Origin_partition_type ==
                                          OriginPartitionType.EXTENDED_UNPARTITIONED))
                            ||
                            (!lispart && (disk[index - 1]?.Origin_partition_type == OriginPartitionType.LOGICAL ||
                                          disk[index - 1]?.Origin_partition_type ==
                                          OriginPartitionType.EXTENDED_UNPARTITIONED))))
                    {
                        partitionOperations?.Add(new PartitionOperation()
                        {
                            Type = PartitionOperationType.PrimaryToLogical
                        });
                    }
                }

                // This compares the partitions' Index property, not list position. Split is
                // dropped from a primary when any logical or extended-unpartitioned entry has a
                // smaller Index.
                if (part.Origin_partition_type == OriginPartitionType.PRIMARY &&
                    part.OwerDisk.Partitions.Any(s => (s.Origin_partition_type ==
                                                       OriginPartitionType.EXTENDED_UNPARTITIONED ||
                                                       s.Origin_partition_type == OriginPartitionType.LOGICAL) &&
                                                      s.Index < part.Index))
                {
                    partitionOperations?.RemoveAll(s => s.Type == PartitionOperationType.Split);
                }

                // When the disk already holds four primaries, the last primary in list order also
                // loses Split.
                if (disk.Where(s => s.Origin_partition_type == OriginPartitionType.PRIMARY).Count() == 4 &&
                    disk.LastOrDefault(s => s.Origin_partition_type == OriginPartitionType.PRIMARY) ==
                    part)
                {
                    partitionOperations?.RemoveAll(s => s.Type == PartitionOperationType.Split);
                }
            }

            // An unlocked BitLocker partition loses Format, which CreatePartitionOperation may
            // have added for a Normal partition.
            if (part.Bitlocker_status == BitLockerStatus.Unlock)
            {
                partitionOperations?.RemoveAll(s => s.Type == PartitionOperationType.Format);
            }

            // The same media-type rule as for disks, applied to the owning disk. It is a no-op for
            // lists that have no PartitionAnalys entry.
            if (part.OwerDisk.Disk_type != DiskMediaType.SSD && part.OwerDisk.Disk_type != DiskMediaType.Unknown)
            {
                partitionOperations?.RemoveAll((p) => p.Type == PartitionOperationType.PartitionAnalys);
            }

            //  如果没有分区分析入口
            if (!indexsWithSMart.Contains(part.OwerDisk.Index))
            {
                partitionOperations?.RemoveAll((p) => p.Type == PartitionOperationType.PartitionAnalys);
            }

            return partitionOperations;
        }

        /// <summary>
        /// Builds the list for a Normal partition. The cases are checked in order (system partition
        /// on the system disk, other file systems, low free space, full menu), and each returns its
        /// own list.
        /// </summary>
        private List<PartitionOperation> CreatePartitionOperation(PartitionInfo part)
        {
            List<PartitionOperation> partitionOperations = null;
            // Computed once and used to decide whether Extend stays in every branch that can offer
            // it.
            bool isSupportAdjust = DiskInfo.IsSupportAdjust(part);
            //  系统盘
            if (part.OwerDisk.Is_system_disk)
            {
                // A system partition on the system disk never gets Delete, Format, Resize or
                // Split. A non-system partition on the system disk falls through to the general
                // rules below.
                if (part.Is_system_partition)
                {
                    partitionOperations = new List<PartitionOperation>()
                    {
                        new PartitionOperation() { Type = PartitionOperationType.MigrateOS },
                        new PartitionOperation() { Type = PartitionOperationType.DataParse },
                    };
                    if (part.System_type == FileSystemType.NTFS && isSupportAdjust)
                    {
                        partitionOperations.Add(new PartitionOperation() { Type = PartitionOperationType.Extend });
                    }

                    partitionOperations.Add(new PartitionOperation() { Type = PartitionOperationType.PartitionAnalys });
                    return partitionOperations;
                }
            }

            // File systems other than NTFS and FAT32 return early with no resize, extend, split,
            // merge or conversion entries. Only FAT16, FAT12 and exFAT also keep ChangeLetter.
            if (part.System_type != FileSystemType.NTFS && part.System_type != FileSystemType.FAT32)
            {
                if (part.System_type == FileSystemType.FAT16 || part.System_type == FileSystemType.FAT12
                                                             || part.System_type == FileSystemType.exFAT)
                {
                    partitionOperations = new List<PartitionOperation>()
                    {
                        new PartitionOperation() { Type = PartitionOperationType.MigrateOS },
                        new PartitionOperation() { Type = PartitionOperationType.DataParse },
                        new PartitionOperation() { Type = PartitionOperationType.Delete },
                        new PartitionOperation() { Type = PartitionOperationType.Format },
                        new PartitionOperation() { Type = PartitionOperationType.ChangeLetter },
                        new PartitionOperation() { Type = PartitionOperationType.PartitionAnalys },
                    };
                }
                else if (part.System_type == FileSystemType.UNKNOWN)
                {
                    partitionOperations = new List<PartitionOperation>()
                    {
                        new PartitionOperation() { Type = PartitionOperationType.MigrateOS },
                        new PartitionOperation() { Type = PartitionOperationType.DataParse },
                        new PartitionOperation() { Type = PartitionOperationType.Delete },
                        new PartitionOperation() { Type = PartitionOperationType.Format },
                        new PartitionOperation() { Type = PartitionOperationType.PartitionAnalys },
                    };
                }
                else
                {
                    partitionOperations = new List<PartitionOperation>()
                    {
                        new PartitionOperation() { Type = PartitionOperationType.MigrateOS },
                        new PartitionOperation() { Type = PartitionOperationType.DataParse },
                        new PartitionOperation() { Type = PartitionOperationType.Delete },
                        new PartitionOperation() { Type = PartitionOperationType.PartitionAnalys },
                    };
                }

                return partitionOperations;
            }

            bool isSupportMerge = IsSupportMergeMenu(part);
            // 310 * 1024 * 1024 is 325,058,560 bytes (310 MiB) and fits in int. Example: a
            // partition with 200 MiB free gets this smaller list without Resize or Split, and no
            // file-system conversion.
            if (part.Free_size < 310 * 1024 * 1024)
            {
                partitionOperations = new List<PartitionOperation>()
                {
                    new PartitionOperation() { Type = PartitionOperationType.MigrateOS },
                    new PartitionOperation() { Type = PartitionOperationType.DataParse },
                    new PartitionOperation() { Type = PartitionOperationType.Extend },
                    new PartitionOperation() { Type = PartitionOperationType.Merge },
                    new PartitionOperation() { Type = PartitionOperationType.Delete },
                    new PartitionOperation() { Type = PartitionOperationType.Format },
                    new PartitionOperation() { Type = PartitionOperationType.ChangeLetter },
                    new PartitionOperation() { Type = PartitionOperationType.PartitionAnalys },
                };
                // First cannot throw here because Extend and Merge are both in the list literal
                // above.
                if (!isSupportAdjust)
                    partitionOperations.Remove(partitionOperations.First(p => p.Type == PartitionOperationType.Extend));
                if (!isSupportMerge)
                    partitionOperations.Remove(partitionOperations.First(p => p.Type == PartitionOperationType.Merge));
                return partitionOperations;
            }

            // The full menu for NTFS or FAT32 with enough free space. Conversions are appended
            // after it and removals follow.
            partitionOperations = new List<PartitionOperation>()
            {
                new PartitionOperation() { Type = PartitionOperationType.MigrateOS },
                new PartitionOperation() { Type = PartitionOperationType.DataParse },
                new PartitionOperation() { Type = PartitionOperationType.Resize },
                new PartitionOperation() { Type = PartitionOperationType.Extend },
                new PartitionOperation() { Type = PartitionOperationType.Split },
                new PartitionOperation() { Type = PartitionOperationType.Merge },
                new PartitionOperation() { Type = PartitionOperationType.Delete },
                new PartitionOperation() { Type = PartitionOperationType.Format },
                new PartitionOperation() { Type = PartitionOperationType.ChangeLetter },
                new PartitionOperation() { Type = PartitionOperationType.PartitionAnalys },
            };


            // NTFSToFAT32 is appended only for NTFS where Is_set_Vmemory is false, BitLocker is
            // None or Unlock, and the disk is not the system disk.
            if (part.System_type == FileSystemType.NTFS && !part.Is_set_Vmemory)
            {
                if (part.Bitlocker_status == BitLockerStatus.None ||
                    part.Bitlocker_status == BitLockerStatus.Unlock)
                {
                    if (!part.OwerDisk.Is_system_disk)
                    {
                        partitionOperations.Add(new PartitionOperation() { Type = PartitionOperationType.NTFSToFAT32 });
                    }
                }
            }

            if (part.System_type == FileSystemType.FAT32 && !part.Is_set_Vmemory)
            {
                if (part.Bitlocker_status == BitLockerStatus.None ||
                    part.Bitlocker_status == BitLockerStatus.Unlock)
                {
                    // FAT32ToNTFS has the same conditions, and is also withheld when NativeHelper
                    // reports Win7.
                    if (!part.OwerDisk.Is_system_disk &&
                        NativeHelper.GetSystemVersion() != WindowsVersionType.Win7)
                    {
                        partitionOperations.Add(new PartitionOperation() { Type = PartitionOperationType.FAT32ToNTFS });
                    }
                }
            }

            // A FAT32 partition that IsNativePartition flags loses Split, Extend and Resize. First
            // is safe because the full list above contains all three.
            if (part.System_type == FileSystemType.FAT32 && IsNativePartition(part))
            {
                partitionOperations.Remove(partitionOperations.First(p => p.Type == PartitionOperationType.Split));
                partitionOperations.Remove(partitionOperations.First(p => p.Type == PartitionOperationType.Extend));
                partitionOperations.Remove(partitionOperations.First(p => p.Type == PartitionOperationType.Resize));
            }

            if (!isSupportAdjust)
            {
                // FirstOrDefault is used because the FAT32 block may already have removed Extend.
                // List.Remove(null) then just returns false.
                partitionOperations.Remove(partitionOperations.FirstOrDefault(p => p.Type == PartitionOperationType.Extend));
            }

            if (!isSupportMerge)
            {
                // Merge is never removed earlier in this branch, so First always finds it.
                partitionOperations.Remove(partitionOperations.First(p => p.Type == PartitionOperationType.Merge));
            }

            return partitionOperations;
        }

        /// <summary>
        /// True when the partition directly before or after this one in the disk's list passes
        /// PartitionInfo.IsSupportMerge. Example: in [A, B, C], B checks A and C, while A checks
        /// only B.
        /// </summary>
        static bool IsSupportMergeMenu(PartitionInfo part)
        {
            //  只有一个分区不支持磁盘合并
            if (part.OwerDisk.Partitions.Count <= 1)
                return false;
            bool previousIsSupport = false;
            bool followIsSupport = false;
            int index = part.OwerDisk.Partitions.IndexOf(part);
            if (index > 0)
            {
                previousIsSupport = PartitionInfo.IsSupportMerge(part.OwerDisk.Partitions[index - 1]);
            }

            if (index < part.OwerDisk.Partitions.Count - 1)
            {
                followIsSupport = PartitionInfo.IsSupportMerge(part.OwerDisk.Partitions[index + 1]);
            }

            return previousIsSupport || followIsSupport;
        }

        /// <summary>
        /// Binding.DoNothing tells WPF to leave the source untouched, so the menu binding stays
        /// one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        /// <summary>
        /// True when any of the three flags holds. CreatePartitionOperation uses it to block size
        /// changes on FAT32 partitions.
        /// </summary>
        public bool IsNativePartition(PartitionInfo partitionInfo)
        {
            return partitionInfo.Is_set_Vmemory || partitionInfo.Is_system_partition ||
                   partitionInfo.IsExistCurrentProcess();
        }
    }
}
