/*
 * Describes one partition on a disk in two serialized forms at once: a protobuf-net contract with
 * members numbered 1 to 19 and a data contract with snake_case names, alongside view-only flags
 * marked IgnoreDataMember. Enum-valued fields travel as ints through Enum* wrapper properties
 * whose getters and setters cast to and from the enum property, so the enums themselves carry no
 * serialization attributes. The properties with backing fields raise PropertyChanged only on a
 * real change, while the auto-properties raise nothing. DeepCopy and DeepCopyAsUnallocated build
 * new instances from an existing one, and static predicates decide which operations a partition
 * allows or map its types to native enums.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using WindowsPartitionManager.Helper;
using ProtoBuf;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// Only properties tagged ProtoMember are written by protobuf-net, and the tag numbers rather
    /// than property order define the binary layout, so renumbering a tag changes how existing
    /// serialized data is read.
    /// </summary>
    [ProtoContract]
    public class PartitionInfo : SelectedBindBase
    {
        /// <summary>
        /// Id belongs to neither serializer and exists only in memory; the Guid.Empty initializer
        /// is overwritten by the constructor.
        /// </summary>
        [IgnoreDataMember]
        public Guid Id { get; set; } = Guid.Empty;

        /// <summary>
        /// Each constructed instance gets a fresh Guid, so two objects with identical data still
        /// differ by Id unless a copy method reassigns it.
        /// </summary>
        public PartitionInfo() { Id = Guid.NewGuid(); }

        [ProtoMember(1), DataMember(Name = "uuid")]
        public string Uuid { get; set; }
        private string _name;
        [ProtoMember(2), DataMember(Name = "name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }
        /// <summary>
        /// FixedSize makes protobuf-net write this long as a fixed 64-bit field instead of a
        /// varint, so it takes eight bytes even for small offsets.
        /// </summary>
        [ProtoMember(3,DataFormat =DataFormat.FixedSize), DataMember(Name = "disk_offset")]
        public long Disk_offset { get; set; }
        [ProtoMember(4, DataFormat = DataFormat.FixedSize), DataMember(Name = "actual_size")]
        public long Actual_size { get; set; }
        /// <summary>
        /// Wrapper through which both serializers read and write Partition_type as an int. The
        /// setter's cast accepts any int, so an undefined number becomes an enum value with no
        /// named member, which GetNativePartitionExType sends to its default branch.
        /// </summary>
        [ProtoMember(5, DataFormat = DataFormat.FixedSize), DataMember(Name = "partition_type")]
        public int EnumPartitionType
        {
            get { return (int)this.Partition_type; }
            set { this.Partition_type = (PartitionType)value; }
        }
        /// <summary>
        /// Plain auto-property: unlike Name or System_type it raises no PropertyChanged, so views
        /// bound to it are not told when it changes.
        /// </summary>
        public PartitionType Partition_type { get; set; }
        [ProtoMember(6, DataFormat = DataFormat.FixedSize), DataMember(Name = "index")]
        public int Index { get; set; }
        [ProtoMember(7), DataMember(Name = "device_id")]
        public string Device_id { get; set; }
        [ProtoMember(8), DataMember(Name = "is_used_disk_id")]
        public bool Is_used_disk_id { get; set; }
        [ProtoMember(9), DataMember(Name = "can_read")]
        public bool Can_read { get; set; }
        /// <summary>
        /// The setter goes through System_type's notifying setter, so a decoded value that differs
        /// from the current one raises a System_type change.
        /// </summary>
        [ProtoMember(10, DataFormat = DataFormat.FixedSize), DataMember(Name = "system_type")]
        public int EnumSystemType
        {
            get { return (int)this.System_type; }
            set { this.System_type = (FileSystemType)value; }
        }
        private FileSystemType _system_type;
        public FileSystemType System_type
        {
            get
            {
                return _system_type;
            }
            set
            {
                if (_system_type != value)
                {
                    _system_type = value;
                    this.RaisePropertyChanged("System_type");
                }
            }
        }
        private string _mount_point;
        [ProtoMember(11), DataMember(Name = "mount_point")]
        public string Mount_point
        {
            get
            {
                return _mount_point;
            }
            set
            {
                if (_mount_point != value)
                {
                    _mount_point = value;
                    this.RaisePropertyChanged("Mount_point");
                }
            }
        }

        /// <summary>
        /// Total_size and Free_size are doubles while Disk_offset and Actual_size are longs; this
        /// class converts between none of them and does not check that Free_size stays within
        /// Total_size.
        /// </summary>
        private double _total_size;
        [ProtoMember(12, DataFormat = DataFormat.FixedSize), DataMember(Name = "total_size")]
        public double Total_size
        {
            get
            {
                return _total_size;
            }
            set
            {
                if (_total_size != value)
                {
                    _total_size = value;
                    this.RaisePropertyChanged("Total_size");
                }
            }
        }
        private double _free_size;
        [ProtoMember(13, DataFormat = DataFormat.FixedSize), DataMember(Name = "free_size")]
        public double Free_size
        {
            get
            {
                return _free_size;
            }
            set
            {
                if (_free_size != value)
                {
                    _free_size = value;
                    this.RaisePropertyChanged("Free_size");
                }
            }
        }

        private long _block_size;
        [ProtoMember(14, DataFormat = DataFormat.FixedSize), DataMember(Name = "block_size")]
        public long Block_size
        {
            get
            {
                return _block_size;
            }
            set
            {
                if (_block_size != value)
                {
                    _block_size = value;
                    this.RaisePropertyChanged("Block_size");
                }
            }
        }
        /// <summary>
        /// Bitlocker_status is read by IsSupportExtendWithoutSize, where Lock and Else rule out
        /// extension.
        /// </summary>
        [ProtoMember(15, DataFormat = DataFormat.FixedSize), DataMember(Name = "bitlocker_status")]
        public int EnumBitlockerStatus
        {
            get { return (int)this.Bitlocker_status; }
            set { this.Bitlocker_status = (BitLockerStatus)value; }
        }
        public BitLockerStatus Bitlocker_status { get; set; }
        [ProtoMember(16), DataMember(Name = "is_system_partition")]
        public bool Is_system_partition { get; set; }
        [ProtoMember(17), DataMember(Name = "is_set_vmemory")]
        public bool Is_set_Vmemory { get; set; }
        [ProtoMember(18), DataMember(Name = "boot_indicator")]
        public bool Boot_indicator { get; set; }

        /// <summary>
        /// Used_size is not serialized, and nothing in this class derives it from Total_size and
        /// Free_size; callers set it, and DeepCopyAsUnallocated sets it to 0.
        /// </summary>
        private double _used_size;
        [IgnoreDataMember]
        public double Used_size
        {
            get
            {
                return _used_size;
            }
            set
            {
                if (_used_size != value)
                {
                    _used_size = value;
                    this.RaisePropertyChanged("Used_size");
                }
            }
        }
        /// <summary>
        /// The owning disk is kept only in memory; both copy methods assign the source's OwerDisk
        /// value to the new instance as it is.
        /// </summary>
        [IgnoreDataMember]
        public DiskInfo OwerDisk { get; set; }
        /// <summary>
        /// Origin_partition_type is the input to GetNativePartitionType, which folds its many
        /// values into three native kinds.
        /// </summary>
        [ProtoMember(19, DataFormat = DataFormat.FixedSize), DataMember(Name = "origin_partition_type")]
        public int EnumOriginType {
            get { return (int)this.Origin_partition_type; }
            set { this.Origin_partition_type = (OriginPartitionType)value; }
        }

        public OriginPartitionType Origin_partition_type { get; set; }
        /// <summary>
        /// Nullable so that a missing compressed size stays distinct from zero;
        /// DeepCopyAsUnallocated resets it to null.
        /// </summary>
        [IgnoreDataMember]
        public double? Compress_size { get; set; }

        /// <summary>
        /// From here on the IgnoreDataMember properties hold view and operation state only; neither
        /// serializer writes them, and of these DeepCopy carries over only IsOverLimit, IsShow and
        /// NativePartitionIndex.
        /// </summary>
        private bool _isOverLimit;
        [IgnoreDataMember]
        public bool IsOverLimit
        {
            get
            {
                return _isOverLimit;
            }
            set
            {
                if (_isOverLimit != value)
                {
                    _isOverLimit = value;
                    this.RaisePropertyChanged("IsOverLimit");
                }
            }
        }
        private bool _isFullFormat;
        [IgnoreDataMember]
        public bool IsFullFormat
        {
            get
            {
                return _isFullFormat;
            }
            set
            {
                if (_isFullFormat != value)
                {
                    _isFullFormat = value;
                    this.RaisePropertyChanged("IsFullFormat");
                }
            }
        }
        private bool _isEnabled;
        [IgnoreDataMember]
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    this.RaisePropertyChanged("IsEnabled");
                }
            }
        }

        private bool _isCanExtend;
        [IgnoreDataMember]
        public bool IsCanExtend
        {
            get
            {
                return _isCanExtend;
            }
            set
            {
                if (_isCanExtend != value)
                {
                    _isCanExtend = value;
                    this.RaisePropertyChanged("IsCanExtend");
                }
            }
        }
        private bool _enableLeftSlide;
        [IgnoreDataMember]
        public bool EnableLeftSlide
        {
            get
            {
                return _enableLeftSlide;
            }
            set
            {
                if (_enableLeftSlide != value)
                {
                    _enableLeftSlide = value;
                    this.RaisePropertyChanged("EnableLeftSlide");
                }
            }
        }
        private bool _enableRightSlide;
        [IgnoreDataMember]
        public bool EnableRightSlide
        {
            get
            {
                return _enableRightSlide;
            }
            set
            {
                if (_enableRightSlide != value)
                {
                    _enableRightSlide = value;
                    this.RaisePropertyChanged("EnableRightSlide");
                }
            }
        }
        private bool _enableMiddleSlide;
        [IgnoreDataMember]
        public bool EnableMiddleSlide
        {
            get
            {
                return _enableMiddleSlide;
            }
            set
            {
                if (_enableMiddleSlide != value)
                {
                    _enableMiddleSlide = value;
                    this.RaisePropertyChanged("EnableMiddleSlide");
                }
            }
        }
        private double _frontSize;
        [IgnoreDataMember]
        public double FrontSize
        {
            get
            {
                return _frontSize;
            }
            set
            {
                if (_frontSize != value)
                {
                    _frontSize = value;
                    this.RaisePropertyChanged("FrontSize");
                }
            }
        }
        private double _backSize;
        [IgnoreDataMember]
        public double BackSize
        {
            get
            {
                return _backSize;
            }
            set
            {
                if (_backSize != value)
                {
                    _backSize = value;
                    this.RaisePropertyChanged("BackSize");
                }
            }
        }
        /// <summary>
        /// A plain auto-property that, unlike its neighbours, raises no change notification.
        /// </summary>
        [IgnoreDataMember]
        public bool IsRelated { get; set; }
        private bool _isSource;
        [IgnoreDataMember]
        public bool IsSource
        {
            get
            {
                return _isSource;
            }
            set
            {
                if (_isSource != value)
                {
                    _isSource = value;
                    this.RaisePropertyChanged("IsSource");
                }
            }
        }
        private bool _isTarget;
        [IgnoreDataMember]
        public bool IsTarget
        {
            get
            {
                return _isTarget;
            }
            set
            {
                if (_isTarget != value)
                {
                    _isTarget = value;
                    this.RaisePropertyChanged("IsTarget");
                }
            }
        }
        private bool _isChecked;
        [IgnoreDataMember]
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    this.RaisePropertyChanged("IsChecked");
                }
            }
        }
        /// <summary>
        /// Starts true, so a new partition is shown unless a caller hides it; DeepCopy preserves
        /// the current value while DeepCopyAsUnallocated leaves it at this default.
        /// </summary>
        private bool _isShow = true;
        [IgnoreDataMember]
        public bool IsShow
        {
            get
            {
                return _isShow;
            }
            set
            {
                if (_isShow != value)
                {
                    _isShow = value;
                    this.RaisePropertyChanged("IsShow");
                }
            }
        }

        private bool _isOriginalRestore;
        [IgnoreDataMember]
        public bool IsOriginalRestore
        {
            get
            {
                return _isOriginalRestore;
            }
            set
            {
                if (_isOriginalRestore != value)
                {
                    _isOriginalRestore = value;
                    this.RaisePropertyChanged("IsOriginalRestore");
                }
            }
        }

        private string _windowsVersion;
        [IgnoreDataMember]
        public string WindowsVersion
        {
            get
            {
                return _windowsVersion;
            }
            set
            {
                if (_windowsVersion != value)
                {
                    _windowsVersion = value;
                    this.RaisePropertyChanged("WindowsVersion");
                }
            }
        }

        private int _nativePartitionIndex;
        [IgnoreDataMember]
        public int NativePartitionIndex
        {
            get
            {
                return _nativePartitionIndex;
            }
            set
            {
                if (_nativePartitionIndex != value)
                {
                    _nativePartitionIndex = value;
                    this.RaisePropertyChanged("NativePartitionIndex");
                }
            }
        }

        /// <summary>
        /// Builds a new instance property by property. The constructor first assigns a new Guid,
        /// which the initializer then replaces with the source's Id, so the copy and the source
        /// share an Id and any lookup by Id matches both. Serialized data, Used_size,
        /// Compress_size, IsOverLimit, IsShow and NativePartitionIndex are copied. Flags such as
        /// IsChecked, IsEnabled, IsSource, IsTarget, the slide flags, FrontSize, BackSize,
        /// WindowsVersion and IsOriginalRestore fall back to their defaults on the copy.
        /// </summary>
        public PartitionInfo DeepCopy()
        {
            PartitionInfo partitionInfo = new PartitionInfo
            {
                Uuid = this.Uuid,
                Id = this.Id,
                OwerDisk = this.OwerDisk,
                Block_size = this.Block_size,
                System_type = this.System_type,
                Is_system_partition = this.Is_system_partition,
                Mount_point = this.Mount_point,
                Boot_indicator = this.Boot_indicator,
                Free_size = this.Free_size,
                Total_size = this.Total_size,
                Used_size = this.Used_size,
                Index = this.Index,
                Disk_offset = this.Disk_offset,
                Device_id = this.Device_id,
                Name = this.Name,
                Partition_type = this.Partition_type,
                Origin_partition_type = this.Origin_partition_type,
                Bitlocker_status = this.Bitlocker_status,
                Is_used_disk_id = this.Is_used_disk_id,
                Is_set_Vmemory = this.Is_set_Vmemory,
                Can_read = this.Can_read,
                IsOverLimit = this.IsOverLimit,
                Compress_size = this.Compress_size,
                Actual_size = this.Actual_size,
                IsShow = this.IsShow,
                NativePartitionIndex = this.NativePartitionIndex
            };
            return partitionInfo;
        }

        /// <summary>
        /// Produces a free-space entry covering the same extent: Disk_offset, Total_size and
        /// Actual_size are kept, as are Uuid, Is_used_disk_id and Can_read, and the copy gets a new
        /// Id. For a source with Total_size 500 and Free_size 200, the result has Free_size 500 and
        /// Used_size 0, with file system UNKNOWN, no name or device id, BitLocker None, Index 0 and
        /// Mount_point *:.
        /// </summary>
        public PartitionInfo DeepCopyAsUnallocated()
        {
            // Origin_partition_type is always PRIMARY, and NativePartitionIndex is read from
            // NativeHelper.PartitionIndex at the moment of the call rather than taken from the
            // source.
            PartitionInfo partitionInfo = new PartitionInfo
            {
                Uuid = this.Uuid,
                Id = Guid.NewGuid(),
                OwerDisk = this.OwerDisk,
                Block_size = 0,
                System_type = FileSystemType.UNKNOWN,
                Is_system_partition = false,
                Mount_point = "*:",
                Boot_indicator = false,
                Actual_size = this.Actual_size,
                Free_size = this.Total_size,
                Total_size = this.Total_size,
                Disk_offset = this.Disk_offset,
                Used_size = 0,
                Index = 0,
                Device_id = null,
                Name = null,
                Partition_type = PartitionType.Unallocated,
                Bitlocker_status = BitLockerStatus.None,
                Is_used_disk_id = this.Is_used_disk_id,
                Is_set_Vmemory = false,
                Can_read = this.Can_read,
                IsOverLimit = false,
                Compress_size = null,
                NativePartitionIndex= NativeHelper.PartitionIndex,
                Origin_partition_type =OriginPartitionType.PRIMARY
            };
            return partitionInfo;
        }

        /// <summary>
        /// Writes the backing field directly, so unlike the Total_size setter it raises no
        /// PropertyChanged and bound views are not told of the change.
        /// </summary>
        public void SetTotalSize(double value)
        {
            this._total_size = value;
        }

        /// <summary>
        /// Reports whether the running program's executable sits on this partition by comparing
        /// drive letters.
        /// </summary>
        public bool IsExistCurrentProcess()
        {
            // Only Normal partitions can qualify; every other partition type returns false at
            // once.
            if (this.Partition_type != PartitionType.Normal)
            {
                return false;
            }
            // Takes the first character of the entry assembly's path root; for an executable at
            // C:\Tools\app.exe the root is C:\ and str is C.
            var str = Path.GetPathRoot(Assembly.GetEntryAssembly().Location).Substring(0, 1);
            // The blank check runs first so Substring never sees an empty mount point. Only the
            // first character is compared and case is ignored, so Mount_point values c: and
            // C:\Data both match C.
            return !string.IsNullOrWhiteSpace(Mount_point) && Mount_point.Substring(0, 1).Equals(str, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Unallocated space can always take part in a merge. Any other partition needs NTFS or
        /// FAT32 and must not hold virtual memory, be the system partition, or be an ESP or MSR;
        /// OEM, WRE and Other types pass if their file system qualifies.
        /// </summary>
        public static bool IsSupportMerge(PartitionInfo part)
        {
            if (part.Partition_type == PartitionType.Unallocated)
            {
                return true;
            }
            if (!(part.System_type == FileSystemType.NTFS || part.System_type == FileSystemType.FAT32) || part.Is_set_Vmemory || part.Is_system_partition || part.Partition_type == PartitionType.ESP || part.Partition_type == PartitionType.MSR)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Stricter on type than IsSupportMerge: only Normal partitions qualify, so unallocated
        /// space is refused. The file system must be NTFS or FAT32 and the partition must not be
        /// the system partition; Is_set_Vmemory and Bitlocker_status are not consulted.
        /// </summary>
        public static bool IsSupportResize(PartitionInfo part)
        {
            if (part.Partition_type != PartitionType.Normal)
            {
                return false;
            }
            if (!(part.System_type == FileSystemType.NTFS || part.System_type == FileSystemType.FAT32) || part.Is_system_partition)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Unallocated space always qualifies; otherwise only a Normal NTFS or FAT32 partition
        /// whose Bitlocker_status is neither Lock nor Else. Unlike IsSupportResize, the system
        /// partition flag is not checked, so a system partition meeting these rules returns true.
        /// </summary>
        public static bool IsSupportExtendWithoutSize(PartitionInfo part)
        {
            if (part.Partition_type == PartitionType.Unallocated)
            {
                return true;
            }
            if (part.Partition_type != PartitionType.Normal)
            {
                return false;
            }
            if (!(part.System_type == FileSystemType.NTFS || part.System_type == FileSystemType.FAT32) || part.Bitlocker_status == BitLockerStatus.Lock || part.Bitlocker_status == BitLockerStatus.Else)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Folds the detailed origin kinds into three native kinds: EXTENDED alone becomes Extend;
        /// PRIMARY, PRIMARY_UNPARTITIONED and the four LDM values become Primary; LOGICAL and the
        /// five listed EXTENDED_ values become Logical. UNKNOWN and any value not listed map to
        /// UnKnown.
        /// </summary>
        public static NativePartitionType GetNativePartitionType(OriginPartitionType type)
        {
            switch (type)
            {
                case OriginPartitionType.UNKNOWN:
                    return NativePartitionType.UnKnown;                
                case OriginPartitionType.PRIMARY:
                case OriginPartitionType.PRIMARY_UNPARTITIONED:
                case OriginPartitionType.LDM_META:
                case OriginPartitionType.LDM_DATA:
                case OriginPartitionType.LDM_PARTITION:
                case OriginPartitionType.LDM_UNPARTITIONED:
                    return NativePartitionType.Primary;
                case OriginPartitionType.EXTENDED:
                    return NativePartitionType.Extend;
                case OriginPartitionType.LOGICAL:
                case OriginPartitionType.EXTENDED_UNPARTITIONED:
                case OriginPartitionType.EXTENDED_LDM_META:
                case OriginPartitionType.EXTENDED_LDM_DATA:
                case OriginPartitionType.EXTENDED_LDM_PARTITION:
                case OriginPartitionType.EXTENDED_LDM_UNPARTITIONED:
                    return NativePartitionType.Logical;
                default:
                    return NativePartitionType.UnKnown;
            }
        }
        /// <summary>
        /// Only ESP maps to EFI. Normal, MSR, Unallocated, OEM, WRE and Other all map to Data, so
        /// this mapping does not separate reserved or free space from data partitions; None and any
        /// unlisted value give UnKnown.
        /// </summary>
        public static NativePartitionExType GetNativePartitionExType(PartitionType type)
        {
            switch (type)
            {
                case PartitionType.None:
                    return NativePartitionExType.UnKnown;
                case PartitionType.ESP:
                    return NativePartitionExType.EFI;
                case PartitionType.Normal:
                case PartitionType.MSR:
                case PartitionType.Unallocated:
                case PartitionType.OEM:
                case PartitionType.WRE:
                case PartitionType.Other:
                    return NativePartitionExType.Data;
                default:
                    return NativePartitionExType.UnKnown;
            }
        }

    }
}
