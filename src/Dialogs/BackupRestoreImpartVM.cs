/*
 * Drives the dialog that restores a chosen or imported backup file. Two view-type properties pick
 * what is shown: PreviewViewType chooses the preview screen (file tree, system, or
 * disk/partition), and ProcessViewType chooses the process stage (preview, restoring, failed).
 * Each of their setters resets dependent flags and collections as a side effect. Assigning
 * SelectBackupValue starts BackupFilePreview for the new path. The constructor subscribes to
 * backup-library messages and device-change notifications on the Messenger, and OnPageUnLoaded
 * removes both subscriptions. Hot-plug events and the manual refresh both run through
 * OnRefreshDiskInfo, which re-enumerates disks and then rebuilds the disk selection of the current
 * preview on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TS.Language;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;
using WindowsPartitionManager.Views;
using WinForms = System.Windows.Forms;
using TS.Downloader;
using WindowsPartitionManager.Managers;
using System.Collections.ObjectModel;
using TS.MvvmLight.Threading;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace WindowsPartitionManager.Dialogs
{
    public partial class BackupRestoreImpartVM : BackupPageVMBase
    {
        private const string _peDownloadSavePaht = "tempRestore";
        private DateTime _startTime;
        private bool _isImpartBackupFiles;
        private RestoreModeType _restoreModeType;
        /// <summary>
        /// Read by CancelCurrOperate to choose between the failed screen (true) and going back to
        /// the preview screen (false) after the core process stops.
        /// </summary>
        private bool _checkProcessIsRestore;
        private string _impartBackupFilePath = string.Empty;
        private bool _systemRestoreIsPEProccess = false;
        private BackupRestoreInvokeType _backupRestoreInvokeType;
        private string _peZipName;
        private string _restoreBackupTaskGuid = string.Empty;
        private BackupRestorePreviewViewType _previewViewType;
        private BackupRestoreProcessViewType _processViewType;
        private bool _isEnabledManage;
        private ErrorCode _restoreErrorCode;
        private string _selectBackupValue;
        /// <summary>
        /// Only changed through RestoreProgressValue, whose setter accepts either a reset to zero
        /// or an increase capped at 0.99.
        /// </summary>
        private double _restoreProgressValue;
        private RestoreBackupFileType _restoreBackupType;
        private List<BackupSuccessDocument> _backupSuccessDocuments = new List<BackupSuccessDocument>();
        private TimeSpan _consumedTime = TimeSpan.Zero;
        /// <summary>
        /// Starts as true, so before any system-restore download the view treats the content as
        /// data files.
        /// </summary>
        private bool _isNotSystemRestorePEPro = true;
        private bool _isRestoreTaskStop;
        /// <summary>
        /// An empty string means no custom restore folder is chosen. The file, system and disk
        /// preview screens each reset it to empty.
        /// </summary>
        private string _fileRestoreSavePath = "";
        private bool _fileRestoreToOldPath = true;
        private ObservableCollection<FileManagerItem> _filePreviewRootItems = new ObservableCollection<FileManagerItem>();
        /// <summary>
        /// Starts as an empty item rather than null, and is reset to a new empty item, so bindings
        /// on the selected node always have an object to read.
        /// </summary>
        private FileManagerItem _treeViewSelectItem = new FileManagerItem();
        private FileManagerItem _treeViewDroptItem;
        private string _selectItemPath = "";
        private string _restore_Path_Explan = string.Empty;
        private long _sourceItemSize;
        private bool _isShowRestoreToSituBtn;
        private bool _isRestoreToSitu;
        private List<FileBackUpPipeFormatInfo> _fileBackUpPipeFormatInfos = new List<FileBackUpPipeFormatInfo>();
        /// <summary>
        /// Created up front, but ProcessViewType sets it to null whenever the view returns to
        /// BackupPreview.
        /// </summary>
        private DiskRestorePipeMsgSendInfo _diskPartSenddata = new DiskRestorePipeMsgSendInfo();
        private ObservableCollection<DiskPartitionManagerItem> _diskPartManagerItemCollection = new ObservableCollection<DiskPartitionManagerItem>();
        private ObservableCollection<DiskInfo> _diskPartInfoItemCollection = new ObservableCollection<DiskInfo>();
        private bool _isRefreshingDisk;
        private long _sourceItemTotalSize;
        private string _sourceItemMountpoints;
        private string _systemWindowsVersion;
        /// <summary>
        /// Starts as true, so controls bound to it are enabled until a backup file is being parsed.
        /// </summary>
        private bool _isNotBackupParsing = true;
        private DiskInfo _selectSystemRestoreTargetDiskItem;

        /// <summary>
        /// 备份还原预览视图类型
        /// </summary>
        public BackupRestorePreviewViewType PreviewViewType
        {
            get { return this._previewViewType; }
            set
            {
                // The side effects below run only on a real change, so setting the same preview
                // type twice does not clear the file tree or disk lists again.
                if (this._previewViewType != value)
                {

                    // Every case runs before the backing field is stored, so any setter or method
                    // called from here still reads the old PreviewViewType.
                    switch (value)
                    {
                        // None means nothing is selected yet, so management stays disabled while
                        // parsing controls stay enabled.
                        case BackupRestorePreviewViewType.None:
                            this.IsEnabledManage = false;
                            this.IsNotBackupParsing = true;
                            break;
                        // A missing or foreign backup file still leaves management enabled, so the
                        // user can pick or manage another file.
                        case BackupRestorePreviewViewType.BackupFileNotExists:
                            this.IsEnabledManage = true;
                            this.IsNotBackupParsing = true;
                            break;
                        case BackupRestorePreviewViewType.BackupFileNotThisAppBackup:
                            this.IsEnabledManage = true;
                            this.IsNotBackupParsing = true;
                            break;
                        // While parsing, both flags go false, so management and the controls bound
                        // to IsNotBackupParsing are disabled until one of the preview types is
                        // set.
                        case BackupRestorePreviewViewType.BackupFileParsing:
                            this.IsEnabledManage = false;
                            this.IsNotBackupParsing = false;
                            // The tree is swapped for a new collection only when it holds items,
                            // so a new parse never shows nodes from the previous file and an
                            // already empty tree raises no extra notification.
                            if (this.FilePreviewRootItems.Count() > 0)
                            {
                                this.FilePreviewRootItems = new ObservableCollection<FileManagerItem>();
                                // The selection is reset to an empty item together with the tree,
                                // so it never points at a node of the discarded tree.
                                this.TreeViewSelectItem = new FileManagerItem();
                            }
                            // Both disk collections are replaced together if either one holds
                            // data, because the disk preview shows them side by side.
                            if(this.DiskPartManagerItemCollection.Count>0|| this.DiskPartInfoItemCollection.Count>0)
                            {
                                this.DiskPartManagerItemCollection = new ObservableCollection<DiskPartitionManagerItem>();
                                this.DiskPartInfoItemCollection = new ObservableCollection<DiskInfo>();
                            }
                            break;
                        case BackupRestorePreviewViewType.FilesBackupRestorePreview:
                            // Any open message dialog is closed before the parsed file preview
                            // appears.
                            MessageDialog.CloseAllDialog();
                            this.IsEnabledManage = true;
                            this.IsNotBackupParsing = true;
                            // The save path is cleared and "restore to original location" is
                            // selected again, so choices made for an earlier file do not carry
                            // over.
                            this.FileRestoreSavePath = "";
                            this.FileRestoreToOldPath = true;
                            break;
                        case BackupRestorePreviewViewType.SystemBackupRestorePreview:
                            MessageDialog.CloseAllDialog();
                            this.IsEnabledManage = true;
                            this.FileRestoreSavePath = "";
                            this.IsNotBackupParsing = true;
                            break;
                        // Besides the common resets, the disk preview always starts with in-place
                        // restore turned off.
                        case BackupRestorePreviewViewType.DiskOrPartitionBackupRestorePreview:
                            MessageDialog.CloseAllDialog();
                            this.IsEnabledManage = true;
                            this.FileRestoreSavePath = "";
                            this.IsNotBackupParsing = true;
                            // Going through the property rather than the field means
                            // SourceTargetDataStatesReset runs if in-place restore was on, and it
                            // runs while PreviewViewType still holds the old value.
                            this.IsRestoreToSitu=false;
                            break;
                    }
                    // The field is stored only after the switch, so the property-changed
                    // notification comes after all dependent properties have been updated.
                    this._previewViewType = value;
                    this.RaisePropertyChanged("PreviewViewType");
                }
            }
        }
        /// <summary>
        /// 备份还原处理过程视图类型
        /// </summary>
        public BackupRestoreProcessViewType ProcessViewType
        {
            get { return this._processViewType; }
            set
            {
                // As with PreviewViewType, the per-stage actions run only when the stage actually
                // changes.
                if (this._processViewType != value)
                {
                    switch (value)
                    {
                        case BackupRestoreProcessViewType.BackupPreview:

                            // Returning to the preview stage drops the pipe data built for the
                            // previous disk restore.
                            this._diskPartSenddata = null;
                            break;
                        case BackupRestoreProcessViewType.BackupRestoring:
                            // Starting a restore clears the stop flag and sets progress to zero.
                            // The zero goes through the setter's reset path, because a zero would
                            // otherwise be rejected as a decrease.
                            this.IsRestoreTaskStop = false;
                            this.RestoreProgressValue = 0;
                            break;
                        case BackupRestoreProcessViewType.BackupRestoreFailed:
                            break;
                    }
                    this._processViewType = value;
                    this.RaisePropertyChanged("ProcessViewType");
                }
            }
        }
        /// <summary>
        /// 已选择要还原的备份文件
        /// </summary>
        public bool IsEnabledManage
        {
            get { return this._isEnabledManage; }
            set
            {
                if (this._isEnabledManage != value)
                {
                    this._isEnabledManage = value;
                    this.RaisePropertyChanged("IsEnabledManage");
                }
            }
        }
        /// <summary>
        /// 备份还原失败的错误码
        /// </summary>
        public ErrorCode RestoreErrorCode
        {
            get { return this._restoreErrorCode; }
            set
            {
                if (this._restoreErrorCode != value)
                {
                    this._restoreErrorCode = value;
                    this.RaisePropertyChanged("RestoreErrorCode");
                }
            }
        }
        /// <summary>
        /// 是否备份文件为解析状态
        /// </summary>
        public bool IsNotBackupParsing
        {
            get { return this._isNotBackupParsing; }
            set
            {
                if (this._isNotBackupParsing != value)
                {
                    this._isNotBackupParsing = value;
                    this.RaisePropertyChanged("IsNotBackupParsing");
                }
            }
        }
        /// <summary>
        /// 选中的备份文件路径
        /// </summary>
        public string SelectBackupValue
        {
            get { return this._selectBackupValue; }
            set
            {
                // Reselecting the same path does nothing, so the same file is not parsed twice in
                // a row.
                if (this._selectBackupValue != value)
                {
                    this._selectBackupValue = value;
                    this.RaisePropertyChanged("SelectBackupValue");
                    // The preview starts after the change notification, so bound controls already
                    // show the new path when parsing begins.
                    this.BackupFilePreview(value);
                }

            }
        }
        /// <summary>
        /// 备份还原正在进行的进度条
        /// </summary>
        public double RestoreProgressValue
        {
            get { return this._restoreProgressValue; }
            set
            {
                // Zero is always accepted as a reset, even if the current value is higher, and it
                // raises a notification even when the value is already zero.
                if (value == 0)
                {
                    this._restoreProgressValue = value;
                    this.RaisePropertyChanged("RestoreProgressValue");
                    return;
                }

                // Any other value is accepted only if it is larger than the current one and no
                // more than 0.99. For example, from 0.5, a value of 0.4 is ignored, 0.7 is
                // accepted, and 1.0 is ignored, so the bar holds at 0.99 until something else
                // changes the view.
                if (this._restoreProgressValue < value && value <= 0.99)
                {
                    this._restoreProgressValue = value;
                    this.RaisePropertyChanged("RestoreProgressValue");
                }
            }
        }
        /// <summary>
        /// 要还原的备份文件类型
        /// </summary>
        public RestoreBackupFileType RestoreBackupType
        {
            get { return this._restoreBackupType; }
            set
            {
                if (this._restoreBackupType != value)
                {
                    this._restoreBackupType = value;
                    this.RaisePropertyChanged("RestoreBackupType");
                }
            }
        }
        /// <summary>
        /// 备份成功后的备份文件列表
        /// </summary>
        public List<BackupSuccessDocument> BackupSuccessDocuments
        {
            get { return this._backupSuccessDocuments; }
            set
            {
                // Compares list references, not contents, so assigning the same list instance
                // after changing its items raises no notification.
                if (this._backupSuccessDocuments != value)
                {
                    this._backupSuccessDocuments = value;
                    this.RaisePropertyChanged("BackupSuccessDocuments");
                }
            }
        }
        /// <summary>
        /// 备份花费的时间
        /// </summary>
        public TimeSpan ConsumedTime
        {
            get { return this._consumedTime; }
            set
            {
                // Compares TimeSpan values, so assigning an equal duration raises no notification.
                if (this._consumedTime != value)
                {
                    this._consumedTime = value;
                    this.RaisePropertyChanged("ConsumedTime");
                }

            }
        }
        /// <summary>
        /// 系统备份还原下载的是否为数据文件
        /// </summary>
        public bool IsNotSystemRestorePEPro
        {
            get { return this._isNotSystemRestorePEPro; }
            set
            {
                if (this._isNotSystemRestorePEPro != value)
                {
                    this._isNotSystemRestorePEPro = value;
                    this.RaisePropertyChanged("IsNotSystemRestorePEPro");
                }
            }
        }
        /// <summary>
        /// 备份还原任务不能停止
        /// </summary>
        public bool IsRestoreTaskStop
        {
            get { return this._isRestoreTaskStop; }
            set
            {
                if (this._isRestoreTaskStop != value)
                {
                    this._isRestoreTaskStop = value;

                    this.RaisePropertyChanged("IsRestoreTaskStop");
                }
            }
        }
        /// <summary>
        /// 文件备份还原保存路径
        /// </summary>
        public string FileRestoreSavePath
        {
            get { return this._fileRestoreSavePath; }
            set
            {
                if (this._fileRestoreSavePath != value)
                {
                    this._fileRestoreSavePath = value;
                    this.RaisePropertyChanged("FileRestoreSavePath");

                }
            }
        }
        /// <summary>
        /// 文件还原到原始位置选中状态
        /// </summary>
        public bool FileRestoreToOldPath
        {
            get { return this._fileRestoreToOldPath; }
            set
            {
                if (this._fileRestoreToOldPath != value)
                {
                    this._fileRestoreToOldPath = value;
                    this.RaisePropertyChanged("FileRestoreToOldPath");

                }
            }
        }
        /// <summary>
        /// 文件备份树状列表根节点
        /// </summary>
        public ObservableCollection<FileManagerItem> FilePreviewRootItems
        {
            get { return this._filePreviewRootItems; }
            set
            {
                if (this._filePreviewRootItems != value)
                {
                    this._filePreviewRootItems = value;
                    this.RaisePropertyChanged("FilePreviewRootItems");

                }
            }
        }
        /// <summary>
        /// 文件树当前选中的项
        /// </summary>
        public FileManagerItem TreeViewSelectItem
        {
            get { return this._treeViewSelectItem; }
            set
            {
                // Compares by reference with the overloaded-free != operator on FileManagerItem,
                // so assigning a different but equal-looking item still notifies.
                if (this._treeViewSelectItem != value)
                {
                    this._treeViewSelectItem = value;
                    this.RaisePropertyChanged("TreeViewSelectItem");
                }
            }
        }
        /// <summary>
        /// 文件树当前拖放的项
        /// </summary>
        public FileManagerItem TreeViewDropItem
        {
            get { return this._treeViewDroptItem; }
            set
            {
                if (this._treeViewDroptItem != value)
                {
                    this._treeViewDroptItem = value;
                    this.RaisePropertyChanged("TreeViewDropItem");
                }
            }
        }
        /// <summary>
        /// 当前选择的备份文件的路径
        /// </summary>
        public string SelectItemPath
        {
            get { return this._selectItemPath; }
            set
            {
                if (this._selectItemPath != value)
                {

                    this._selectItemPath = value;
                    this.RaisePropertyChanged("SelectItemPath");
                }
            }
        }
        /// <summary>
        /// 当前选择的备份文件原始大小
        /// </summary>
        public long SourceItemSize
        {
            get { return this._sourceItemSize; }
            set
            {
                if (this._sourceItemSize != value)
                {
                    this._sourceItemSize = value;
                    this.RaisePropertyChanged("SourceItemSize");
                }
            }
        }
        public bool IsShowRestoreToSituBtn
        {
            get { return this._isShowRestoreToSituBtn; }
            set
            {
                if (this._isShowRestoreToSituBtn != value)
                {
                    this._isShowRestoreToSituBtn = value;
                    this.RaisePropertyChanged("IsShowRestoreToSituBtn");
                }
            }
        }
        public bool IsRestoreToSitu
        {
            get { return this._isRestoreToSitu; }
            set
            {
                // When turning off, SourceTargetDataStatesReset runs before the field changes, so
                // it still sees the flag as true. When turning on, the reset and
                // CheckedOriginalRestoreData run after the field and notification change, so they
                // see true.
                if (this._isRestoreToSitu != value)
                {
                    if (!value)
                    {
                        this.SourceTargetDataStatesReset();
                    }
                    this._isRestoreToSitu = value;
                    this.RaisePropertyChanged("IsRestoreToSitu");
                    // Turning in-place restore on first clears the earlier source and target
                    // choices, then marks the original data, so the two selections always start
                    // from a reset state.
                    if (value)
                    {
                        this.SourceTargetDataStatesReset();
                        this.CheckedOriginalRestoreData();
                    }
                }
            }
        }

        public ObservableCollection<DiskPartitionManagerItem> DiskPartManagerItemCollection
        {
            get { return this._diskPartManagerItemCollection; }
            set
            {
                // There is no equality check here, so every assignment raises a notification, even
                // when the same collection is assigned.
                this._diskPartManagerItemCollection = value;
                this.RaisePropertyChanged("DiskPartManagerItemCollection");
            }
        }
        public ObservableCollection<DiskInfo> DiskPartInfoItemCollection
        {
            get { return this._diskPartInfoItemCollection; }
            set
            {
                // Like the partition collection, this always notifies; the parsing preview
                // replaces both collections together.
                this._diskPartInfoItemCollection = value;
                this.RaisePropertyChanged("DiskPartInfoItemCollection");
            }
        }
        public bool IsRefreshingDisk
        {
            get { return this._isRefreshingDisk; }
            set
            {
                if (this._isRefreshingDisk != value)
                {
                    this._isRefreshingDisk = value;
                    this.RaisePropertyChanged("IsRefreshingDisk");
                }
            }
        }
        public long SourceItemTotalSize
        {
            get
            {
                return this._sourceItemTotalSize;
            }
            set
            {
                if (this._sourceItemTotalSize != value)
                {
                    this._sourceItemTotalSize = value;
                    this.RaisePropertyChanged("SourceItemTotalSize");
                }
            }
        }
        public string SourceItemMountpoints
        {
            get
            {
                return this._sourceItemMountpoints;
            }
            set
            {
                if (this._sourceItemMountpoints != value)
                {
                    this._sourceItemMountpoints = value;
                    this.RaisePropertyChanged("SourceItemMountpoints");
                }
            }
        }
        public string SystemWindowsVersion
        {
            get { return this._systemWindowsVersion; }
            set
            {
                if (this._systemWindowsVersion != value)
                {
                    this._systemWindowsVersion = value;
                    this.RaisePropertyChanged("SystemWindowsVersion");
                }
            }
        }
        /// <summary>
        /// 选择的系统还原的目标磁盘
        /// </summary>
        public DiskInfo SelectSystemRestoreTargetDiskItem
        {
            get { return this._selectSystemRestoreTargetDiskItem; }
            set
            {
                // Compares by reference, so only assigning a different DiskInfo instance updates
                // the selected target disk.
                if (this._selectSystemRestoreTargetDiskItem != value)
                {
                    this._selectSystemRestoreTargetDiskItem = value;
                    this.RaisePropertyChanged("SelectSystemRestoreTargetDiskItem");
                }
            }
        }
        /// <summary>
        /// 关闭当前窗体请求
        /// </summary>
        public event EventHandler CloseRequested;
        /// <summary>
        /// 关闭当前窗体
        /// </summary>
        public DelegateCommand ExecuteCloseRestoreDialog
        {
            get
            {
                // Each read of a command property builds a new DelegateCommand around the same
                // handler method.
                return new DelegateCommand(this.CloseRestoreDialog);
            }
        }
        /// <summary>
        /// 点击导入备份文件
        /// </summary>
        public DelegateCommand ExecuteBackupImpart
        {
            get
            {
                return new DelegateCommand(this.BackupImpart);
            }
        }
        /// <summary>
        /// 去管理备份文件
        /// </summary>
        public DelegateCommand ExecuteGotoBackupManage
        {
            get { return new DelegateCommand(this.GotoBackupManage); }
        }
        /// <summary>
        /// 去备份管理查看系统备份还原模式选择设置
        /// </summary>
        public DelegateCommand ExecuteGotoSystemBackupRestoreModeSee
        {
            get { return new DelegateCommand(this.GotoSystemBackupRestoreModeSee); }
        }
        /// <summary>
        /// 重试备份还原
        /// </summary>
        public DelegateCommand ExecuteRetryBackupRestore
        {
            get { return new DelegateCommand(this.RetryBackupRestore); }
        }
        /// <summary>
        /// 改变文件备份还原保存的路径
        /// </summary>
        public DelegateCommand ExecuteChangedFilesBackupRestoreSavePath
        {
            get { return new DelegateCommand(this.ChangedFilesBackupRestoreSavePath); }
        }
        /// <summary>
        /// 树状文件列表勾选命令
        /// </summary>
        public DelegateCommand<object> ExcuteCheckChangeCommand
        {
            get { return new DelegateCommand<object>(this.OnCheckChangeCommand); }
        }
        /// <summary>
        /// 树状文件列表展开节点命令
        /// </summary>
        public DelegateCommand<object> ExcuteExpandTreeItemCommand
        {
            get { return new DelegateCommand<object>(this.OnExpandTreeItemCommand); }
        }
        /// <summary>
        /// 树状文件列表选中节点改变命令
        /// </summary>
        public DelegateCommand<RoutedPropertyChangedEventArgs<object>> SelectedItemChangedCommand
        {
            // The handler receives the tree's routed selection-changed arguments directly, not
            // just the new item.
            get { return new DelegateCommand<RoutedPropertyChangedEventArgs<object>>(this.OnItemSelected); }
        }
        /// <summary>
        /// 鼠标左键点击DataGrdiRow的命令
        /// </summary>
        public DelegateCommand<object> ExcuteDataGridRowClickCommand
        {
            get { return new DelegateCommand<object>(this.OnDataGridRowClick); }
        }
        /// <summary>
        /// 文件备份还原保存的路径更改命令
        /// </summary>
        public DelegateCommand<object> ExcuteTextChangeCommand
        {
            get { return new DelegateCommand<object>(this.OnTextChange); }
        }
        /// <summary>
        /// 文件备份恢复开始
        /// </summary>
        public DelegateCommand<object> ExcuteStartRestoreFileBackup
        {
            get { return new DelegateCommand<object>(this.StartRestoreFileBackup); }
        }
        /// <summary>
        /// 磁盘全选按钮被点击
        /// </summary>
        public DelegateCommand<object> ExecuteSourceSelectAllCommand
        {
            get { return new DelegateCommand<object>(this.SourceSelectAllCommand); }
        }
        /// <summary>
        /// 磁盘某个备份项按钮被点击
        /// </summary>
        public DelegateCommand<object> ExecuteSourceSelectPartItemCommand
        {
            get { return new DelegateCommand<object>(this.SourceSelectPartItemCommand); }
        }
        /// <summary>
        /// 目标磁盘全选按钮被点击
        /// </summary>
        public DelegateCommand<object> ExecuteTargetSelectAllCommand
        {
            get { return new DelegateCommand<object>(this.TargetSelectAllCommand); }
        }
        /// <summary>
        /// 目标磁盘某个备份项按钮被点击
        /// </summary>
        public DelegateCommand<object> ExecuteTargetSelectPartItemCommand
        {
            get { return new DelegateCommand<object>(this.TargetSelectPartItemCommand); }
        }
        /// <summary>
        /// 备份还原开始
        /// </summary>
        public DelegateCommand ExcuteStartRestoreDiskPartBackup
        {
            get { return new DelegateCommand(this.StartRestoreDiskPartBackupCommand); }
        }
        /// <summary>
        /// 备份还原开始
        /// </summary>
        public DelegateCommand ExcuteStartRestoreSystemBackup
        {
            get { return new DelegateCommand(this.StartRestoreSystemBackupCommand); }
        }
        /// <summary>
        /// Runs the base unload first, then removes the two Messenger subscriptions made in the
        /// constructor.
        /// </summary>
        protected override void OnPageUnLoaded()
        {
            base.OnPageUnLoaded();
            // The token must match the one used in the constructor
            // (ModuleIdType.BackUpAndRestore), or the subscription stays and this instance keeps
            // receiving messages after the page unloads.
            Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore);
            Messenger.Default.Unregister<DeviceStatus>(this, MsgType.DeviceChanged);
        }
        protected override void CancelCurrOperate()
        {
            // Listening on the core process stops before the view state changes, so no late
            // progress or result message acts on the screen being switched.
            base.CancelCurrOperate();
            this.StopListenProcess();
            this._logger.Info(string.Format("Core Exe Error：{0},Restore Type:{1}", this._checkProcessIsRestore, this.RestoreBackupType));
            // If the stopped process was a restore, the outcome is shown as a failure with an
            // unknown error code instead of returning to the preview.
            if (this._checkProcessIsRestore)
            {
                this.RestoreErrorCode = ErrorCode.Failed_Unkonow;
                this.ProcessViewType = BackupRestoreProcessViewType.BackupRestoreFailed;
            }
            else
            {
                // For every known backup type, the view goes back to the preview stage and shows
                // the no-file screen. Files first needs the database work to stop.
                switch (this.RestoreBackupType)
                {
                    case RestoreBackupFileType.None:
                        this.ProcessViewType = BackupRestoreProcessViewType.BackupPreview;
                        this.PreviewViewType = BackupRestorePreviewViewType.BackupFileNotExists;
                        break;
                    case RestoreBackupFileType.Disk:
                        this.ProcessViewType = BackupRestoreProcessViewType.BackupPreview;
                        this.PreviewViewType = BackupRestorePreviewViewType.BackupFileNotExists;
                        break;
                    case RestoreBackupFileType.Files:
                        // Asks the database manager to stop, then loops on the current thread
                        // until it reports that its run has finished, and only then switches the
                        // view.
                        SqliteDataBaseManager.Instance.SuccessStop();
                        bool isStop = true;
                        while (isStop)
                        {
                            if (SqliteDataBaseManager.Instance.IsRunFinish)
                            {
                                isStop = false;
                                this.ProcessViewType = BackupRestoreProcessViewType.BackupPreview;
                                this.PreviewViewType = BackupRestorePreviewViewType.BackupFileNotExists;
                            }
                        }
                        break;
                    case RestoreBackupFileType.System:
                        this.ProcessViewType = BackupRestoreProcessViewType.BackupPreview;
                        this.PreviewViewType = BackupRestorePreviewViewType.BackupFileNotExists;
                        break;
                    default:
                        // An unknown RestoreBackupType only writes a log entry, and the view is
                        // left as it is.
                        Helper.LoggerHelper.Log.Info("Backup Preview Type is Error");
                        break;
                }
            }
        }

        protected override void OnRefreshDisk()
        {
            this._logger.Info("Refresh Disk Data");
            // A manual refresh passes false, so no confirmation prompt is shown, unlike refreshes
            // caused by hot-plug events.
            this.OnRefreshDiskInfo(false);
        }
        public BackupRestoreImpartVM(BackupRestoreInvokeType restoreInvokeType, string parameter = null)
        {

            // Registered with isThreadSafe set, so the handler is called through the Messenger's
            // thread-safe delivery path. Registration comes before DataInit, so messages sent
            // during DataInit already reach BackupRestoreMessage.
            Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore, (msg) =>
            {
                BackupRestoreMessage(msg);
            }, isThreadSafe: true);
            // Hot-plug: the main window sends DeviceChanged when a disk arrives or leaves.
            Messenger.Default.Register<DeviceStatus>(this, MsgType.DeviceChanged, this.OnDeviceChanged);
            // The optional parameter defaults to null and is passed on unchanged along with how
            // the dialog was invoked.
            this.DataInit(restoreInvokeType, parameter);
        }
        /// <summary>
        /// 接到消息发生设备改变，更新还原中所选择的磁盘状态信息
        /// </summary>
        private void OnRestoreUpdateDiskInfo()
        {

            // Does nothing when the pipe client reports no disk, so the selection state is not
            // rebuilt from an empty disk list.
            if (!NamedPipeClient.Instance.HasDisk)
            {
                return;
            }
            // The rebuild is posted to the UI thread because it changes bound collections, and it
            // only applies to the two disk-related preview screens. For any other preview nothing
            // is rebuilt.
            DispatcherHelper.AsyncRunOnUI(() =>
            {

                // The disk/partition preview rebuilds its source and target partition state from
                // the refreshed disk data.
                if (this.PreviewViewType == BackupRestorePreviewViewType.DiskOrPartitionBackupRestorePreview)
                {
                    this.UpdateDiskInfoResetInit();
                }
                // The system preview rebuilds its target-disk state instead. The two checks cannot
                // both be true at once.
                if (this.PreviewViewType == BackupRestorePreviewViewType.SystemBackupRestorePreview)
                {
                    this.UpdateSystemDiskInfoResetInit();
                }
            });
        }
        private void OnDeviceChanged(DeviceStatus msgCode)
        {
            switch (msgCode)
            {
                // Change, arrival and remove-complete all lead to the same automatic refresh,
                // which asks the user for confirmation. Other device statuses are ignored.
                case DeviceStatus.DeviceChange:
                case DeviceStatus.DeviceArrival:
                case DeviceStatus.DeviceRemoveComplete:
                    this.OnRefreshDiskInfo(true);
                    break;
                default:
                    break;
            }
        }

        private void OnRefreshDiskInfo(bool isAuto = true)
        {
            // Refreshing only matters while a disk-related preview is on screen. In any other view
            // the call returns without logging or prompting.
            if (this.PreviewViewType == BackupRestorePreviewViewType.DiskOrPartitionBackupRestorePreview 
                || this.PreviewViewType == BackupRestorePreviewViewType.SystemBackupRestorePreview)
            {
                this._logger.Info("Start Refresh Disk Data");
                if (isAuto)
                {
                    // For refreshes caused by a device change, the user is asked first. If the
                    // dialog returns false, the refresh is skipped and IsRefreshingDisk is never
                    // set.
                    if (!DialogHelper.ShowDialogNotBackGray(LanguageHelper.GetString("TargetCheck_Content6"),
                           LanguageHelper.GetString("partition_diskinfo_reload"),
                           LanguageHelper.GetString("Btn_Cancel"),
                           MessageIcon.Warn, true))
                    {
                        return;
                    }
                }
            
                // Set before the refresh starts and cleared only in the UI callback, so bound
                // controls stay in the refreshing state for the whole re-enumeration.
                this.IsRefreshingDisk = true;
                // The continuation is attached through the awaiter's OnCompleted without blocking
                // the caller. It may run off the UI thread, so the work inside is posted back to
                // it.
                NameClientDiskEnum.Instance.RefreshDiskInfo().GetAwaiter().OnCompleted(() =>
                {
                    DispatcherHelper.AsyncRunOnUI(() =>
                    {
                        // Broadcasts the disk update to other listeners, using MsgType.UpdateDisk
                        // as both the message and the token.
                        Messenger.Default.Send(MsgType.UpdateDisk, MsgType.UpdateDisk);
                       
                        // This dialog's own disk selection is rebuilt after the broadcast, and the
                        // refreshing flag is cleared only after that, in the same UI-thread
                        // callback.
                        this.OnRestoreUpdateDiskInfo();
                        this.IsRefreshingDisk = false;
                    });

                });
            }

        }

    }
}
