/*
 * A bindable disk-level entry that owns a collection of PartitionManagerItem children and exposes
 * check, enable and expand state for a view. Every setter compares against the backing field and
 * calls RaisePropertyChanged with the property's name only when the value differs, so assigning
 * the same value twice raises at most one notification. The name strings must match the property
 * names exactly, because nothing ties the string to the property at compile time.
 */
using System.Collections.ObjectModel;
using TS.MvvmLight;
using WindowsPartitionManager.Helper;

namespace WindowsPartitionManager.Models
{
    public class DiskPartitionManagerItem : BindBase
    {
        /// <summary>
        /// Nullable, so it can hold null as a third state besides true and false; it starts as
        /// false.
        /// </summary>
        private bool? _isChecked = false;
        public bool? IsChecked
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
        /// Starts true, as IsExpanded below does, so a new item is enabled and expanded until a
        /// caller changes it.
        /// </summary>
        private bool _isEnabled = true;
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
        private bool _isExpanded = true;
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
        private int _diskIndex;
        public int DiskIndex
        {
            get
            {
                return _diskIndex;
            }
            set
            {
                if (_diskIndex != value)
                {
                    _diskIndex = value;
                    this.RaisePropertyChanged("DiskIndex");
                }
            }
        }
        /// <summary>
        /// A new item assumes GPT until a caller assigns the disk's actual partition table type.
        /// </summary>
        private PartitionTableType _dptType= PartitionTableType.GPT;
        public PartitionTableType DptType
        {
            get
            {
                return _dptType;
            }
            set
            {
                if(_dptType!= value)
                {
                    _dptType = value;
                    this.RaisePropertyChanged("DptType");
                }
            }
        }
        /// <summary>
        /// Stored as a raw long with no unit conversion or range check, so zero or negative values
        /// pass through unchanged.
        /// </summary>
        private long _diskSize;
        public long DiskSize
        {
            get
            {
                return _diskSize;
            }
            set
            {
                if (_diskSize != value)
                {
                    _diskSize = value;
                    this.RaisePropertyChanged("DiskSize");
                }
            }
        }
        private string _diskName;
        public string DiskName
        {
            get
            {
                return _diskName;
            }
            set
            {
                if (_diskName != value)
                {
                    _diskName = value;
                    this.RaisePropertyChanged("DiskName");
                }
            }
        }
        private string _diskMD5;
        public string DiskMD5
        {
            get
            {
                return _diskMD5;
            }
            set
            {
                if (_diskMD5 != value)
                {
                    _diskMD5 = value;
                    this.RaisePropertyChanged("DiskMD5");
                }
            }
        }
        /// <summary>
        /// Starts as an empty collection rather than null, so callers can add partitions at once.
        /// Adding or removing items raises the collection's own change events, and only replacing
        /// the whole collection goes through the setter and raises PropertyChanged.
        /// </summary>
        private ObservableCollection<PartitionManagerItem> partitionManagerItems = new ObservableCollection<PartitionManagerItem>();
        public ObservableCollection<PartitionManagerItem> PartitionManagerItems
        {
            get
            {
                return partitionManagerItems;
            }
            set
            {
                if(partitionManagerItems!= value)
                {
                    partitionManagerItems = value;
                    this.RaisePropertyChanged("PartitionManagerItems");
                }
            }
        }
    }
}
