/*
 * Holds one partition as a row in a bindable view: drive letter, offset, sizes, label, Windows
 * version, file system, partition type, original type and BitLocker state, plus checked and
 * enabled flags. Each setter compares with the stored value and raises a change notification only
 * when the value differs, so assigning the same value again stays silent.
 */
using TS.MvvmLight;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// PartitionManagerItem
    /// </summary>
    public class PartitionManagerItem : BindBase
    {
        /// <summary>
        /// A new item starts enabled and unchecked.
        /// </summary>
        private bool _isEnabled = true;
        private bool _isChecked;
        private string _driveLetter;
        private long _partOffset;
        private long _usedSize;
        private long _partSize;
        private string _partName;
        private string _windowsVersion;
        private FileSystemType _filesysType;
        /// <summary>
        /// A new item reports Unallocated until PartType is set; the other enum fields start at
        /// their enum's default value 0.
        /// </summary>
        private PartitionType _partType = PartitionType.Unallocated;
        private OriginPartitionType _originType;
        private bool _bitlockerStatus;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    RaisePropertyChanged(nameof(IsChecked));
                }
            }
        }

        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // Enabled and checked are independent: disabling an item leaves IsChecked as it
                // was.
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }

        /// <summary>
        /// 盘符
        /// </summary>
        public string DriveLetter
        {
            get => _driveLetter;
            set
            {
                // String comparison is by content, so assigning an equal letter held in a new
                // string instance raises nothing.
                if (_driveLetter != value)
                {
                    _driveLetter = value;
                    RaisePropertyChanged(nameof(DriveLetter));
                }
            }
        }

        /// <summary>
        /// 所在磁盘偏移值
        /// </summary>
        public long PartOffset
        {
            get => _partOffset;
            set
            {
                // Offset and sizes are whole numbers with no unit conversion in this class.
                // UsedSize and PartSize are set independently, and nothing here keeps UsedSize at
                // or below PartSize.
                if (_partOffset != value)
                {
                    _partOffset = value;
                    RaisePropertyChanged(nameof(PartOffset));
                }
            }
        }

        /// <summary>
        /// 已经使用空间
        /// </summary>
        public long UsedSize
        {
            get => _usedSize;
            set
            {
                if (_usedSize != value)
                {
                    _usedSize = value;
                    RaisePropertyChanged(nameof(UsedSize));
                }
            }
        }

        /// <summary>
        /// 分区大小
        /// </summary>
        public long PartSize
        {
            get => _partSize;
            set
            {
                if (_partSize != value)
                {
                    _partSize = value;
                    RaisePropertyChanged(nameof(PartSize));
                }
            }
        }

        /// <summary>
        /// 卷标
        /// </summary>
        public string PartName
        {
            get => _partName;
            set
            {
                if (_partName != value)
                {
                    _partName = value;
                    RaisePropertyChanged(nameof(PartName));
                }
            }
        }

        /// <summary>
        /// 系统版本
        /// </summary>
        public string WindowsVersion
        {
            get => _windowsVersion;
            set
            {
                if (_windowsVersion != value)
                {
                    _windowsVersion = value;
                    RaisePropertyChanged(nameof(WindowsVersion));
                }
            }
        }

        /// <summary>
        /// 文件系统
        /// </summary>
        public FileSystemType FilesysType
        {
            get => _filesysType;
            set
            {
                if (_filesysType != value)
                {
                    _filesysType = value;
                    RaisePropertyChanged(nameof(FilesysType));
                }
            }
        }

        /// <summary>
        /// 分区类型
        /// </summary>
        public PartitionType PartType
        {
            get => _partType;
            set
            {
                // Because the default is Unallocated, assigning Unallocated to a new item raises
                // nothing, while the first assignment of any other type notifies.
                if(_partType != value)
                {
                    _partType = value;
                    RaisePropertyChanged(nameof(PartType));
                }
            }
        }

        /// <summary>
        /// 源分区真实类型
        /// </summary>
        public OriginPartitionType OriginType
        {
            get => _originType;
            set
            {
                if (_originType != value)
                {
                    _originType = value;
                    RaisePropertyChanged(nameof(OriginType));
                }
            }
        }

        /// <summary>
        /// Bitlocker加密状态
        /// </summary>
        public bool BitlockerStatus
        {
            get => _bitlockerStatus;
            set
            {
                // BitLocker state is a single flag, so it can only say whether encryption is
                // reported or not.
                if (_bitlockerStatus != value)
                {
                    _bitlockerStatus = value;
                    RaisePropertyChanged(nameof(BitlockerStatus));
                }
            }
        }
    }
}
