/*
 * Base page view model that exposes commands for page load, unload, disk refresh and disk or
 * partition selection, each routed to an overridable method. On load it subscribes to the
 * UpdateDisk and BackToMain messenger messages and loads disk info at once; refresh requests go
 * out as a RefreshDisk message. It keeps the current disk and partition in sync with selection,
 * and drives IsShowToastTips with a one-shot two-second timer. Subclasses override the empty hooks
 * to supply their page's behaviour.
 */
using System.Windows;
using TS.MvvmLight.Command;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using TS.MvvmLight.Messaging;

namespace WindowsPartitionManager.ViewModels
{
    public class PageVMBase : VMBase
    {
        /// <summary>
        /// A new command object is created on every read of these properties.
        /// </summary>
        public DelegateCommand ExecutePageLoaded
        {
            get
            {
                return new DelegateCommand(OnPageLoaded);
            }
        }

        public DelegateCommand ExecutePageUnLoaded
        {
            get
            {
                return new DelegateCommand(OnPageUnLoaded);
            }
        }

        public DelegateCommand ExecuteRefreshDisk
        {
            get
            {
                return new DelegateCommand(OnRefreshDisk);
            }
        }

        public DelegateCommand<object> ExecuteDiskSelected
        {
            get
            {
                return new DelegateCommand<object>(OnDiskSelected);
            }
        }

        public DelegateCommand<object> ExecutePartitionSelected
        {
            get
            {
                return new DelegateCommand<object>(OnPartitionSelected);
            }
        }

        #region Property

        private DiskInfo _currentDisk;
        public DiskInfo CurrentDisk
        {
            get
            {
                return _currentDisk;
            }
            set
            {
                // Change notification is raised only when the new value differs from the stored
                // one.
                if (_currentDisk != value)
                {
                    this._currentDisk = value;
                    this.RaisePropertyChanged("CurrentDisk");
                }
            }
        }

        private PartitionInfo _currentPartition;
        public PartitionInfo CurrentPartition
        {
            get
            {
                return _currentPartition;
            }
            set
            {
                if (_currentPartition != value)
                {
                    this._currentPartition = value;
                    this.RaisePropertyChanged("CurrentPartition");
                }
            }
        }

        private bool _isShowToastTips;
        public bool IsShowToastTips
        {
            get
            {
                return _isShowToastTips;
            }
            set
            {
                if (_isShowToastTips != value)
                {
                    _isShowToastTips = value;
                    RaisePropertyChanged("IsShowToastTips");
                }
            }
        }
        #endregion

        protected virtual void OnPageLoaded()
        {
            // Clearing every earlier subscription for this instance first keeps repeated page
            // loads from registering the same handlers twice.
            Messenger.Default.Unregister(this);
            // The MsgType value is passed as the token, so only messages sent with UpdateDisk as
            // the token reach this handler.
            Messenger.Default.Register<MsgType>(this, MsgType.UpdateDisk, type =>
            {
                OnUpdateDiskInfo();
            }, true);
            // The handler receives an OperateType payload sent under the BackToMain token and
            // forwards it to the OnBackToMain hook.
            Messenger.Default.Register<OperateType>(this, MsgType.BackToMain, type =>
            {
                OnBackToMain(type);
            }, true);
            // Loads disk info right away instead of waiting for the first UpdateDisk message.
            OnUpdateDiskInfo();
        }

        protected virtual void OnUpdateDiskInfo()
        {
        }

        protected virtual void OnBackToMain(OperateType operateType)
        {
        }

        protected virtual void OnPageUnLoaded()
        {
        }

        protected virtual void OnRefreshDisk()
        {
            // The same MsgType value is sent both as the message and as its token.
            Messenger.Default.Send(MsgType.RefreshDisk, MsgType.RefreshDisk);
        }

        protected virtual void OnDiskSelected(object obj)
        {
            DiskInfo param;
            // A null or non-DiskInfo argument is ignored, so no message is sent and the selection
            // is unchanged.
            if ((param = obj as DiskInfo) == null)
            {
                return;
            }
            Messenger.Default.Send(MsgType.RepairAutoMount, MsgType.RepairAutoMount);
            if (CurrentPartition != null)
            {
                // Clearing IsSelected on the old partition before dropping it leaves no partition
                // marked as selected under the newly chosen disk.
                CurrentPartition.IsSelected = false;
                CurrentPartition = null;
            }
            CurrentDisk = param;
        }

        protected virtual void OnPartitionSelected(object obj)
        {

        }
        #region Methods

        /// <summary>
        /// 注意！使用此定时器时需要扩充 OnPageUnLoaded 因为该定时提示一般用于UI，若页面结束操作，需要再取消定时器
        /// 并在 DataContext 也调用 OnPageUnLoaded 方法
        /// </summary>
        protected virtual void ShowToastTips()
        {
            // Set before the timer is touched so the tip appears immediately on each call.
            IsShowToastTips = true;
            if (_timerShowToast == null)
            {
                _timerShowToast = new System.Timers.Timer();
                // AutoReset false makes the timer fire once per start, hiding the tip a single
                // time.
                _timerShowToast.AutoReset = false;
                _timerShowToast.Elapsed += (o, e) =>
                {
                    // Runs on a thread-pool thread when the interval ends, so the binding is
                    // updated from off the UI thread.
                    IsShowToastTips = false;
                };
                _timerShowToast.Interval = 2000;
                _timerShowToast.Enabled = true;
                _timerShowToast.Start();
            }
            else
            {
                // Stopping and starting restarts the full 2000 ms countdown, so a call made at 1.5
                // s keeps the tip visible until 3.5 s.
                _timerShowToast.Stop();
                _timerShowToast.Start();
            }
        }

        #endregion
    }
}
