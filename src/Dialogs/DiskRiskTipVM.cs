/*
 * Backs both disk risk dialogs. It exposes bindable values derived from SourceDisk's partitions,
 * plus commands that first close the dialog through CloseRequested and then call
 * DiskRiskTipHelper. Migration and cloning run on the thread pool after a 500 ms pause, so the
 * helper starts after the dialog has begun closing. The detail commands call the helper at once on
 * the calling thread. The derived properties raise no change notifications, so each one reflects
 * SourceDisk at the moment it is read.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Dialogs
{
    public class DiskRiskTipVM : PageVMBase
    {
        private ErrorCode _failResult;
        private WindowsVersionType _windowsVersion;
        private bool _dialogResult = true;
        public event EventHandler CloseRequested;

        /// <summary>
        /// Each read builds a new DelegateCommand around the same handler.
        /// </summary>
        public DelegateCommand ExecuteMigrateOS
        {
            get
            {
                return new DelegateCommand(OnMigrateOS);
            }
        }
        public DelegateCommand ExecuteDiskToClone
        {
            get
            {
                return new DelegateCommand(OnDiskToClone);
            }
        }
        public DelegateCommand ExecuteDiskHealthyDetail
        {
            get
            {
                return new DelegateCommand(OnDiskHealthyDetail);
            }
        }
        public DelegateCommand ExecuteOverLimitDiskDetail
        {
            get
            {
                return new DelegateCommand(OnOverLimitDiskDetail);
            }
        }
        public DelegateCommand ExecuteOverLimitNext
        {
            get
            {
                return new DelegateCommand(OnOverLimitNext);
            }
        }
        public DelegateCommand ExecuteClose
        {
            get {
                // Unlike CloseCommand, this sends a Disk_Damage_Know report before closing.
                return new DelegateCommand(OnHealthyClose);
            }
        }
        /// <summary>
        /// Set once in the constructor.
        /// </summary>
        public ICommand CloseCommand { get; }
      
        /// <summary>
        /// Fail Result
        /// </summary>
        public ErrorCode FailResult
        {
            get
            {
                return _failResult;
            }
            set
            {
                if (_failResult != value)
                {
                    _failResult = value;
                    RaisePropertyChanged("FailResult");
                }
            }
        }
        public WindowsVersionType WindowsVersion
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
                    RaisePropertyChanged("WindowsVersion");
                }

            }
        }
        /// <summary>
        /// The system partition's mount point without its colon, e.g. "D:" gives "D". Returns "C"
        /// when there are no partitions or none is marked as the system partition.
        /// </summary>
        public string MountPoint
        {
            get {
                if (SourceDisk.Partitions.Count>0)
                {
                    return SourceDisk.Partitions.FirstOrDefault(x => x.Is_system_partition)?.Mount_point.Replace(":",string.Empty) ?? "C";
                }

                return "C";
            }
        }

        /// <summary>
        /// Uses the first partition regardless of its system flag, e.g. partitions "E:" then "C:"
        /// give "E".
        /// </summary>
        public string LimitPoint
        {
            get
            {
                if (SourceDisk.Partitions.Count > 0)
                {
                    return SourceDisk.Partitions[0].Mount_point.Replace(":", string.Empty) ?? "C";
                }
                return "C";
            }
        }
        /// <summary>
        /// Joins the mount points that contain no "*", keeping their colons: "C:", "*", "D:" give
        /// "C:,D:". An empty partition list gives "C", and a list of only "*" entries gives an
        /// empty string.
        /// </summary>
        public string Points
        {
            get
            {
                if (SourceDisk.Partitions.Count>0)
                {
                    return string.Join(",",SourceDisk.Partitions.Where(x => !x.Mount_point.Contains("*")).Select(x => x.Mount_point).ToList());
                }

                return "C";
            }
        }
        /// <summary>
        /// Used size of the system partition, or 0 when there is none.
        /// </summary>
        public double SystemCaipacy
        {
            get 
            {
                if (SourceDisk.Partitions.Count>0)
                {
                    return SourceDisk.Partitions.FirstOrDefault(x=>x.Is_system_partition)?.Used_size ?? 0;
                }
                return 0;
            }
        }
        /// <summary>
        /// Free-to-total ratio of the first partition, rounded to two decimals and then scaled. For
        /// example, free 30 and total 70 give 0.4286, which rounds to 0.43 and becomes about 43.
        /// </summary>
        public double SystemUser
        {
            get
            {
                if (SourceDisk.Partitions.Count > 0)
                {
                    double freeSize = SourceDisk.Partitions.FirstOrDefault()?.Free_size ?? 0;
                    double totalSize = SourceDisk.Partitions.FirstOrDefault()?.Total_size ?? 0;
                    try
                    {
                        // With doubles, a zero total would yield NaN or infinity rather than
                        // throw, so 0 is returned instead.
                        if (totalSize==0)
                        {
                            return 0;
                        }
                        return Math.Round(freeSize / totalSize,2)*100;
                    }
                    catch (Exception ex)
                    {
                    }        
                }
                return 0;
            }
        }
        /// <summary>
        /// Must be set before any derived property is read, because each of them dereferences
        /// SourceDisk.Partitions.
        /// </summary>
        public DiskInfo SourceDisk { get; set; }
        /// <summary>
        /// Left null by the single-disk dialogs; it is passed as-is to MigrateOS and DiskToClone.
        /// </summary>
        public DiskInfo TargetDisk { get; set; }
        public DiskRiskTipViewType ViewType
        {
            get
            {
                return _viewType;
            }
            set
            {
                if (_viewType != value)
                {
                    _viewType = value;
                    RaisePropertyChanged("ViewType");
                }
            }
        }

        /// <summary>
        ///     Dialog Result
        /// </summary>
        public bool DialogResult
        {
            get
            {
                return _dialogResult;
            }
            set
            {
                if (_dialogResult != value)
                {
                    _dialogResult = value;
                    RaisePropertyChanged("DialogResult");
                }
            }
        }
        private DiskRiskTipViewType _viewType;

        private System.Collections.ObjectModel.ObservableCollection<DiskInfo> _diskInfoCollection;
        /// <summary>
        /// Unlike the other setters, this one raises the notification even when the value is
        /// unchanged.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<DiskInfo> DiskInfoCollection
        {
            get
            {
                return _diskInfoCollection;
            }
            set {
                _diskInfoCollection = value;
                RaisePropertyChanged("DiskInfoCollection");
            }
        }

        public string Title
        {
            get {
                // Fills the resource's format placeholder with MainAssemblyHelper.Title. The text
                // is built on each read, so it follows whatever language LanguageHelper returns at
                // that time.
                return string.Format(LanguageHelper.GetString("diskrisk_over_limit_device_tip_1"),MainAssemblyHelper.Title);
            }
        }

        public string DeviceTitle
        {
            get
            {
                return string.Format(LanguageHelper.GetString("diskrisk_over_limit_device_tip_1"), MainAssemblyHelper.Title); 
            }
        }

        public DiskRiskTipVM() {
            // The Windows version is read once, when the view model is created.
            WindowsVersion = NativeHelper.GetSystemVersion();
            CloseCommand = new RelayCommand(CloseWindow);
        }

       
        /// <summary>
        /// Unregisters this view model from the close message, then raises CloseRequested; each
        /// dialog responds by closing itself.
        /// </summary>
        private void CloseWindow()
        {
            Messenger.Default.Unregister<object>(this, MsgType.CloseDiskRiskTipDialog);
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Closes first, then after 500 ms on a pool thread hands both disks to MigrateOS.
        /// </summary>
        private void OnMigrateOS()
        {
            CloseWindow();
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(500);
                DiskRiskTipHelper.MigrateOS(SourceDisk, TargetDisk);
            });
        }
        private void OnHealthyClose()
        {
            GAHelper.SendGAReport(GACategory.Disk_Damaged, GAction.Disk_Damage_Know, "Null");
            CloseWindow();
        }

        private void OnDiskToClone()
        {
            CloseWindow();
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(500);
                DiskRiskTipHelper.DiskToClone(SourceDisk, TargetDisk);
            });
        }

        /// <summary>
        /// Closes and then calls the helper synchronously, passing along ViewType and FailResult.
        /// </summary>
        private void OnDiskHealthyDetail()
        {
            CloseWindow();
            DiskRiskTipHelper.DiskHealthyDetail(SourceDisk, ViewType, FailResult);
        }

        private void OnOverLimitDiskDetail()
        {
            CloseWindow();
            DiskRiskTipHelper.OverLimitDiskDetail(SourceDisk, ViewType, FailResult);
        }
        /// <summary>
        /// Passes only the source disk.
        /// </summary>
        private void OnOverLimitNext()
        {
            CloseWindow();
            DiskRiskTipHelper.OverLimitDiskNexDetail(SourceDisk);
        }
    }
}
