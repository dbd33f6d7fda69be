using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using TS.Common.Enums;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 磁盘信息
    /// <para>Comes from the service as JSON (snake_case names below) and is sent back inside pipe
    /// messages and ScanParam. Enum fields travel as the plain ints of their Enum* twins.</para>
    /// </summary>
    [ProtoContract]
    public class DiskInfo : SelectedBindBase
    {
        #region 服务端数据
        [ProtoMember(1), DataMember(Name = "uuid")]
        public string Uuid { get; set; }
        [ProtoMember(2), DataMember(Name = "name")]
        public string Name { get; set; }
        [ProtoMember(3), DataMember(Name = "device_id")]
        public string Device_id { get; set; }
        [ProtoMember(4, DataFormat = DataFormat.FixedSize), DataMember(Name = "index")]
        public int Index { get; set; }
        /// <summary>
        /// 磁盘总大小（字节）
        /// </summary>
        [ProtoMember(5, DataFormat = DataFormat.FixedSize), DataMember(Name = "total_size")]
        public long Total_size { get; set; }
        /// <summary>
        /// 扇区大小（字节）
        /// </summary>
        [ProtoMember(6, DataFormat = DataFormat.FixedSize), DataMember(Name = "sector_size")]
        public int Sector_size { get; set; }
        [ProtoMember(7, DataFormat = DataFormat.FixedSize), DataMember(Name = "dpt_type")]
        public int EnumDptType
        {
            get { return (int)this.Dpt_type; }
            set { this.Dpt_type = (PartitionTableType)value; }
        }
        /// <summary>
        /// 分区表类型
        /// </summary>
        public PartitionTableType Dpt_type { get; set; }
        [ProtoMember(8, DataFormat = DataFormat.FixedSize), DataMember(Name = "disk_type")]
        public int EnumDiskType
        {
            get { return (int)this.Disk_type; }
            set { this.Disk_type = (DiskMediaType)value; }
        }
        /// <summary>
        /// 介质类型（HDD/SSD）
        /// </summary>
        public DiskMediaType Disk_type { get; set; }
        [ProtoMember(9, DataFormat = DataFormat.FixedSize), DataMember(Name = "bus_type")]
        public int EnumBusType
        {
            get { return (int)this.Bus_type; }
            set { this.Bus_type = (InterfaceType)value; }
        }
        /// <summary>
        /// 总线类型（USB、SD 等算作外接磁盘）
        /// </summary>
        public InterfaceType Bus_type { get; set; }
        [ProtoMember(10), DataMember(Name = "is_system_disk")]
        public bool Is_system_disk { get; set; }
        [ProtoMember(11), DataMember(Name = "is_dynamic")]
        public bool Is_dynamic { get; set; }
        [ProtoMember(12), DataMember(Name = "is_external")]
        public bool Is_external { get; set; }
        /// <summary>
        /// 磁盘是否联机可用；为 false 时分区操作先转去联机磁盘
        /// </summary>
        [ProtoMember(13), DataMember(Name = "is_migrate")]
        public bool Is_migrate { get; set; }
        /// <summary>
        /// MBR 磁盘签名
        /// </summary>
        [ProtoMember(14, DataFormat = DataFormat.FixedSize), DataMember(Name = "signature")]
        public uint Signature { get; set; }
        /// <summary>
        /// GPT 磁盘 GUID
        /// </summary>
        [ProtoMember(15), DataMember(Name = "guid")]
        public string Guid { get; set; }
        [ProtoMember(16), DataMember(Name = "vendor_name")]
        public string Vendor_name { get; set; }
        [ProtoMember(17), DataMember(Name = "serial_number")]
        public string Serial_number { get; set; }
        [ProtoMember(18), DataMember(Name = "product_name")]
        public string Product_name { get; set; }
        [ProtoMember(19, DataFormat = DataFormat.FixedSize), DataMember(Name = "boot_type")]
        public int Boot_type { get; set; }
        /// <summary>
        /// 分区（卷）数量，随分区列表一起更新
        /// </summary>
        [ProtoMember(20, DataFormat = DataFormat.FixedSize), DataMember(Name = "volume_number")]
        public int Volume_number { get; set; }

        private ObservableCollection<PartitionInfo> _partitions;
        /// <summary>
        /// 分区列表（按磁盘上的顺序，含未分配空间）
        /// </summary>
        [ProtoMember(21), DataMember(Name = "partitions")]
        public ObservableCollection<PartitionInfo> Partitions
        {
            get
            {
                return _partitions;
            }
            set
            {
                if (_partitions != value)
                {
                    _partitions = value;
                    this.RaisePropertyChanged("Partitions");
                }
            }
        }
        #endregion

        #region 本地数据
        /// <summary>
        /// 原生引擎使用的磁盘编号，在读取磁盘列表时分配
        /// </summary>
        [IgnoreDataMember]
        public int NativeDiskIndex { get; set; }
        /// <summary>
        /// 是否全部分区都启用了 BitLocker
        /// </summary>
        [IgnoreDataMember]
        public bool IsAllBitLocker { get; set; }
        /// <summary>
        /// 全部分区已用空间之和
        /// </summary>
        [IgnoreDataMember]
        public double Total_Used_Size { get; set; }

        /// <summary>
        /// Starts true, so a disk can be picked unless something disables it.
        /// </summary>
        private bool _isEnabled = true;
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
        private bool _isExpanded;
        /// <summary>
        /// 树形列表中是否展开分区
        /// </summary>
        [IgnoreDataMember]
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    this.RaisePropertyChanged("IsExpanded");
                }
            }
        }
        #endregion

        #region 复制
        /// <summary>
        /// Copies the disk together with its partitions. Each partition is copied with
        /// PartitionInfo.DeepCopy, so it keeps its Id, and then points back to the new disk. View
        /// state (IsSelected, IsEnabled) is not carried over.
        /// </summary>
        public DiskInfo DeepCopy()
        {
            DiskInfo diskInfo = this.CopyWithoutVolume();
            if (this.Partitions != null)
            {
                diskInfo.Partitions = new ObservableCollection<PartitionInfo>(this.Partitions.Select(p =>
                {
                    PartitionInfo partition = p.DeepCopy();
                    partition.OwerDisk = diskInfo;
                    return partition;
                }));
            }
            return diskInfo;
        }

        /// <summary>
        /// Copies the disk fields only; Partitions stays null, so a pipe message carries the disk
        /// without its volumes.
        /// </summary>
        public DiskInfo CopyWithoutVolume()
        {
            DiskInfo diskInfo = new DiskInfo
            {
                Uuid = this.Uuid,
                Name = this.Name,
                Device_id = this.Device_id,
                Index = this.Index,
                Total_size = this.Total_size,
                Sector_size = this.Sector_size,
                Dpt_type = this.Dpt_type,
                Disk_type = this.Disk_type,
                Bus_type = this.Bus_type,
                Is_system_disk = this.Is_system_disk,
                Is_dynamic = this.Is_dynamic,
                Is_external = this.Is_external,
                Is_migrate = this.Is_migrate,
                Signature = this.Signature,
                Guid = this.Guid,
                Vendor_name = this.Vendor_name,
                Serial_number = this.Serial_number,
                Product_name = this.Product_name,
                Boot_type = this.Boot_type,
                Volume_number = this.Volume_number,
                NativeDiskIndex = this.NativeDiskIndex,
                IsAllBitLocker = this.IsAllBitLocker,
                Total_Used_Size = this.Total_Used_Size
            };
            return diskInfo;
        }
        #endregion

        #region 扩展分区判断
        /// <summary>
        /// Finds the first partition of the disk that IsSupportAdjust(PartitionInfo) accepts. The
        /// result is false, with a null partition, when there is none.
        /// </summary>
        public static bool IsSupportAdjust(DiskInfo disk, out PartitionInfo partition)
        {
            partition = disk?.Partitions?.FirstOrDefault(p => IsSupportAdjust(p));
            return partition != null;
        }

        /// <summary>
        /// A partition can be extended when it is not unallocated space and it forms an
        /// extendable pair with a direct neighbour: both pass PartitionInfo.IsSupportExtendWithoutSize
        /// and one of the two is unallocated or has more than 300 MB free (IsAdjustPair).
        /// </summary>
        public static bool IsSupportAdjust(PartitionInfo partition)
        {
            ObservableCollection<PartitionInfo> partitions = partition?.OwerDisk?.Partitions;
            if (partitions == null || partition.Partition_type == PartitionType.Unallocated)
            {
                return false;
            }
            int index = partitions.IndexOf(partition);
            if (index < 0)
            {
                return false;
            }
            return (index > 0 && IsAdjustPair(partitions[index - 1], partition))
                || (index < partitions.Count - 1 && IsAdjustPair(partition, partitions[index + 1]));
        }

        /// <summary>
        /// The pair rule, shared with ExtendPartitionTaskVM, which marks the partitions of such
        /// pairs as ones the user may extend.
        /// </summary>
        internal static bool IsAdjustPair(PartitionInfo part, PartitionInfo nextpart)
        {
            return PartitionInfo.IsSupportExtendWithoutSize(part)
                && PartitionInfo.IsSupportExtendWithoutSize(nextpart)
                && (part.Partition_type == PartitionType.Unallocated || part.Free_size > 300 * 1024 * 1024
                    || nextpart.Partition_type == PartitionType.Unallocated || nextpart.Free_size > 300 * 1024 * 1024);
        }
        #endregion
    }
}
