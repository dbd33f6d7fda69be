/*
 * Describes one volume both as a protobuf-net contract numbered 1 to 21 and as a data contract
 * with snake_case names, plus in-memory flags marked IgnoreDataMember. Enum fields are serialized
 * through int wrapper properties that cast to and from plain enum auto-properties, and the disk
 * offset and three sizes are unsigned 64-bit values written in fixed-size form. The properties
 * with backing fields raise PropertyChanged only when the value changes. Copy produces a duplicate
 * that, unlike PartitionInfo.DeepCopy, also keeps the check, enable and selection state.
 */
using System;
using System.Runtime.Serialization;
using WindowsPartitionManager.Helper;
using ProtoBuf;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// The tag layout is separate from PartitionInfo's: disk_offset is tag 8 here but tag 3 there,
    /// and most shared names sit at different numbers.
    /// </summary>
    [ProtoContract]
    public class Volume : SelectedBindBase
    {
        [ProtoMember(1), DataMember(Name = "uuid")]
        public string Uuid { get; set; }
        [ProtoMember(2), DataMember(Name = "device_id")]
        public string Device_id { get; set; }
        [ProtoMember(3), DataMember(Name = "is_used_disk_id")]
        public bool Is_used_disk_id { get; set; }
        [ProtoMember(4), DataMember(Name = "can_read")]
        public bool Can_read { get; set; }
        /// <summary>
        /// Like every Enum* wrapper here, the setter casts any int into the enum, so a number with
        /// no named member is stored as it is rather than rejected.
        /// </summary>
        [ProtoMember(5, DataFormat = DataFormat.FixedSize), DataMember(Name = "filesystem_type")]
        public int EnumSystemType
        {
            get { return (int)this.Filesystem_type; }
            set { this.Filesystem_type = (FileSystemType)value; }
        }
        public FileSystemType Filesystem_type { get; set; }
        [ProtoMember(6), DataMember(Name = "name")]
        public string Name { get; set; }
        [ProtoMember(7, DataFormat = DataFormat.FixedSize), DataMember(Name = "index")]
        public int Index { get; set; }
        /// <summary>
        /// Declared ulong here, where PartitionInfo uses long for the same disk_offset name; this
        /// class converts between neither.
        /// </summary>
        [ProtoMember(8, DataFormat = DataFormat.FixedSize), DataMember(Name = "disk_offset")]
        public ulong Disk_offset { get; set; }
        /// <summary>
        /// Among the serialized properties only Mount_point and the three sizes below raise
        /// PropertyChanged; the rest are plain auto-properties.
        /// </summary>
        private string _mount_point;
        [ProtoMember(9), DataMember(Name = "mount_point")]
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
        /// Nothing here checks that Free_size stays within Total_size or that Block_size is
        /// non-zero.
        /// </summary>
        private ulong _total_size;
        [ProtoMember(10, DataFormat = DataFormat.FixedSize), DataMember(Name = "total_size")]
        public ulong Total_size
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
        private ulong _free_size;
        [ProtoMember(11, DataFormat = DataFormat.FixedSize), DataMember(Name = "free_size")]
        public ulong Free_size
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
        private ulong _block_size;
        [ProtoMember(12, DataFormat = DataFormat.FixedSize), DataMember(Name = "block_size")]
        public ulong Block_size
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
        [ProtoMember(13, DataFormat = DataFormat.FixedSize), DataMember(Name = "bitlocker_status")]
        public int EnumBitLockerStatus
        {
            get { return (int)this.Bitlocker_status; }
            set { this.Bitlocker_status = (BitLockerStatus)value; }
        }
        public BitLockerStatus Bitlocker_status { get; set; }
        [ProtoMember(14), DataMember(Name = "is_system_partition")]
        public bool Is_system_partition { get; set; }
        [ProtoMember(15), DataMember(Name = "is_lost_partition")]
        public bool Is_lost_partition { get; set; }
        /// <summary>
        /// Spelled with a lower-case v here and Is_set_Vmemory in PartitionInfo, though both map to
        /// the data member name is_set_vmemory.
        /// </summary>
        [ProtoMember(16), DataMember(Name = "is_set_vmemory")]
        public bool Is_set_vmemory { get; set; }
        /// <summary>
        /// Serialized with the volume itself, so a decoded volume identifies its disk by index
        /// rather than by an object reference.
        /// </summary>
        [ProtoMember(17, DataFormat = DataFormat.FixedSize), DataMember(Name = "disk_index")]
        public int Disk_index { get; set; }
        [ProtoMember(18), DataMember(Name = "is_external")]
        public bool Is_external { get; set; }
        [ProtoMember(19, DataFormat = DataFormat.FixedSize), DataMember(Name = "disk_type")]
        public int EnumDiskType
        {
            get { return (int)this.Disk_type; }
            set { this.Disk_type = (DiskMediaType)value; }
        }
        public DiskMediaType Disk_type { get; set; }
        [ProtoMember(20, DataFormat = DataFormat.FixedSize), DataMember(Name = "device_type")]
        public int EnumDiskDeviceType
        {
            get { return (int)this.Device_type; }
            set { this.Device_type = (DeviceType)value; }
        }
        public DeviceType Device_type { get; set; }
        /// <summary>
        /// Carries Partition_type, the same PartitionType enum that PartitionInfo uses.
        /// </summary>
        [ProtoMember(21, DataFormat = DataFormat.FixedSize), DataMember(Name = "partition_type")]
        public int EnumVoumeType
        {
            get { return (int)this.Partition_type; }
            set { this.Partition_type = (PartitionType)value; }
        }
        public PartitionType Partition_type { get; set; }

        /// <summary>
        /// A double, unlike the ulong sizes above, and part of neither contract; only Copy carries
        /// it to another instance.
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
        /// A plain bool here, unlike the nullable IsChecked on the disk-level item.
        /// </summary>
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
        /// Starts true, so a new volume is enabled until a caller disables it.
        /// </summary>
        private bool _isEnabled=true;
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
        /// <summary>
        /// IsExist and IsHealthy start false and are changed only by callers outside this class.
        /// </summary>
        private bool _isExist;
        [IgnoreDataMember]
        public bool IsExist
        {
            get
            {
                return _isExist;
            }
            set
            {
                if (_isExist != value)
                {
                    _isExist = value;
                    this.RaisePropertyChanged("IsExist");
                }
            }
        }
        private bool _isHealthy;
        [IgnoreDataMember]
        public bool IsHealthy
        {
            get
            {
                return _isHealthy;
            }
            set
            {
                if (_isHealthy != value)
                {
                    _isHealthy = value;
                    this.RaisePropertyChanged("IsHealthy");
                }
            }
        }
        /// <summary>
        /// IsMainPartition defaults to true, and Copy carries it over. A copy of a volume
        /// marked false stays false.
        /// </summary>
        private bool _isMainPartition = true;
        [IgnoreDataMember]
        public bool IsMainPartition
        {
            get
            {
                return _isMainPartition;
            }
            set
            {
                if (_isMainPartition != value)
                {
                    _isMainPartition = value;
                    this.RaisePropertyChanged("IsMainPartition");
                }
            }
        }

       
        /// <summary>
        /// Builds a duplicate by assigning every property declared in this class plus the inherited
        /// IsSelected. The initializer runs on a fresh Volume whose IsEnabled and IsMainPartition
        /// already default to true, so copying true into them raises no notification, while copying
        /// false raises one on the new instance. Inherited members other than IsSelected are not
        /// copied here.
        /// </summary>
        public Volume Copy()
        {
            Volume volume = new Volume
            {
                Uuid = this.Uuid,
                Bitlocker_status = this.Bitlocker_status,
                Block_size = this.Block_size,
                Mount_point = this.Mount_point,
                Can_read = this.Can_read,
                Device_id = this.Device_id,
                Device_type = this.Device_type,
                Disk_index = this.Disk_index,
                Disk_offset = this.Disk_offset,
                Disk_type = this.Disk_type,
                Filesystem_type = this.Filesystem_type,
                Free_size = this.Free_size,
                Index = this.Index,
                IsChecked = this.IsChecked,
                IsEnabled = this.IsEnabled,
                IsExist = this.IsExist,
                IsHealthy = this.IsHealthy,
                IsSelected = this.IsSelected,
                Is_external = this.Is_external,
                Is_lost_partition = this.Is_lost_partition,
                Is_set_vmemory = this.Is_set_vmemory,
                Is_system_partition = this.Is_system_partition,
                Is_used_disk_id = this.Is_used_disk_id,
                IsMainPartition = this.IsMainPartition,
                Name = this.Name,
                Partition_type = this.Partition_type,
                Total_size = this.Total_size,
                Used_size = this.Used_size
            };
            return volume;
        }
    }
}
