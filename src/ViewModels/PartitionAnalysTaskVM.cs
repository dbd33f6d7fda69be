/*
 * Provides the view model for a disk and partition analysis screen: it lists disks, shows
 * S.M.A.R.T data for the chosen disk, and draws a cluster-usage map for the chosen partition. The
 * constructor builds the disk list from the named-pipe client, removes disks that have no
 * S.M.A.R.T record, picks a starting disk and partition, and runs the first analysis. Selection
 * commands then update the disk, partition and S.M.A.R.T display. Only a partition change runs a
 * new analysis. The mouse commands share _dicClusterInfo, which PartAnalysInit fills, and
 * _itemsControl and _toolTip, which OnSetFocus must store before OnMouseMove can show per-column
 * cluster details.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.ViewModels
{
    /// <summary>
    /// Selection state is split between the SelectDisk and SelectPartition properties and the
    /// IsSelected flags on the model objects. Each handler sets the new item's flag and clears only
    /// the previous item of the same kind.
    /// </summary>
    public class PartitionAnalysTaskVM:TaskVMBase
    {
        #region 分区分析
        /// <summary>
        ///   总簇
        /// </summary>
        private long totalClusters;

        /// <summary>
        /// toolTip
        /// </summary>
        private ToolTip _toolTip;

        /// <summary>
        /// ItemsControl对象
        /// </summary>
        private ItemsControl _itemsControl;

        /// <summary>
        /// 簇集合
        /// </summary>
        private Dictionary<int, ClusterAreaInfo> _dicClusterInfo = new Dictionary<int, ClusterAreaInfo>();

        /// <summary>
        /// 是否是第一次toolTIp鼠标浮动事件
        /// </summary>
        private bool _isFirst = true;

        /// <summary>
        /// 图上鼠标位置
        /// </summary>
        private Point _toolTipPoint;

        //是否显示磁盘发生变化
        private bool _isShow = true;
        

        /// <summary>
        ///  已使用
        /// </summary>
        private long usedClusters;

        /// <summary>
        /// 文件路径
        /// </summary>
        private ObservableCollection<Path> pathCollection;

        /// <summary>
        /// toolTip内容
        /// </summary>
        private string toolTipContent;

        /// <summary>
        /// toolTip是否打开
        /// </summary>
        private bool isToolTipOpen;

        /// <summary>
        /// 是否是分区分析 true为启动分区分析标签
        /// </summary>
        private bool _isPartAnalys;
        /// <summary>
        /// Each command getter builds a new DelegateCommand around its handler on every access, so
        /// no command instance is cached or shared.
        /// </summary>
        public DelegateCommand<System.Windows.Input.MouseEventArgs> ExecuteMouseMove
        {
            get { return new DelegateCommand<System.Windows.Input.MouseEventArgs>(OnMouseMove); }
        }

        public DelegateCommand ExecuteMouseLeave
        {
            get { return new DelegateCommand(OnMouseLeave); }
        }

        /// <summary>
        /// 是否打开tootip
        /// </summary>
        private bool _isOpen;
        #endregion

        /// <summary>
        /// Rebuilt by ConverterSmartInfo whenever the constructor or SelectDiskChanged picks a
        /// disk.
        /// </summary>
        private ShowSmartInfo showSmartInfo;
        private DiskInfo selectDisk;       
        public DelegateCommand<object> ExecuteSetFocus
        {
            get { return new DelegateCommand<object>(OnSetFocus); }
        }
        public DelegateCommand<Object> ExcuteSelectDiskChanged
        {
            get { return new DelegateCommand<object>(SelectDiskChanged); }
        }
        public DelegateCommand<Object> ExcuteSelectPartitionChanged
        {
            get { return new DelegateCommand<object>(SelectPartitionChanged); }
        }
        public DelegateCommand ExecuteRefreshDisk
        {
            get { return new DelegateCommand(OnRefresh); }

        }
        public DelegateCommand ExcuteCheckDiskOrPartition
        {
            get { return new DelegateCommand(OnCheckDiskOrPartition); }
        }
        private PartitionInfo selectPartition;
        private DiskInfo analysSelectDisk;
        private ObservableCollection<DiskInfo> diskInfoCollection;

        public long TotalClusters
        {
            get { return totalClusters; }
            set
            {
                totalClusters = value;
                RaisePropertyChanged("TotalClusters");
            }
        }
        public long UsedClusters
        {
            get
            {
                return usedClusters;
            }
            set
            {
                usedClusters = value;
                RaisePropertyChanged("UsedClusters");
            }
        }
        public ObservableCollection<Path> PathCollection
        {
            get { return pathCollection; }
            set
            {
                pathCollection = value;
                RaisePropertyChanged("PathCollection");
            }
        }
        

        public string ToolTipContent
        {
            get
            {
                return toolTipContent;
            }
            set
            {
                toolTipContent = value;
                RaisePropertyChanged("ToolTipContent");

            }
        }
        public bool IsToolTipOpen
        {
            get { return isToolTipOpen; }
            set
            {
                isToolTipOpen = value;
                RaisePropertyChanged("IsToolTipOpen");
            }
        }
        public bool IsPartAnalys
        {

            get
            {
                return _isPartAnalys;
            }

            set
            {
                _isPartAnalys = value;
                RaisePropertyChanged("IsPartAnalys");
            }
        }
        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }

            set
            {
                _isOpen = value;
                RaisePropertyChanged("IsOpen");
            }
        }
        /// <summary>
        /// SMART信息
        /// </summary>
        public ShowSmartInfo ShowSmartInfo
        {
            get { return showSmartInfo; }
            set
            {
                if (showSmartInfo != value)
                {
                    showSmartInfo = value;
                    RaisePropertyChanged("ShowSmartInfo");
                }
            }
        }
        /// <summary>
        /// 选择磁盘
        /// </summary>
        public DiskInfo SelectDisk
        {
            get { return selectDisk; }
            set
            {
                if (selectDisk != value)
                {
                    selectDisk = value;
                    RaisePropertyChanged("SelectDisk");
                }

            }
        }
        /// <summary>
        /// 分析选择的磁盘
        /// </summary>
        public DiskInfo AnalysSelectDisk
        {
            get { return analysSelectDisk; }
            set
            {
                if (analysSelectDisk != value)
                {
                    analysSelectDisk = value;
                    RaisePropertyChanged("AnalysSelectDisk");
                }

            }
        }
        /// <summary>
        /// 选择分区
        /// </summary>
        public PartitionInfo SelectPartition
        {
            get { return selectPartition; }
            set
            {
                if (selectPartition != value)
                {
                    selectPartition = value;
                    RaisePropertyChanged("SelectPartition");
                }
            }
        }
        /// <summary>
        /// 磁盘信息集合
        /// </summary>
        public ObservableCollection<DiskInfo> DiskInfoCollection
        {

            get { return diskInfoCollection; }
            set
            {
                if (diskInfoCollection != value)
                {
                    diskInfoCollection = value;
                    RaisePropertyChanged("DiskInfoCollection");
                }
            }

        }
        public PartitionAnalysTaskVM(PartitionInfo partitionInfo)
            : base()
        {
            diskInfoCollection = new ObservableCollection<DiskInfo>();
            // Only SSD and HDD media are kept. Any other disk type from the pipe client is dropped
            // before partitions are examined.
            DiskInfoCollection = new ObservableCollection<DiskInfo>((NamedPipeClient.Instance.DiskInfos.Where(s => s.Disk_type == DiskMediaType.SSD || s.Disk_type == DiskMediaType.HDD).ToList()));
            if (diskInfoCollection?.Any() == true)
            {
                foreach (var item in diskInfoCollection)
                {
                    // Replaces each disk's partition list with a copy that has no unallocated
                    // entries, so later selection and drive-letter code never sees free space.
                    item.Partitions = new ObservableCollection<PartitionInfo>(item.Partitions.Where(s => s.Partition_type != PartitionType.Unallocated));
                    foreach (var pitem in item.Partitions)
                    {
                        // A partition can be chosen for analysis only if it is NTFS, FAT32 or
                        // exFAT and has no BitLocker status. For example, an NTFS volume with
                        // BitLocker active stays disabled.
                        pitem.IsEnabled=(pitem.System_type == FileSystemType.NTFS ||pitem.System_type==FileSystemType.FAT32 || pitem.System_type == FileSystemType.exFAT) && pitem.Bitlocker_status == BitLockerStatus.None;
                    }
                }
                
                // If no S.M.A.R.T data is loaded, the fallback empty list removes every disk from
                // the collection, and the selection block below is skipped.
                IEnumerable<int> listIndexs = SmartInfoHelper.Instance?.SmartInfos?.Select(t => t.Index) ?? new List<int>();
                DiskInfoCollection =  new ObservableCollection<DiskInfo>(DiskInfoCollection.Where(s => listIndexs.Contains(s.Index) ));
            }
            if (partitionInfo != null)
            {
                if (DiskInfoCollection?.Any() == true)
                {
                    // The starting disk is matched by index against the disk that owns the
                    // partition passed in. It stays null if that disk was filtered out.
                    SelectDisk = diskInfoCollection.FirstOrDefault(s => s.Index == partitionInfo.OwerDisk.Index);
                    if (SelectDisk != null)
                    {
                        SelectDisk.IsSelected = true;
                    }
                    // Prefers the passed-in partition when it is enabled, and otherwise takes the
                    // first enabled partition on the same disk.
                    SelectPartition = SelectDisk?.Partitions?.FirstOrDefault(s => s.Device_id == partitionInfo.Device_id && s.IsEnabled) ?? SelectDisk?.Partitions?.FirstOrDefault(s=>s.IsEnabled);
                    if (SelectPartition == null)
                    {
                        // The last fallback is the system partition of the system disk, which may
                        // be on a different disk than SelectDisk and may itself be disabled.
                        SelectPartition = diskInfoCollection?.FirstOrDefault(s => s.Is_system_disk)?.Partitions?.FirstOrDefault(s => s.Is_system_partition);
                    }

                    if (SelectPartition != null) SelectPartition.IsSelected = true;
                    ShowSmartInfo = ConverterSmartInfo(SmartInfoHelper.Instance.SmartInfos?.FirstOrDefault(s => s.Index == SelectDisk?.Index));
                    // Drive letters are the mount points without "*:" and with colons removed. For
                    // example, "C:" and "D:" give "C,D". With no selected disk the result is an
                    // empty string.
                    ShowSmartInfo.DriveLetter = string.Join(",", SelectDisk?.Partitions?.Where(s => s.Mount_point != "*:").Select(p => p.Mount_point.Replace(":", "")) ?? Enumerable.Empty<string>()); 
                }
            }
            // Runs even when no partition was chosen, because PartAnalysInit does nothing for
            // null.
            PartAnalysInit(SelectPartition);
        }
        private void OnRefresh()
        {
            // The locator is read from application resources. The flag set on the last partition
            // manager is consumed elsewhere, after the RefreshDisk message is broadcast with
            // itself as the token.
            ViewModelLocator locator = System.Windows.Application.Current.Resources["Locator"] as ViewModelLocator;
            if (locator.LastPartitionManager!= null)
            {
                locator.LastPartitionManager._isNeedCreateAnalys = true;
            }
            Messenger.Default.Send<Models.MsgType>(Models.MsgType.RefreshDisk, Models.MsgType.RefreshDisk);
        }

        /// <summary>
        /// SmartInfo信息转ShowSmartInfo
        /// </summary>
        /// <param name="smartInfo"></param>
        /// <returns></returns>
        private ShowSmartInfo ConverterSmartInfo(SmartInfo smartInfo)
        {
            // A disk without a S.M.A.R.T record still gets an empty display object, so callers can
            // set DriveLetter on the result without a null check.
            if (smartInfo == null)
            {
                return new ShowSmartInfo();
            }
            // Missing temperature, power-cycle or power-on values fall back to 0 instead of
            // throwing.
            var jsonSmartInfo = new ShowSmartInfo()
            {
                Tempreture = smartInfo?.Temperature?.Current ?? 0,
                PowerCount = smartInfo?.Power_cycle_count ?? 0,
                PowerTimeOnHours = smartInfo?.Power_on_time?.Hours ?? 0,
                SupportFeatures = "S.M.A.R.T"
            };
            
            if (smartInfo.Nvme_smart_health_information_log != null)
            {
                foreach (KeyValuePair<string, Object> item in smartInfo.Nvme_smart_health_information_log)
                {
                    if (item.Key == "percentage_used")
                    {
                        // Health status is the complement of the wear percentage. For example, a
                        // "percentage_used" of 7 gives a Status of 93.
                        jsonSmartInfo.Status =
                            100 - SizeStringHelper.ObjectToInt(item.Value);
                    }
                    // Every NVMe log entry becomes an attribute marked Good. For a string value,
                    // only its digits are kept before parsing, so "1,234" becomes 1234.
                    jsonSmartInfo.ShowAttributeCollection.Add(new ShowAttribute()
                    {
                        AttributesName = item.Key,
                        AttributeStatus = AttributeStatus.Good,
                        OriginValue = item.Value is string ? SizeStringHelper.ObjectToDouble(new string(item.Value.ToString().Where(char.IsDigit)
                                                  .ToArray())) : SizeStringHelper.ObjectToDouble(item.Value)
                    });
                }
            }
            
            // ATA attributes are read the same way. The two LBA totals come from the raw string
            // form, while all other values come from the raw value.
            if (smartInfo?.Ata_smart_attributes?.Table?.Any() == true)
            {
                foreach (var item in smartInfo.Ata_smart_attributes.Table)
                {
                    if (item.Name == "percentage_used")
                    {
                        jsonSmartInfo.Status =
                            100 - SizeStringHelper.ObjectToInt(item.Raw.Value); 
                    }

                    if (item.Name == "Total_LBAs_Written")
                    {
                        jsonSmartInfo.TotalWriteData = SizeStringHelper.ObjectToDouble(item.Raw.String);
                    }

                    if (item.Name == "Total_LBAs_Read")
                    {
                        jsonSmartInfo.TotalReadData = SizeStringHelper.ObjectToDouble(item.Raw.String);
                    }

                    jsonSmartInfo.ShowAttributeCollection.Add(new ShowAttribute()
                    {
                        AttributesName = item.Name,
                        AttributeStatus = AttributeStatus.Good,
                        WorstValue = item.Worst,
                        OriginValue = SizeStringHelper.ObjectToDouble(item.Raw.Value)
                    });
                }

                // The read share is computed only when both totals are at least 1048576, so small
                // or missing counters leave ReadAndWriteRate unset.
                if (jsonSmartInfo.TotalReadData >= 1048576d && jsonSmartInfo.TotalWriteData >= 1048576d)
                {
                    // Gives the read percentage of all traffic. For example, 3,000,000 read and
                    // 1,000,000 written gives 3/4 × 100 = 75. A result above 99 is clamped to 99.
                    jsonSmartInfo.ReadAndWriteRate = SizeStringHelper.ObjectToInt(SizeStringHelper.ObjectToDouble(jsonSmartInfo.TotalReadData) / SizeStringHelper.ObjectToDouble(jsonSmartInfo.TotalReadData + jsonSmartInfo.TotalWriteData) * 100);
                    if (jsonSmartInfo.ReadAndWriteRate > 99)
                    {
                        jsonSmartInfo.ReadAndWriteRate = 99;
                    }
                }
            }
            return jsonSmartInfo;
        }

        private void PartAnalysInit(PartitionInfo partitionInfo)
        {
            if (partitionInfo!=null)
            {
                partitionInfo.IsSelected=true;
        
                // The request carries the partition's file system and device id with a fixed
                // Block_count of 704. The pipe call is synchronous, so the caller waits for the
                // result.
                var partitionAnalysMsg = new PartitionAnalysMsg() { filesystem_type = partitionInfo.System_type, Volume_id = partitionInfo.Device_id, Block_count = 704 };
                var result = NamedPipeClient.Instance.PartitionAnalys(partitionAnalysMsg);
                // An empty or failed result leaves the previous map, totals and cluster dictionary
                // as they were.
                if (result?.Data?.Data_info?.Any() == true)
                {
                    // Entries are keyed by their position in the result, 0 to n-1. OnMouseMove
                    // looks them up by the integer X coordinate of the mouse, so entry i belongs
                    // to horizontal column i of the drawn map.
                    _dicClusterInfo = new Dictionary<int, ClusterAreaInfo>();
                    int i = 0;
                    foreach (var item in result.Data.Data_info)
                    {
                        _dicClusterInfo.Add(i, item);
                        i++;
                    }

                    // The drawn paths and the dictionary come from the same Data_info list, so
                    // their order stays the same.
                    PathCollection = PartitionAnalysHelper.StreamGeometryDraw(result.Data.Data_info);
                    TotalClusters = result.Data.Total_clusters;
                    UsedClusters = result.Data.Used_clusters;
                }
            }
        }
        public void SelectDiskChanged(Object sender)
        {
            if (sender is DiskInfo disk)
            {
                // S.M.A.R.T data and drive letters are refreshed for the clicked disk. No
                // partition analysis runs here, so the map keeps showing the earlier partition
                // until SelectPartitionChanged is invoked.
                ShowSmartInfo = ConverterSmartInfo(SmartInfoHelper.Instance.SmartInfos?.FirstOrDefault(s => s.Index == disk.Index));
                ShowSmartInfo.DriveLetter = string.Join(",", disk.Partitions.Where(s => s.Mount_point != "*:").Select(p => p.Mount_point.Replace(":", "")));
                disk.IsSelected = true;
                // The new disk is flagged before the old one is cleared. Clicking the current disk
                // again leaves its flag set.
                if (SelectDisk != null && SelectDisk != disk) SelectDisk.IsSelected = false;
                SelectDisk = disk;
                // The first enabled partition with a supported file system is chosen.
                SelectPartition = disk?.Partitions?.FirstOrDefault(s => (s.System_type == FileSystemType.NTFS || s.System_type == FileSystemType.FAT32 || s.System_type == FileSystemType.exFAT) && s.IsEnabled); 
                // With no usable partition on the chosen disk, the selection falls back to the
                // system partition elsewhere. Setting _isShow to false makes the next
                // OnCheckDiskOrPartition call show a notice once.
                if (SelectPartition == null)
                {

                    SelectPartition = diskInfoCollection?.FirstOrDefault(s => s.Is_system_disk)?.Partitions?.FirstOrDefault(s => s.Is_system_partition);
                    _isShow = false;
                }
                
            }
        }

        public void SelectPartitionChanged(Object sender)
        {
            if (sender is PartitionInfo partition)
            {
                // The analysis runs before the selection fields change. PartAnalysInit also sets
                // IsSelected on the partition it receives.
                PartAnalysInit(partition);
                partition.IsSelected = true;
                if (SelectPartition != null && SelectPartition != partition) SelectPartition.IsSelected = false;
                SelectPartition = partition;
                // Clearing IsOpen after a pick closes whatever view is bound to it.
                IsOpen = false;

            }
        }
        private void OnCheckDiskOrPartition()
        {
            // The notice appears only on the partition-analysis tab, after a disk change fell back
            // to a partition on another disk. Resetting _isShow stops it from repeating until the
            // next such fallback.
            if (IsPartAnalys && !_isShow && SelectPartition.OwerDisk != SelectDisk)
            {
                DialogHelper.ShowDialog(LanguageHelper.GetString("disk_noanalys_tips"),LanguageHelper.GetString("Btn_OK"),null,MessageIcon.Info, true);
                _isShow = true;
            }
        }

        #region 鼠标悬浮背景条
        private void OnMouseMove(System.Windows.Input.MouseEventArgs args)
        {
            if (_toolTip != null && _itemsControl != null)
            {
                // Both fields are set only by OnSetFocus, so mouse moves before the control gets
                // focus are ignored.
                var point = args.GetPosition(_itemsControl);
                if (_isFirst)
                {
                    // The first move after focus becomes the anchor, and later offsets are
                    // measured from it. For example, an anchor at x=50 and a current x of 80 give
                    // a horizontal offset of 40.
                    _toolTipPoint = point;
                }
                _isFirst = false;

                _toolTip.Placement = PlacementMode.MousePoint;
                _logger.Info(point.X);
                if (LanguageHelper.Instance.IsArab)
                {
                    // For Arabic layout the horizontal offset is negated, so the tooltip follows
                    // the mouse in the mirrored direction.
                    _toolTip.HorizontalOffset = -(point.X - _toolTipPoint.X + 10);
                }
                else
                {
                    _toolTip.HorizontalOffset = point.X - _toolTipPoint.X + 10;
                }
                // Unlike the horizontal offset, the vertical offset uses the raw Y position plus
                // 10, with no anchor.
                _toolTip.VerticalOffset = point.Y + 10;
                _toolTip.IsOpen = true;
                // The X position is truncated to find the cluster entry, so x=123.7 reads key 123.
                // Columns past the last entry keep the previous tooltip text.
                if (_dicClusterInfo.ContainsKey((int)point.X))
                {
                    var value = _dicClusterInfo[(int)point.X];
                    StringBuilder strBuilder = new StringBuilder();
                    strBuilder.AppendLine(string.Format("{0}", value.Info_type));
                    strBuilder.AppendLine(string.Format("{0}：{1}", LanguageHelper.GetString("start_clusternum"), value.Start));
                    strBuilder.AppendLine(string.Format("{0}：{1}", LanguageHelper.GetString("cluster_num"), value.Count_total));
                    strBuilder.AppendLine(string.Format("{0}：{1}", LanguageHelper.GetString("cluster_allocated"), value.count_used));
                    ToolTipContent = strBuilder.ToString();
                }
            }
        }
        private void OnMouseLeave()
        {
            // Only the bound IsToolTipOpen property is cleared here. OnMouseMove opens _toolTip
            // directly through its IsOpen property.
            IsToolTipOpen = false;
        }

        /// <summary>
        /// 设置焦点
        /// </summary>
        /// <param name="sender"></param>
        private void OnSetFocus(object sender)
        {
            if (sender != null)
            {
                IsToolTipOpen = true;
                // The sender is expected to be the map's ItemsControl. Its ToolTip must be a
                // ToolTip object, or _toolTip becomes null and OnMouseMove does nothing.
                ItemsControl item = sender as ItemsControl;
                _itemsControl = item;
                _toolTip = item.ToolTip as ToolTip;
                if (!item.IsFocused)
                {
                    item.Focus();
                }
                // Resetting _isFirst makes the next mouse move record a new anchor point for
                // tooltip offsets.
                _isFirst = true;
            }
        }

        #endregion

    }
}
