/*
 * Describes one queued partition task. It holds an id and operation type, the live source
 * partition and disk, and a target disk obtained through DeepCopy where the operation is planned.
 * It also carries result fields that are filled in after execution. CreateTask points Target at
 * the partition in TargetDisk that has the source's Id, so planned changes go to that copy and not
 * to Source. DetailToString renders the task for logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsPartitionManager.Helper;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 任务信息
    /// </summary>
    public class TaskInfo : SelectedBindBase
    {
        /// <summary>
        /// The five partition and disk properties below notify only when != reports a different
        /// object, so changing properties inside the same object raises nothing on the task.
        /// </summary>
        private PartitionInfo _source;
        private PartitionInfo _target;
        private DiskInfo _targetDisk;
        private PartitionInfo _newTarget;
        private PartitionInfo _lastConvertTarget;
        /// <summary>
        /// 任务id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 转换使用的新的盘符
        /// </summary>
        public string ConvertLetter { get; set; }

        /// <summary>
        /// 分区状态
        /// </summary>
        public PartitionOperationType Type { get; set; }

        /// <summary>
        /// 要处理的源分区信息
        /// </summary>
        public PartitionInfo Source
        {
            get => _source;
            set
            {
                if (_source != value)
                {
                    _source = value;
                    RaisePropertyChanged(nameof(Source));
                }
            }
        }

        /// <summary>
        /// 要处理的源磁盘信息
        /// </summary>
        public DiskInfo SourceDisk { get; set; }

        /// <summary>
        /// 要操作的分区信息
        /// </summary>
        public PartitionInfo Target
        {
            get => _target;
            set
            {
                if (_target != value)
                {
                    _target = value;
                    RaisePropertyChanged(nameof(Target));
                }
            }
        }

        /// <summary>
        /// 要操作的磁盘信息
        /// </summary>
        public DiskInfo TargetDisk
        {
            // TargetDisk is the disk that Target belongs to after CreateTask; assigning a
            // different disk here does not update Target.
            get => _targetDisk;
            set
            {
                if(_targetDisk != value)
                {
                    _targetDisk = value;
                    RaisePropertyChanged(nameof(TargetDisk));
                }
            }
        }

        /// <summary>
        /// 转换类型，新格式化的分区
        /// </summary>
        public PartitionInfo NewTarget 
        { 
            get=>_newTarget;
            set
            {
                if (_newTarget != value)
                {
                    _newTarget = value;
                    RaisePropertyChanged(nameof(NewTarget));
                }
            }
        }

        /// <summary>
        /// 最近一次转换目标信息
        /// </summary>
        public PartitionInfo LastConvertTarget
        {
            get => _lastConvertTarget;
            set
            {
                if (_lastConvertTarget != value)
                {
                    _lastConvertTarget = value;
                    RaisePropertyChanged(nameof(LastConvertTarget));
                }
            }
        }

        /// <summary>
        /// 新的目标分区信息
        /// </summary>
        public List<MultiPartitionInfo> NewTargets { get; set; }

        /// <summary>
        /// （连续创建Primary需要先创建一个E:分区、Append   Apart 决定类型）创建新分区信息-列表
        /// </summary>
        public List<ConvertPartInfo> ConvertPartInfos { get; set; }

        /// <summary>
        /// （连续创建Primary需要先创建一个E:分区、Append   Apart 决定类型）需要复原记录信息
        /// </summary>
        public List<RevisePartInfo> ResizePartCollection { get; set; }

        /// <summary>
        /// 是否API调用操作
        /// </summary>
        public bool IsNativeTask { get; set; }
        /// <summary>
        /// 是否强制执行 MBR 分区调整到1MB对齐
        /// </summary>
        public bool IsCheckAdjust { get; set; }
        /// <summary>
        /// 是否充分限制下一条操作
        /// </summary>
        public bool IsLimitDiskNexDetail { get; set; }

        /// <summary>
        /// 是否可以转换到目标硬盘（未用完的空间回收）
        /// </summary>
        public bool IsCanConvert { get; set; } = true;

        /// <summary>
        /// 任务执行状态
        /// </summary>
        public ExecuteStatus TaskStatus { get; set; }

        /// <summary>
        /// 执行结果（服务在返回的任务里填写）
        /// </summary>
        public ErrorCode Error_code { get; set; }

        /// <summary>
        /// 文件系统转换的结果（服务返回）
        /// </summary>
        public int Ntfs_to_fat_result { get; set; }

        /// <summary>
        /// 转换前磁盘的引导类型（服务返回，同 DiskInfo.Boot_type）
        /// </summary>
        public int PrevLegacyBootType { get; set; }

        /// <summary>
        /// 转换后磁盘的引导类型（服务返回，同 DiskInfo.Boot_type）
        /// </summary>
        public int CurrentLegacyBootType { get; set; }

        /// <summary>
        /// 转换时腾出空间后的可压缩大小；null 表示没有腾出空间（没有 ResizePartCollection）
        /// </summary>
        public double? CompressSizeAfterSaved { get; set; }

        /// <summary>
        /// 转 FAT32 的源磁盘信息是否已扫描；执行完成后清除
        /// </summary>
        public bool Is_to_fat_source_diskinfo_sacned { get; set; }

        /// <summary>
        /// 新建一个编辑任务
        /// </summary>
        /// <param name="source">当前选中的分区</param>
        /// <param name="id">任务ID</param>
        /// <param name="type">任务类型</param>
        /// <returns>返回任务实例</returns>
        public static TaskInfo CreateTask(PartitionInfo source,int id, PartitionOperationType type)
        {
            // Source and SourceDisk refer to the caller's objects, while TargetDisk is the result
            // of DeepCopy on the owning disk; source.OwerDisk must be non-null.
            var task = new TaskInfo()
            {
                Id = id,
                Type = type,
                Source = source,
                SourceDisk = source.OwerDisk,
                TargetDisk = source.OwerDisk.DeepCopy(),
            };

            // Looked up by Id in the copy's partitions rather than taken from source, so Target
            // and Source are different objects. First throws InvalidOperationException when no
            // partition in the copy has that Id.
            task.Target = task.TargetDisk.Partitions.First(p => p.Id == source.Id);
            return task;
        }

        /// <summary>
        /// 任务详情（日志用）：类型、是否 native，以及源、目标、新目标分区的盘符、文件系统、偏移和大小
        /// </summary>
        public string DetailToString()
        {
            // A null NewTargets renders as empty brackets, and each null partition renders as the
            // word null. Example: a task with only Source and Target set ends with
            // "NewTarget:[null],NewTargets:[]".
            return $"Id:{Id},Type:{Type},IsNative:{IsNativeTask},Source:[{PartDetail(Source)}],Target:[{PartDetail(Target)}],NewTarget:[{PartDetail(NewTarget)}],NewTargets:[{string.Join(";", NewTargets?.Select(p => PartDetail(p.Partition)) ?? Enumerable.Empty<string>())}]";
        }

        private static string PartDetail(PartitionInfo part)
        {
            // Writes the mount point, file system, disk offset and total size separated by spaces,
            // with offset and size labeled.
            return part == null ? "null" : $"{part.Mount_point} {part.System_type} offset:{part.Disk_offset} size:{part.Total_size}";
        }
    }

    /// <summary>
    /// 基于分区表类型，创建多个分区信息
    /// </summary>
    public class MultiPartitionInfo
    {
        /// <summary>
        /// Pairs one planned partition with the per-partition result returned after execution;
        /// DetailToString prints only the Partition part.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 分区信息列表
        /// </summary>
        public PartitionInfo Partition { get; set; }

        /// <summary>
        /// 该分区的执行结果（服务返回，失败统计用）
        /// </summary>
        public int Origin_partition_return { get; set; }
    }
}
