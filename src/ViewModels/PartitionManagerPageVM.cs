/*
 * Backs the partition manager page: it holds the disk list, the queues of disk operation tasks and
 * the state of the current run as bindable properties, and reports changes to the UI through
 * RaisePropertyChanged. Each command property wraps a handler method of this partial class.
 * Messenger registrations route disk-over-limit messages into OnAutoResizePartition, with a flag
 * that tells the two message tokens apart. When a disk or partition is selected, its SMART record
 * is found by disk index and converted into a ShowSmartInfo for display.
 */
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.ViewModels
{
    public partial class PartitionManagerPageVM : PageVMBase
    {
        DateTime _ntfsFat32Time = new DateTime();
        bool _isShowRepairDialog;
        public bool _isNeedCreateAnalys;
        private ObservableCollection<DiskInfo> _diskInfos;
        private List<DiskInfo> _originDiskInfos;
        private ObservableCollection<TaskInfo> _taskList;
        /// <summary>
        /// Created in OnPageLoaded rather than in the constructor, so it is null until the page has
        /// loaded at least once.
        /// </summary>
        private ObservableCollection<TaskInfo> _taskResumeList;
        private ObservableCollection<TaskInfo> _taskExecList;
        private int _taskListCount;
        private int _taskResumeCount;
        private int _taskListExecCount;
        /// <summary>
        /// Nullable, so null is a third state besides true and false.
        /// </summary>
        private bool? _completedStatus;
        private bool _isExecuteTasking;
        private TaskInfo _currentTask;
        private TaskStep _taskStep;
        private ErrorCode _errorCode;
        private string _checkPartLetter;
        /// <summary>
        /// Null whenever no SMART record matched the selected disk, because ConverterSmartInfo
        /// returns null for a null input.
        /// </summary>
        private ShowSmartInfo showSmartInfo;
        /// <summary>
        /// When the current run started (UTC), for the finish report.
        /// </summary>
        private DateTime totalExcuteTime;
        private string _totalMsg;

        /// <summary>
        /// Each read of a command property builds a new DelegateCommand around its handler. No
        /// instance is cached and no can-execute predicate is passed here.
        /// </summary>
        public DelegateCommand<object> ExecutePartitionOperation
        {
            get { return new DelegateCommand<object>(OnPartitionOperation); }
        }

        public DelegateCommand ExecuteUndoTask
        {
            get { return new DelegateCommand(OnUndoTask); }
        }

        public DelegateCommand ExecuteResumeTask
        {
            get { return new DelegateCommand(OnResumeTask); }
        }

        public DelegateCommand ExecuteExecTaskList
        {
            get { return new DelegateCommand(OnExecTaskList); }
        }

        public DelegateCommand ExecuteEndTask
        {
            get { return new DelegateCommand(OnEndTask); }
        }

        public DelegateCommand ExcuteOpenAnalys
        {
            get { return new DelegateCommand(OnOpenAnalys); }
        }
        public DelegateCommand<object> ExcuteAutoCommand
        {
            get { return new DelegateCommand<object>(OnAutoCommand); }
        }

        /// <summary>
        /// Setters in this class compare by reference for classes and by value for structs, and
        /// raise a notification only on a real change. Adding or removing items inside an
        /// ObservableCollection is reported by the collection itself, not by this property.
        /// </summary>
        public ObservableCollection<DiskInfo> DiskInfos
        {
            get { return _diskInfos; }
            set
            {
                if (_diskInfos != value)
                {
                    _diskInfos = value;
                    RaisePropertyChanged("DiskInfos");
                }
            }
        }

        /// <summary>
        /// 原硬盘及分区信息
        /// </summary>
        public List<DiskInfo> OriginDiskInfos
        {
            get { return _originDiskInfos; }
            // A List raises no change events of its own, so the UI only learns of a new
            // OriginDiskInfos when a different list instance is assigned.
            set
            {
                if (_originDiskInfos != value)
                {
                    _originDiskInfos = value;
                    RaisePropertyChanged("OriginDiskInfos");
                }
            }
        }

        /// <summary>
        /// 磁盘操作任务列表
        /// </summary>
        public ObservableCollection<TaskInfo> TaskList
        {
            get { return _taskList; }
            set
            {
                if (_taskList != value)
                {
                    _taskList = value;
                    RaisePropertyChanged("TaskList");
                }
            }
        }

        /// <summary>
        /// 任务列表已执行任务
        /// </summary>
        public ObservableCollection<TaskInfo> TaskExecList
        {
            get { return _taskExecList; }
            set
            {
                if (_taskExecList != value)
                {
                    _taskExecList = value;
                    RaisePropertyChanged("TaskExecList");
                }
            }
        }

        /// <summary>
        /// 磁盘操作任务列表数
        /// </summary>
        public int TaskListCount
        {
            get { return _taskListCount; }
            set
            {
                if (_taskListCount != value)
                {
                    _taskListCount = value;
                    RaisePropertyChanged("TaskListCount");
                }
            }
        }

        /// <summary>
        /// 可取消任务数
        /// </summary>
        public int TaskResumeCount
        {
            get { return _taskResumeCount; }
            set
            {
                if (_taskResumeCount != value)
                {
                    _taskResumeCount = value;
                    RaisePropertyChanged("TaskResumeCount");
                }
            }
        }

        /// <summary>
        /// 磁盘操作任务列表已执行任务数
        /// </summary>
        public int TaskListExecCount
        {
            get { return _taskListExecCount; }
            set
            {
                if (_taskListExecCount != value)
                {
                    _taskListExecCount = value;
                    RaisePropertyChanged("TaskListExecCount");
                }
            }
        }

        /// <summary>
        /// 磁盘任务执行是否完成
        /// </summary>
        public bool? CompletedStatus
        {
            get { return _completedStatus; }
            set
            {
                // The lifted comparison treats null and false as different, so going from null to
                // false still raises a notification.
                if (_completedStatus != value)
                {
                    _completedStatus = value;
                    RaisePropertyChanged("CompletedStatus");
                }
            }
        }

        /// <summary>
        /// 任务是否正在执行
        /// </summary>
        public bool IsExecuteTasking
        {
            get { return _isExecuteTasking; }
            set
            {
                if (_isExecuteTasking != value)
                {
                    _isExecuteTasking = value;
                    RaisePropertyChanged("IsExecuteTasking");
                }
            }
        }

        /// <summary>
        /// 当前执行任务
        /// </summary>
        public TaskInfo CurrentTask
        {
            get { return _currentTask; }
            set
            {
                if (_currentTask != value)
                {
                    _currentTask = value;
                    RaisePropertyChanged("CurrentTask");
                }
            }
        }

        /// <summary>
        /// 任务步骤
        /// </summary>
        public TaskStep TaskStep
        {
            get { return _taskStep; }
            set
            {
                if (_taskStep != value)
                {
                    _taskStep = value;
                    RaisePropertyChanged("TaskStep");
                }
            }
        }

        /// <summary>
        /// 任务错误
        /// </summary>
        public ErrorCode ErrorCode
        {
            get { return _errorCode; }
            set
            {
                if (_errorCode != value)
                {
                    _errorCode = value;
                    RaisePropertyChanged("ErrorCode");
                }
            }
        }

        /// <summary>
        /// 检查的分区盘符
        /// </summary>
        public string CheckPartLetter
        {
            get { return _checkPartLetter; }
            set
            {
                if (_checkPartLetter != value)
                {
                    _checkPartLetter = value;
                    RaisePropertyChanged("CheckPartLetter");
                }
            }
        }

        public ShowSmartInfo ShowSmartInfo
        {
            get
            {
                return showSmartInfo;
            }

            set
            {
                if (showSmartInfo != value)
                {
                    showSmartInfo = value;
                    RaisePropertyChanged("ShowSmartInfo");
                }
            }
        }

        private int _ntfsToFatProgress;

        public int NtfsToFatProgress
        {
            get
            {
                return _ntfsToFatProgress;
            }

            set
            {
                // Stored as given, with no clamping to a 0–100 range.
                if (_ntfsToFatProgress != value)
                {
                    _ntfsToFatProgress = value;
                    RaisePropertyChanged("NtfsToFatProgress");
                }
            }
        }

        private bool _isShowProgress;

        public bool IsShowProgress
        {
            get
            {
                return _isShowProgress;
            }

            set
            {
                if (_isShowProgress != value)
                {
                    _isShowProgress = value;
                    RaisePropertyChanged("IsShowProgress");
                }
            }
        }

        /// <summary>
        /// 执行过程中显示的消息（最新的一条）
        /// </summary>
        public string TotalMsg
        {
            get { return _totalMsg; }
            set
            {
                if (_totalMsg != value)
                {
                    _totalMsg = value;
                    RaisePropertyChanged("TotalMsg");
                }
            }
        }

        public PartitionManagerPageVM()
        {
            // The bool passed to OnAutoResizePartition tells the two tokens apart: false for
            // DiskOverLimitToManager and true for DiskOverLimitToNext. Both handlers expect a
            // List<string> payload.
            Messenger.Default.Register<List<string>>(this, MsgType.DiskOverLimitToManager, args => OnAutoResizePartition(args, false), true);
            Messenger.Default.Register<List<string>>(this, MsgType.DiskOverLimitToNext, args => OnAutoResizePartition(args, true), true);

        }

        protected override void OnPageLoaded()
        {
            // Every load replaces both task lists with fresh empty instances and hooks the
            // collection-changed handlers onto the new ones. TaskList goes through its setter and
            // raises a notification, while _taskResumeList is assigned to the field directly and
            // raises none.
            TaskList = new ObservableCollection<TaskInfo>();
            TaskList.CollectionChanged += OnTaskListCollectionChanged;
            _taskResumeList = new ObservableCollection<TaskInfo>();
            _taskResumeList.CollectionChanged += OnTaskResumeListCollectionChanged;
            base.OnPageLoaded();
            Messenger.Default.Register<List<string>>(this, MsgType.DiskOverLimitToManager, args => OnAutoResizePartition(args, false), true);
            Messenger.Default.Register<List<string>>(this, MsgType.DiskOverLimitToNext, args => OnAutoResizePartition(args, true), true);
        }

        protected override void OnUpdateDiskInfo()
        {
            // Returns before touching the UI when the pipe client reports no disk. Otherwise the
            // refresh is handed to DispatcherHelper.AsyncRunOnUI instead of running inline on the
            // calling thread.
            if (!NamedPipeClient.Instance.HasDisk) return;

            DispatcherHelper.AsyncRunOnUI(() =>
            {
                RefreshDiskInfos();
            });

        }
        protected override void OnDiskSelected(object obj)
        {
            base.OnDiskSelected(obj);

            // The SMART panel is updated only while the disk is still selected after the base
            // handling. If the disk ends up deselected, ShowSmartInfo keeps its previous value.
            if (CurrentDisk != null && CurrentDisk.IsSelected)
            {

                // SmartInfos may be null, and the null-conditional then gives null. For example,
                // if no record has the same Index as the disk, smart is null and the converter
                // clears ShowSmartInfo to null.
                var smart = SmartInfoHelper.Instance.SmartInfos?.FirstOrDefault<SmartInfo>(s => s.Index == CurrentDisk.Index);

                ShowSmartInfo = ConverterSmartInfo(smart);
            }
        }
        protected override void OnPartitionSelected(object obj)
        {
            // The pattern match rejects both null and any object that is not a PartitionInfo, so
            // the rest of the method always has a non-null partition.
            if (!(obj is PartitionInfo partition))
            {
                return;
            }

            // The message type is sent as both payload and token, before any selection state
            // changes.
            Messenger.Default.Send<MsgType>(MsgType.RepairAutoMount, MsgType.RepairAutoMount);

            // Clearing IsSelected on the previous partition and on the current disk keeps disk
            // selection and partition selection apart. CurrentDisk itself is not reset to null.
            if (CurrentPartition != null)
            {
                CurrentPartition.IsSelected = false;
            }
            if (CurrentDisk != null)
            {
                CurrentDisk.IsSelected = false;
            }


            CurrentPartition = partition;
            // When the partition has no owning disk, ShowSmartInfo keeps whatever the previous
            // selection left in it.
            if (partition?.OwerDisk != null)
            {
                var smart = SmartInfoHelper.Instance.SmartInfos?.FirstOrDefault<SmartInfo>(s => s.Index == partition.OwerDisk.Index);

                ShowSmartInfo = ConverterSmartInfo(smart);
            }
            GABizHelper.SendGaDiskLayout(partition.OwerDisk);

        }
        /// <summary>
        /// Turns a raw SMART record into the display model. It returns null for a null input.
        /// Temperature, power cycle count and power-on hours fall back to 0 when their source
        /// values are missing, and SupportFeatures is always set to the same fixed label.
        /// </summary>
        internal static ShowSmartInfo ConverterSmartInfo(SmartInfo smartInfo)
        {
            if (smartInfo == null)
            {
                return null;
            }
            ShowSmartInfo showSmartInfo = new ShowSmartInfo();

            showSmartInfo.Tempreture = smartInfo?.Temperature?.Current ?? 0;
            showSmartInfo.PowerCount = smartInfo?.Power_cycle_count ?? 0;
            showSmartInfo.PowerTimeOnHours = smartInfo?.Power_on_time?.Hours ?? 0;
            showSmartInfo.SupportFeatures = "S.M.A.R.T";


            // Both variables point to the same object; no copy is made.
            var showSmartInfo2 = showSmartInfo;

            // Each NVMe health log entry becomes an attribute marked Good. String values keep only
            // their digit characters before parsing, so "1,234" becomes 1234, and "12.5" becomes
            // 125. The percentage_used entry also sets Status to 100 minus its value, for example
            // 7 gives 93.
            if (smartInfo.Nvme_smart_health_information_log != null)
            {
                foreach (var pair in smartInfo.Nvme_smart_health_information_log)
                {
                    if (pair.Key == "percentage_used")
                    {
                        showSmartInfo2.Status = 100 - SizeStringHelper.ObjectToInt(pair.Value);
                    }
                    showSmartInfo2.ShowAttributeCollection.Add(new ShowAttribute() { AttributesName = pair.Key, AttributeStatus = AttributeStatus.Good, OriginValue = pair.Value is string ? SizeStringHelper.ObjectToDouble(new string(pair.Value.ToString().Where(char.IsDigit).ToArray())) : SizeStringHelper.ObjectToDouble(pair.Value) });
                }
            }
            
            

            // The comparison with true makes a null Ata_smart_attributes, a null Table or an empty
            // Table all skip this block. The ATA loop runs after the NVMe loop, so if both sources
            // have percentage_used, the ATA value decides Status.
            if (smartInfo?.Ata_smart_attributes?.Table?.Any() == true)
            {
                foreach (var pair in smartInfo?.Ata_smart_attributes?.Table)
                {
                    if (pair.Name == "percentage_used")//this is ssd consume percent
                    {
                        showSmartInfo2.Status = 100 - SizeStringHelper.ObjectToInt(pair.Raw.Value);

                    }
                    // Both totals are parsed from the raw string form, while each attribute's
                    // OriginValue comes from the raw numeric Value.
                    if (pair.Name == "Total_LBAs_Written")
                    {
                        showSmartInfo2.TotalWriteData = SizeStringHelper.ObjectToDouble(pair.Raw.String);
                    }
                    if (pair.Name == "Total_LBAs_Read")
                    {
                        showSmartInfo2.TotalReadData = SizeStringHelper.ObjectToDouble(pair.Raw.String);
                    }
                    showSmartInfo2.ShowAttributeCollection.Add(new ShowAttribute() { AttributesName = pair.Name, AttributeStatus = AttributeStatus.Good, WorstValue = pair.Worst, OriginValue = SizeStringHelper.ObjectToDouble(pair.Raw.Value) });
                }
                // The read share is computed only when both totals are at least 1,048,576 (1024 ×
                // 1024). It is the read total divided by read plus write, times 100. For example,
                // read 3,000,000 and write 1,000,000 give 75. The result is capped at 99.
                if (showSmartInfo2.TotalReadData >= 1024 * 1024 && showSmartInfo2.TotalWriteData >= 1024 * 1024)
                {
                    // The read/write share is set only inside the ATA branch, so a disk with only
                    // an NVMe log never gets a value here.
                    showSmartInfo2.ReadAndWriteRate = SizeStringHelper.ObjectToInt(SizeStringHelper.ObjectToDouble(showSmartInfo2.TotalReadData) / SizeStringHelper.ObjectToDouble(showSmartInfo2.TotalReadData + showSmartInfo2.TotalWriteData) * 100);
                    if (showSmartInfo2.ReadAndWriteRate > 99)
                    {
                        showSmartInfo2.ReadAndWriteRate = 99;
                    }
                }
            }
            
            // Never null at this point, because the only null return is the early exit for a null
            // input.
            return showSmartInfo2;
        }

    }
}
