/*
 * Holds the backup settings (compression level and whether to shut down after a backup), reads
 * their starting values from AppConfigHelper and tracks unsaved edits in WhetherSaveSetting.
 * SaveBackupSettings writes them back and makes them the new baseline, and ResetBackupSetting
 * returns the properties to that baseline. A repeating timer calls CheckProcess, which cancels the
 * current operation through the CancelCurrOperate hook once NamePipeBaseLibrary reports the
 * process is gone. Subclasses fill in the empty hooks, and small directory helpers round out the
 * class.
 */
using System;
using TS.MvvmLight.Command;
using WindowsPartitionManager.Helper;
using System.Windows;
using WindowsPartitionManager.Models;
using TS.MvvmLight.Messaging;

namespace WindowsPartitionManager.ViewModels
{
    public class BackupPageVMBase : PageVMBase
    {
        #region Public Properties

        /// <summary>
        /// 是否保存备份设置，关闭备份设置窗口的时候需要判断
        /// </summary>
        public bool WhetherSaveSetting { get; private set; }

        /// <summary>
        /// 备份文件压缩级别
        /// </summary>
        public int CompressionLevel
        {
            get
            {
                return _compressionLevel;
            }
            set
            {
                if (_compressionLevel != value)
                {
                    WhetherSaveSetting = true;
                    _compressionLevel = value;
                    RaisePropertyChanged("CompressionLevel");
                }
            }
        }

        /// <summary>
        /// 备份完成是否关机
        /// </summary>
        public bool IsShutDown
        {
            get
            {
                return _isShutDown;
            }
            set
            {
                if (_isShutDown != value)
                {
                    WhetherSaveSetting = true;
                    _isShutDown = value;
                    RaisePropertyChanged("IsShutDown");
                }
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read of these properties builds a new DelegateCommand around the overridable
        /// method.
        /// </summary>
        public DelegateCommand ExecuteBackupSettingsToBackupWorkFlow => new DelegateCommand(BackupSettingsToBackupWorkFlow);

        public DelegateCommand ExecuteSaveBackupSettings => new DelegateCommand(SaveBackupSettings);

        public DelegateCommand ExecuteBackupVerifysCommand => new DelegateCommand(BackupVerifys);

        #endregion

        #region Commands Delegates

        protected virtual void SaveBackupSettings()
        {
            // Values are stored as text, so true is written as "True" and level 5 as "5".
            AppConfigHelper.Instance.SetAppSettingValue("BackUpFileCompressionLevel", CompressionLevel.ToString());
            AppConfigHelper.Instance.SetAppSettingValue("BackUpSuccessIsShutDownComputer", IsShutDown.ToString());
            // Moving the baseline here means a later ResetBackupSetting reverts to what was just
            // saved, not to the values loaded at startup.
            OldCompressionLevel = CompressionLevel;
            OldIsShutDown = IsShutDown;
            WhetherSaveSetting = false;
            // Base-class toast that hides itself after two seconds.
            ShowToastTips();
        }

        protected virtual void BackupVerifys()
        {
            DialogHelper.ShowBackupVerifyDialog();
        }

        #endregion

        #region Methods

        /// <summary>
        /// 备份设置参数到BackupWorkFlow
        /// </summary>
        protected virtual void BackupSettingsToBackupWorkFlow()
        { }

        /// <summary>
        /// 开启备份进程监听
        /// </summary>
        /// <param name="time"></param>
        protected virtual void StartListenProcess(int time = 20000)
        {
            // The Elapsed handler is attached only when the timer is first built; later calls just
            // change the interval and restart the countdown, so CheckProcess is never subscribed
            // twice.
            if (_timerListenProcess == null)
            {
                _timerListenProcess = new System.Timers.Timer();
                _timerListenProcess.AutoReset = true;
                _timerListenProcess.Elapsed += (o, e) => { CheckProcess(); };
                // Interval is in milliseconds, so the default 20000 polls every 20 seconds.
                _timerListenProcess.Interval = time;
                _timerListenProcess.Enabled = true;
                _timerListenProcess.Start();
            }
            else
            {
                _timerListenProcess.Stop();
                _timerListenProcess.Interval = time;
                _timerListenProcess.Start();
            }
        }

        protected void StopListenProcess()
        {
            _timerListenProcess?.Stop();
        }

        /// <summary>
        /// 检查进程
        /// </summary>
        protected virtual void CheckProcess()
        {
            // Runs on the System.Timers thread-pool thread, not the UI thread, so overrides of
            // CancelCurrOperate run there too.
            if (!NamePipeBaseLibrary.Instance.CheckExistProcess())
            {
                // Stops polling before cancelling so the operation is cancelled once rather than
                // on every tick.
                _timerListenProcess?.Stop();
                CancelCurrOperate();
            }
        }
        #endregion

        #region Tools

        protected virtual void CancelCurrOperate()
        { }

        /// <summary>
        /// 重置备份设置
        /// </summary>
        public void ResetBackupSetting()
        {
            // The setters raise change notification but also set WhetherSaveSetting to true when
            // the value differs, which is why the flag is cleared after both assignments.
            this.CompressionLevel = OldCompressionLevel;
            this.IsShutDown = OldIsShutDown;
            WhetherSaveSetting = false;
        }

        /// <summary>
        /// 创建目录
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool CreateDirectory(string path)
        {
            try
            {
                // Returns true both when the directory already existed and when it was created.
                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);
                return true;
            }
            catch (System.IO.IOException ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 删除路径所在的文件夹及其中的所有内容
        /// </summary>
        /// <param name="path"></param>
        public void DeleteDirectory(string path)
        {
            try
            {
                // The directory removed is the one PathHelper.GetDirectoryName derives from path,
                // and the delete is recursive.
                string directoryName = PathHelper.GetDirectoryName(path);
                if (System.IO.Directory.Exists(directoryName))
                    System.IO.Directory.Delete(directoryName, true);
            }
            catch (System.IO.IOException ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// The baseline and the backing fields start from the same config values, so a fresh
        /// instance has nothing unsaved and resetting changes nothing.
        /// </summary>
        int OldCompressionLevel { get; set; } = AppConfigHelper.Instance.BackUpFileCompressionLevel;
        bool OldIsShutDown { get; set; } = AppConfigHelper.Instance.BackUpSuccessIsShutDownComputer;

        private int _compressionLevel = AppConfigHelper.Instance.BackUpFileCompressionLevel;
        private bool _isShutDown = AppConfigHelper.Instance.BackUpSuccessIsShutDownComputer;

        public System.Timers.Timer _timerListenProcess;
        #endregion
    }
}
