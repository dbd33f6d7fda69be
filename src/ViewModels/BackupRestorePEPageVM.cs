/*
 * Drives the PE restore page: it lists the successful backup documents, previews the chosen backup
 * file, and gathers the data needed to restore a system backup onto another disk. Selecting a
 * document triggers BackupFilePreview, which sends a file-type request through
 * NamePipeBaseLibrary. Replies come back through the Messenger to BackupRestorePEMessage, which
 * for a system backup sends a second preview request and then calls SyatemBackupParsedDataInit to
 * fill the source and target disk collections. Importing a file uses the same file-type request
 * but, on success, stores the file as a new task document and reselects it. _isImpartBackupFiles
 * tells the shared reply handler which flow is running, and PEPreviewViewType is the state the
 * view shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Managers;
using WindowsPartitionManager.Models;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.IO;
using System.Runtime.InteropServices;
using WindowsPartitionManager.Dialogs;

namespace WindowsPartitionManager.ViewModels
{
    /// <summary>
    /// PE备份还原数据加载
    /// </summary>
    public class BackupRestorePEPageVM : BackupPageVMBase
    {
        #region - 成员变量及构造函数 -

        private string _impartBackupFilePath = string.Empty;    // 导入备份文件路径
        /// <summary>
        /// Read by BackupRestorePEMessage to decide whether a file-type reply belongs to an import
        /// or to a preview of an existing document. BackupImpart sets it to true and
        /// BackupFilePreview sets it to false before each request is sent.
        /// </summary>
        private bool _isImpartBackupFiles = false;  // 当前执行的预览为导入备份文件
        private bool _pageIsOnceLoaded = true;  // 页面是否第一次加载
        private bool _isNotBackupParsing = true; // 是否预览状态
        private PEBackupRestorePreviewViewType _pEPreviewViewType = PEBackupRestorePreviewViewType.None; // 备份文件预览的状态

        /// <summary>
        /// Newest-first list built by DataInit and UpdateData from the documents of all backup
        /// tasks.
        /// </summary>
        private List<BackupSuccessDocument> _backupSuccessDocuments = new List<BackupSuccessDocument>();    //  所有列表的备份文档集合

        /// <summary>
        /// 构造函数
        /// </summary>
        public BackupRestorePEPageVM()
        {
            // These handlers let other parts of the program reload the document list, or abort a
            // pending pipe request, by sending the MsgType tokens to this instance.
            Messenger.Default.Register<MsgType>(this, MsgType.PERestorePageInitData, (args) => DataInit());

            Messenger.Default.Register<MsgType>(this, MsgType.PERestorePageNotGetViewType, (args) => CancelCurrOperate());
        }

        #endregion


        #region - 属性 -

        public bool PageIsOnceLoaded
        {
            get { return _pageIsOnceLoaded; }
            set
            {
                // Changes are stored but not announced to bindings. This flag only tracks whether
                // the page is currently loaded: OnPageLoaded clears it and OnPageUnLoaded sets it.
                if (_pageIsOnceLoaded != value)
                {
                    _pageIsOnceLoaded = value;
                }
            }
        }

        /// <summary>
        /// 备份文件预览的状态
        /// </summary>
        public PEBackupRestorePreviewViewType PEPreviewViewType
        {
            get { return _pEPreviewViewType; }
            set
            {
                // The switch runs before the new value is stored, so its side effects happen while
                // the old state is still current. An unchanged value skips them entirely.
                if (_pEPreviewViewType != value)
                {
                    switch (value)
                    {
                        case PEBackupRestorePreviewViewType.None:
                        case PEBackupRestorePreviewViewType.BackupFileNotExists:
                        case PEBackupRestorePreviewViewType.BackupFileNotThisAppBackup:
                            IsNotBackupParsing = true;
                            break;
                        // Entering the finished preview closes every open message dialog before
                        // the view switches to the disk preview.
                        case PEBackupRestorePreviewViewType.SystemBackupRestorePreview:
                            MessageDialog.CloseAllDialog();
                            IsNotBackupParsing = true;
                            break;
                        case PEBackupRestorePreviewViewType.BackupFileParsing:
                            IsNotBackupParsing = false;
                            // When a parse begins, the previous backup's disk lists are replaced
                            // with empty collections so stale disks are not shown during parsing.
                            // Lists that are already empty are left as they are.
                            if (DiskPartManagerItemCollection.Count() > 0 || DiskPartInfoItemCollection.Count() > 0)
                            {
                                DiskPartManagerItemCollection = new System.Collections.ObjectModel.ObservableCollection<DiskPartitionManagerItem>();
                                DiskPartInfoItemCollection = new System.Collections.ObjectModel.ObservableCollection<DiskInfo>();
                            }
                            break;
                    }
                    _pEPreviewViewType = value;
                    this.RaisePropertyChanged(nameof(PEPreviewViewType));
                }
            }
        }

        /// <summary>
        /// 当前选中备份文件是否为非预览状态,且是备份任务的
        /// </summary>
        public bool IsNotBackupParsing
        {
            get
            {
                return _isNotBackupParsing;
            }
            set
            {
                if (_isNotBackupParsing != value)
                {
                    _isNotBackupParsing = value;
                    this.RaisePropertyChanged(nameof(IsNotBackupParsing));
                }
            }
        }

        /// <summary>
        /// Holds a Backup_Guid rather than a path: DataInit assigns a document's Backup_Guid here,
        /// and BackupFilePreview resolves the value through GetBackupSuccessDocument.
        /// </summary>
        private string _selectBackupValue = null;
        /// <summary>
        /// 选中的备份时间Guid文件路径
        /// </summary>
        public string SelectBackupValue
        {
            get { return _selectBackupValue; }
            set
            {
                if (_selectBackupValue != value)
                {
                    _selectBackupValue = value;
                    this.RaisePropertyChanged(nameof(SelectBackupValue));
                    // Any non-null change starts a new preview immediately. Assigning the same
                    // value again does nothing, which is why DataInit clears this to null before
                    // selecting the newest document.
                    if (value != null)
                    {
                        BackupFilePreview(value);
                    }
                }
            }
        }

        /// <summary>
        /// 获取备份记录
        /// </summary>
        public List<BackupSuccessDocument> BackupSuccessDocuments
        {
            get { return _backupSuccessDocuments; }
            set
            {
                if (_backupSuccessDocuments != value)
                {
                    _backupSuccessDocuments = value;
                    this.RaisePropertyChanged(nameof(BackupSuccessDocuments));
                }
            }
        }

        /// <summary>
        /// Filled from the parsed backup in SyatemBackupParsedDataInit, with one item per disk
        /// stored in the backup file. StartRestoreSystemBackupCommand passes only the first item to
        /// the restore dialog.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<DiskPartitionManagerItem> _diskPartManagerItemCollection = new System.Collections.ObjectModel.ObservableCollection<DiskPartitionManagerItem>();
        /// <summary>
        /// 每个磁盘备份预览的磁盘信息列表Item
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<DiskPartitionManagerItem> DiskPartManagerItemCollection
        {
            get { return _diskPartManagerItemCollection; }
            set
            {
                // Unlike most setters here, this one has no equality check and raises
                // PropertyChanged on every assignment, even when the same instance is set again.
                _diskPartManagerItemCollection = value;
                this.RaisePropertyChanged(nameof(DiskPartManagerItemCollection));
            }
        }

        /// <summary>
        /// Holds the current non-dynamic disks of the machine that are offered as restore targets.
        /// Each disk's IsEnabled flag says whether it can hold SourceItemTotalSize.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<DiskInfo> _diskPartInfoItemCollection = new System.Collections.ObjectModel.ObservableCollection<DiskInfo>();
        /// <summary>
        /// 目标磁盘，备份预览的磁盘列表集合
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<DiskInfo> DiskPartInfoItemCollection
        {
            get { return _diskPartInfoItemCollection; }
            set
            {
                _diskPartInfoItemCollection = value;
                this.RaisePropertyChanged(nameof(DiskPartInfoItemCollection));
            }
        }

        private DiskInfo _selectSystemRestoreTargetDiskItem = null;
        /// <summary>
        /// 还原到的磁盘选中Item
        /// </summary>
        public DiskInfo SelectSystemRestoreTargetDiskItem
        {
            get { return _selectSystemRestoreTargetDiskItem; }
            set
            {
                if (_selectSystemRestoreTargetDiskItem != value)
                {
                    _selectSystemRestoreTargetDiskItem = value;
                    this.RaisePropertyChanged(nameof(SelectSystemRestoreTargetDiskItem));
                }
            }
        }

        /// <summary>
        /// Sum of Part_size over every partition in the parsed backup. Target disks whose
        /// Total_size is smaller are disabled.
        /// </summary>
        private long _sourceItemTotalSize = 0;
        /// <summary>
        /// 被还原的系统盘的总大小
        /// </summary>
        public long SourceItemTotalSize
        {
            get { return _sourceItemTotalSize; }
            set
            {
                if (_sourceItemTotalSize != value)
                {
                    _sourceItemTotalSize = value;
                    this.RaisePropertyChanged(nameof(SourceItemTotalSize));
                }
            }
        }

        /// <summary>
        /// Comma-joined distinct drive letters of the backup's partitions, in order of first
        /// appearance, for example "C,D".
        /// </summary>
        private string _sourceItemMountpoints = null;
        /// <summary>
        /// 被还原的系统盘的挂载盘符
        /// </summary>
        public string SourceItemMountpoints
        {
            get { return _sourceItemMountpoints; }
            set
            {
                if (_sourceItemMountpoints != value)
                {
                    _sourceItemMountpoints = value;
                    this.RaisePropertyChanged(nameof(SourceItemMountpoints));
                }
            }
        }

        private string _systemWindowsVersion = null;
        /// <summary>
        /// 被还原的系统盘的Windows版本
        /// </summary>
        public string SystemWindowsVersion
        {
            get { return _systemWindowsVersion; }
            set
            {
                if (_systemWindowsVersion != value)
                {
                    _systemWindowsVersion = value;
                    this.RaisePropertyChanged(nameof(SystemWindowsVersion));
                }
            }
        }

        #endregion


        #region - 命令 -

        /// <summary>
        /// 执行导入备份文件命令
        /// </summary>
        public DelegateCommand ExecuteBackupImpart
        {
            get
            {
                // Each read of the property builds a new DelegateCommand around the same handler
                // method.
                return new DelegateCommand(BackupImpart);
            }
        }

        /// <summary>
        /// 执行系统还原命令
        /// </summary>
        public DelegateCommand ExcuteStartRestoreSystemBackup
        {
            get
            {
                return new DelegateCommand(StartRestoreSystemBackupCommand);
            }
        }
        #endregion



        #region - 处理方法 -

        /// <summary>
        /// Reached through the PERestorePageNotGetViewType message. It stops the listener, drops
        /// the pipe reply handler so late replies are ignored, and shows the file-not-found state.
        /// </summary>
        protected override void CancelCurrOperate()
        {
            base.CancelCurrOperate();
            StopListenProcess();
            Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore);
            _logger.Info("Core Exe Error");
            PEPreviewViewType = PEBackupRestorePreviewViewType.BackupFileNotExists;
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();
            // The same tokens are registered again on every page load, and the document list is
            // then rebuilt by DataInit.
            Messenger.Default.Register<MsgType>(this, MsgType.PERestorePageInitData, (args) => DataInit());

            Messenger.Default.Register<MsgType>(this, MsgType.PERestorePageNotGetViewType, (args) => CancelCurrOperate());

            DataInit();
            PageIsOnceLoaded = false;
        }

        protected override void OnPageUnLoaded()
        {
            base.OnPageUnLoaded();
            PageIsOnceLoaded = true;
        }

        /// <summary>
        /// 页面持续存在-通知内核磁盘变更时的更新
        /// </summary>
        protected override void OnUpdateDiskInfo()
        {
            // Skipped when the pipe client reports no disks at all, so the target list is never
            // rebuilt as empty.
            if (!NamedPipeClient.Instance.HasDisk)
                return;

            DispatcherHelper.AsyncRunOnUI(() =>
            {
                // Target disks are rebuilt only while a finished system backup preview is shown.
                // In the other states there is no SourceItemTotalSize for the target list to be
                // compared against.
                if (PEPreviewViewType == PEBackupRestorePreviewViewType.SystemBackupRestorePreview)
                {
                    UpdateSystemDiskInfoResetInit();
                }
            });
        }

        #region - 已备份文档列表中重新选备份文件，或者导入备份文件 -

        /// <summary>
        /// 页面传递备份文档数据集合,视图UI相应处理
        /// </summary>
        private void DataInit()
        {
            // Collects the documents of every backup task into one list. The ToList snapshots mean
            // the task collections are not enumerated directly while the list is built.
            List<BackupSuccessDocument> backupSuccessDocument = new List<BackupSuccessDocument>();
            // Clearing the selection first makes the later assignment a real change, so the newest
            // document is previewed even when it was already selected.
            SelectBackupValue = null;
            IsNotBackupParsing = true;
            PEPreviewViewType = PEBackupRestorePreviewViewType.None;
            foreach (BackupTaskData item in BackupTaskManager.Instance.BackupTasks.ToList())
            {
                backupSuccessDocument.AddRange(item.BackupSuccessDocuments.ToList());
            }

            if (backupSuccessDocument.Count() > 0)
            {
                // Sorted newest first by Backup_Success_Time, and the first entry, the newest, is
                // selected. Selecting it starts BackupFilePreview through the SelectBackupValue
                // setter.
                BackupSuccessDocuments = backupSuccessDocument.OrderByDescending(e => e.Backup_Success_Time).ToList();
                SelectBackupValue = BackupSuccessDocuments.FirstOrDefault().Backup_Guid;
            }
        }

        /// <summary>
        /// 备份文档选中项改变，预览备份文件
        /// </summary>
        /// <param name="backup_guid"></param>
        private void BackupFilePreview(string backup_guid)
        {
            _logger.Info("PE, File Preview:" + backup_guid);

            // The guid can fail to resolve, for example when its task has been removed, in which
            // case the not-exists state is shown.
            BackupSuccessDocument document = BackupTaskManager.Instance.GetBackupSuccessDocument(backup_guid);
            if (document == null)
            {
                PEPreviewViewType = PEBackupRestorePreviewViewType.BackupFileNotExists;
                _logger.Info($"PE, BackupFilePreview Not Get Data, bakcup guid:{backup_guid}");
                return;
            }
            // Only a path that is present and exists on disk moves on to parsing. Both failures
            // show the same not-exists state.
            if (string.IsNullOrEmpty(document.BackupFile_Path) || !File.Exists(document.BackupFile_Path))
            {
                _logger.Info("PE, File is null or not exists");
                PEPreviewViewType = PEBackupRestorePreviewViewType.BackupFileNotExists;
                return;
            }

            PEPreviewViewType = PEBackupRestorePreviewViewType.BackupFileParsing;
            _isImpartBackupFiles = false;
            // Passing false sends the request on a background task and uses the larger listen
            // value, so the UI is not held while the pipe call starts.
            StartExecuteGetBackupFileType(document.BackupFile_Path, false);
        }

        #endregion


        #region - 导入备份文件 -

        /// <summary>
        /// 导入备份文件
        /// </summary>
        private void BackupImpart()
        {
            try
            {
                _logger.Info("PE, Open Impart Dialog");
                _impartBackupFilePath = string.Empty;

                // A null or empty result, such as a cancelled dialog, ends the import quietly.
                string selectPath = DialogHelper.ShowSelectFileOrFolderDialog("bk", false);
                _impartBackupFilePath = selectPath;
                if (string.IsNullOrEmpty(_impartBackupFilePath))
                    return;
                // Paths of 260 characters or more are rejected with a dialog before anything is
                // sent over the pipe.
                if (_impartBackupFilePath.Length >= 260)
                {
                    DialogHelper.ShowDialog(LanguageHelper.GetString("Backup_BackupPathTooLong_TipDialogText"),
                        LanguageHelper.GetString("Backup_Ok_Btn"));
                    return;
                }

                // Marks the coming file-type reply as belonging to an import, so
                // BackupRestorePEMessage adds the file as a new document instead of previewing it.
                _isImpartBackupFiles = true;

                _logger.Info("PE, Start Impart Backup：" + _impartBackupFilePath);

                // Passing true calls NamePipeBaseLibrary.Instance.Start on the calling thread and
                // uses the smaller listen value.
                StartExecuteGetBackupFileType(_impartBackupFilePath, true);
            }
            catch (System.Exception ex)
            {
                // Any exception from the dialogs or the request is logged and swallowed, so a
                // failed import never leaves this command handler.
                _logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// 选择备份文件
        /// </summary>
        /// <returns></returns>
        public List<string> FileSelector()
        {
            List<string> returnvalue = new List<string>();

            // The OpenFileName structure is filled for Win32Helper.GetOpenFileName, with a filter
            // restricted to files ending in .bk.
            OpenFileName ofn = new OpenFileName();
            ofn.structSize = Marshal.SizeOf(ofn);
            ofn.filter = "BK Files (*.bk)\0*.bk\0";
            ofn.fileTitle = new string(new char[64]);
            ofn.maxFileTitle = ofn.fileTitle.Length;
            ofn.title = "Select Backup File";
            ofn.flags = 0x00080000 | 0x00000800 | 0x00000004 | 0x00000008 | 0x00001000;

            // A buffer of 2048 characters is handed to the dialog as unmanaged memory to receive
            // the selection. maxFile tells the dialog how large that buffer is.
            string path = new string(new char[2048]);
            ofn.file = Marshal.StringToBSTR(path);
            ofn.maxFile = path.Length;

            if (Win32Helper.GetOpenFileName(ofn))
            {
                List<string> filelist = new List<string>();
                // The result buffer holds null-terminated strings one after another and ends with
                // an empty string. Each step moves past one string plus its terminator, at 2 bytes
                // per character: "C:\bk" is 5 characters, so the pointer advances 5*2+2 = 12
                // bytes.
                Int64 p = (Int64)ofn.file;
                string str = Marshal.PtrToStringAuto(ofn.file);
                while (str.Length > 0)
                {
                    filelist.Add(str);
                    p += str.Length * 2 + 2;
                    ofn.file = (IntPtr)p;
                    str = Marshal.PtrToStringAuto(ofn.file);
                }
                // A single string is returned as it stands, as one full path.
                if (filelist.Count == 1)
                {
                    returnvalue = filelist;
                }
                else
                {
                    // With several strings, the first is treated as a folder and joined to each
                    // following name. For example, ["C:\bk","a.bk","b.bk"] becomes
                    // ["C:\bk\a.bk","C:\bk\b.bk"].
                    string[] files = new string[filelist.Count - 1];
                    for (int i = 0; i < files.Length; i++)
                    {
                        files[i] = filelist[0] + "\\" + filelist[i + 1];
                    }
                    returnvalue = new List<string>(files);
                }
            }
            if (returnvalue.Count > 0)
            {
                return returnvalue;
            }
            // Callers get null, never an empty list, when the dialog is cancelled or returns
            // nothing.
            return null;
        }

        #endregion


        #region - 启动验证文件类型 -

        /// <summary>
        /// 发送验证文件类型命令
        /// </summary>
        /// <param name="backup_file_path">备份文件路径</param>
        private void StartExecuteGetBackupFileType(string backup_file_path, bool isSyncExecute = true)
        {
            // 注册返回的消息
            Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore, obj =>
            {
                // The handler is registered with the BackUpAndRestore token before the request is
                // sent, so a reply that arrives while Start is still running is not missed.
                BackupRestorePEMessage(obj);
            });

            BackupFileTypePreviewSendInfo info = new BackupFileTypePreviewSendInfo() { Backup_file_path = backup_file_path };
            // Data_size below is the byte count of this JSON under Encoding.Default, while Data
            // carries the object itself.
            string jsonContent = SerializableHelper.SerializeJsonCaseName(info);

            // 通过libwindowspartitionmanager向WindowsPartitionManager-c.exe发送开始命令
            BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo> sendFileTypeCmdInfo = new BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo>()
            {
                Request_cmd = (int)RequestCmdType.BackupFileTypePreview,
                Control_cmd = ControlCmdType.Start,
                Module_id = ModuleIdType.BackUpAndRestore,
                Has_data = true,
                Data_size = System.Text.Encoding.Default.GetByteCount(jsonContent),
                Data = info
            };
            if (isSyncExecute)
            {
                
                _logger.Info("PE, Execute Get Backup File Type：Normal");

                NamePipeBaseLibrary.Instance.Start(sendFileTypeCmdInfo);
                // Starts listening with a value of 3000. This synchronous branch is used for
                // imports.
                StartListenProcess(3000);
            }
            else
            {
                
                _logger.Info("PE, Execute Get Backup File Type：Task");

                // The pipe call runs on a thread-pool task, and listening starts right away with a
                // value of 10000. This branch is used for previews of documents already in the
                // list.
                Task.Run(() =>
                {
                    NamePipeBaseLibrary.Instance.Start(sendFileTypeCmdInfo);
                });
                StartListenProcess(10000);
            }
        }

        #endregion


        #region - 更新备份选择框数据 -

        /// <summary>
        /// 备份任务还原成功，强制刷新更新备份选择框数据
        /// </summary>
        private void UpdateData(string select_backuptask_id)
        {
            _logger.Info("PE, Update Restore Checkbox Data");

            // Rebuilds the list the same way as DataInit, but selects the given document instead
            // of the newest one. SelectBackupValue is not cleared first, so passing the id that is
            // already selected does not start a new preview.
            List<BackupSuccessDocument> backupSuccessDocument = new List<BackupSuccessDocument>();
            IsNotBackupParsing = true;
            PEPreviewViewType = PEBackupRestorePreviewViewType.None;
            foreach (BackupTaskData item in BackupTaskManager.Instance.BackupTasks.ToList())
            {
                backupSuccessDocument.AddRange(item.BackupSuccessDocuments.ToList());
            }

            if (backupSuccessDocument.Count() > 0)
            {
                BackupSuccessDocuments = backupSuccessDocument.OrderByDescending(e => e.Backup_Success_Time).ToList();
                SelectBackupValue = select_backuptask_id;
            }
        }

        #endregion


        #region - 备份为系统备份类型预览处理 -

        /// <summary>
        /// 请求备份为系统备份类型的预览数据
        /// </summary>
        private void RequestSystemBackupPreviewData(string backup_file_path)
        {
            _logger.Info("PE, Get System Backup Preview Data");

            // The file-type handler was unregistered just before this method is called, so it is
            // registered again here to receive the SystemBackupPreview replies.
            Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore, obj =>
            {
                BackupRestorePEMessage(obj);
            });

            // 预览为系统备份类型
            PEPreviewViewType = PEBackupRestorePreviewViewType.BackupFileParsing;
            DiskPreviewPipeMsgSendInfo info = new DiskPreviewPipeMsgSendInfo()
            {
                Backup_File_Path = backup_file_path
            };
            string jsonContent = SerializableHelper.SerializeJsonCaseName(info);
            // 通过libwindowspartitionmanager向WindowsPartitionManager-c.exe发送开始命令
            BaseLibCommunicationSendInfo<DiskPreviewPipeMsgSendInfo> sendDiskPreviewCmdInfo = new BaseLibCommunicationSendInfo<DiskPreviewPipeMsgSendInfo>()
            {
                Request_cmd = (int)RequestCmdType.SystemBackupPreview,
                Control_cmd = ControlCmdType.Start,
                Module_id = ModuleIdType.BackUpAndRestore,
                Has_data = true,
                Data_size = System.Text.Encoding.Default.GetByteCount(jsonContent),
                Data = info
            };
            NamePipeBaseLibrary.Instance.Start(sendDiskPreviewCmdInfo);
            // Listens with 20000, the largest of the values used in this code, because this
            // request parses the whole backup file.
            StartListenProcess(20000);
        }

        /// <summary>
        /// 解析完备份数据后，重置磁盘信息预览及界面数据
        /// </summary>
        /// <param name="previewDiskInfos"></param>
        private void SyatemBackupParsedDataInit(List<PreviewDiskInfo> previewDiskInfos)
        {
            // The preview is built only after the disk refresh completes, so the
            // NamedPipeClient.Instance.DiskInfos read below is current. The UpdateDisk message is
            // posted to the UI thread without waiting for it.
            NameClientDiskEnum.Instance.RefreshDiskInfo().GetAwaiter().OnCompleted(() =>
            {
                DispatcherHelper.AsyncRunOnUI(() =>
                {
                    Messenger.Default.Send(MsgType.UpdateDisk, MsgType.UpdateDisk);
                });

                // The selected target is cleared first, so it never points at a disk object from
                // the list that is about to be replaced.
                SelectSystemRestoreTargetDiskItem = null;
                int diskIndex = 0;
                // diskIndex is incremented inside the projection as the collection constructor
                // enumerates it, so disks are numbered 0, 1, 2 in the order the backup lists them.
                DiskPartManagerItemCollection = new System.Collections.ObjectModel.ObservableCollection<DiskPartitionManagerItem>(
                    previewDiskInfos.Select(d => new DiskPartitionManagerItem()
                    {
                        DiskIndex = diskIndex++,
                        DptType = d.Dpt_type,
                        DiskSize = d.Disk_size,
                        DiskMD5 = d.Disk_md5,
                        DiskName = d.Disk_name,
                        PartitionManagerItems = new System.Collections.ObjectModel.ObservableCollection<PartitionManagerItem>(d.Parts.Select(p =>
                        {
                            return new PartitionManagerItem()
                            {
                                DriveLetter = p.Drive_letter,
                                PartOffset = p.Part_offset,
                                UsedSize = p.Used_size,
                                PartSize = p.Part_size,
                                PartName = p.Part_name,
                                WindowsVersion = p.Windows_version,
                                FilesysType = p.filesys_type,
                                PartType = p.Partition_type,
                                OriginType = p.Origin_partition_type,
                                BitlockerStatus = p.Bitlocker_status
                            };
                        }))
                    }));


                // Partitions are grouped by drive letter and their sizes summed per letter. The
                // grand total therefore equals the sum of every partition, including partitions
                // without a letter, which form one group of their own. For example, C at 100 and D
                // at 200 give a total of 300 and the mount points "C,D".
                IEnumerable<PreviewPartitionInfo> partitionInfos = previewDiskInfos.SelectMany(e => e.Parts);
                var temps = partitionInfos.GroupBy(p => p.Drive_letter).Select(g => new { DriveLetter = g.Key, TotalSize = g.Sum(p => p.Part_size) }).ToList();
                SourceItemTotalSize = temps.Sum(t => t.TotalSize);
                SourceItemMountpoints = string.Join(",", temps.Select(t => t.DriveLetter));
                // The version is taken from the first partition, across disks in order, whose
                // Windows_version is not empty; it stays null if no partition has one.
                SystemWindowsVersion = partitionInfos.FirstOrDefault(c => !string.IsNullOrEmpty(c.Windows_version))?.Windows_version;

                // This runs after SourceItemTotalSize has been set above, because each disk's
                // IsEnabled depends on it. For example, a 256 GB disk is disabled for a 300 GB
                // source. The flags and used sizes are written onto the shared DiskInfo objects
                // themselves.
                DiskPartInfoItemCollection = new System.Collections.ObjectModel.ObservableCollection<DiskInfo>(
                 NamedPipeClient.Instance.DiskInfos.Where(a => !a.Is_dynamic).Select(e =>
                 {
                     e.IsEnabled = e.Total_size >= SourceItemTotalSize;
                     e.Total_Used_Size = e.Partitions.Sum(t => t.Used_size);
                     return e;
                 }).OrderBy(c => c.Index));
                // The default target is the lowest-Index enabled disk, or null if none is large
                // enough. Setting the preview state last closes all dialogs and shows the finished
                // preview.
                SelectSystemRestoreTargetDiskItem = DiskPartInfoItemCollection.FirstOrDefault(e => e.IsEnabled);
                PEPreviewViewType = PEBackupRestorePreviewViewType.SystemBackupRestorePreview;
            });
        }

        /// <summary>
        /// 当检测到候选磁盘信息发生变化时，重置磁盘信息预览列表，及磁盘信息信息列表关联数据
        /// </summary>
        private void UpdateSystemDiskInfoResetInit()
        {
            // Same filter, sizing rule and ordering as in SyatemBackupParsedDataInit, reusing the
            // SourceItemTotalSize of the backup already being previewed.
            DiskPartInfoItemCollection = new System.Collections.ObjectModel.ObservableCollection<DiskInfo>(
                NamedPipeClient.Instance.DiskInfos.Where(a => !a.Is_dynamic).Select(e =>
                {
                    e.IsEnabled = e.Total_size >= SourceItemTotalSize;
                    e.Total_Used_Size = e.Partitions.Sum(t => t.Used_size);
                    return e;
                }).OrderBy(c => c.Index));

            SelectSystemRestoreTargetDiskItem = DiskPartInfoItemCollection.FirstOrDefault(e => e.IsEnabled);
        }

        /// <summary>
        /// 开始系统还原
        /// </summary>
        private void StartRestoreSystemBackupCommand()
        {
            _logger.Info("PE, Start System Restore");

            #region -- 验证操作是否符合条件 --

            // 验证是否选择还原的目标磁盘
            if (SelectSystemRestoreTargetDiskItem == null)
            {
                _logger.Info("PE, Select System Restore Target Disk is null");
                DialogHelper.ShowDialogAsync(LanguageHelper.GetString("RestoreDiskPart_NotSelectTargetItem_DialogText"), LanguageHelper.GetString("Btn_Sure"),
                    null, MessageIcon.Warn);
                return;
            }

            // The document is looked up again from SelectBackupValue, so a document removed or
            // moved since the preview is caught before the restore starts.
            BackupSuccessDocument document = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
            if (document == null || !File.Exists(document.BackupFile_Path) || string.IsNullOrEmpty(document.BackupFile_Path))
            {
                _logger.Info("PE, Document is null, path is nulll, path not exists");
                DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_BackupSourceMiss_ReselectBackup_DialogText"), LanguageHelper.GetString("Btn_Sure"),
                     null, MessageIcon.Warn);
                return;
            }

            // 验证备份文件是否处在被还原的目标系统盘，这样做是基于不破坏备份文件原则
            string backup_file_letter = Path.GetPathRoot(document.BackupFile_Path).Substring(0, 1);
            if (SelectSystemRestoreTargetDiskItem.Partitions.Any(e => e.Partition_type == PartitionType.Normal
                && !string.IsNullOrEmpty(e.Mount_point) && e.Mount_point.Substring(0, 1).Equals(backup_file_letter, StringComparison.OrdinalIgnoreCase)))
            {
                _logger.Info("PE, Backup File on Target Disk");
                DialogHelper.ShowDialogAsync(LanguageHelper.GetString("RestoreSystem_BackupFileOnTargetDisk_DialogText"), LanguageHelper.GetString("Btn_Sure"),
                    null, MessageIcon.Warn);
                return;
            }
            // 是否提示目标磁盘的分区表类型与备份文件分区表类型不一致
            if (!DialogHelper.ShowDialogNotBackGray(LanguageHelper.GetString("RestoreDiskPart_SelectSourceTarget_DptTypeNotSame_DialogText"), LanguageHelper.GetString("Backup_Confirm_Btn"), LanguageHelper.GetString("Backup_Cacnel_Btn"), MessageIcon.Warn, true))
                return;

            #endregion

            // The restore dialog receives the first disk of the backup preview, the chosen target
            // disk and the document.
            DialogHelper.ShowSystemBackupRestorePEDialog(DiskPartManagerItemCollection.FirstOrDefault(), SelectSystemRestoreTargetDiskItem, document);
        }

        /// <summary>
        /// 验证文件类型，备份预览返回处理
        /// </summary>
        /// <param name="obj">libWindowsPartition返回的处理对象</param>
        private void BackupRestorePEMessage(BaseLibCommunicationInfo<string> obj)
        {
            try
            {
                switch (obj.Request_cmd)
                {
                    case (int)RequestCmdType.SystemBackupPreview:
                        // For the system preview request, an Executing reply that reports success
                        // is ignored so listening continues, and only a Finish reply delivers the
                        // disk data. Any other error code on either status ends the request and
                        // shows the not-this-app state.
                        if (obj.Status == StatusType.Finish || obj.Status == StatusType.Excuting)
                        {
                            if (obj.Error_code == ErrorCode.Success)
                            {
                                if (obj.Status == StatusType.Finish)
                                {
                                    StopListenProcess();
                                    Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore);
                                    // 数据分析成功界面数据刷新
                                    DiskPreviewPipeMsgReceiveInfo diskInfo = JsonConvert.DeserializeObject<DiskPreviewPipeMsgReceiveInfo>(obj.Data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                    if (diskInfo != null)
                                    {
                                        SyatemBackupParsedDataInit(diskInfo.Disks);
                                    }
                                }
                            }
                            else
                            {
                                StopListenProcess();
                                Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore);
                                PEPreviewViewType = PEBackupRestorePreviewViewType.BackupFileNotThisAppBackup;
                            }
                        }
                        break;
                    case (int)RequestCmdType.BackupFileTypePreview:
                        // For the file-type request, only the final reply is acted on;
                        // intermediate statuses return without stopping the listener.
                        if (obj.Status != StatusType.Finish)
                            return;
                        if (obj.Error_code == ErrorCode.Success)
                        {
                            BackupFileTypePreviewReceiveInfo info = JsonConvert.DeserializeObject<BackupFileTypePreviewReceiveInfo>(obj.Data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                            if (info != null)
                            {
                                StopListenProcess();
                                Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore);

                                if (_isImpartBackupFiles)
                                {
                                    // 导入备份文档成功，则增加进备份文档中，监听文档列表给定最新备份文档
                                    GAUserBackUpOperation.SendClickImportInRestore("Succ", "Restore", $"{info.Backup_type}", _impartBackupFilePath);
                                    switch (info.Backup_type)
                                    {
                                        case BackupType.None:
                                        case BackupType.Files:
                                            DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_AddFailed_BackupNotThisAppBakcp_DialogText"), LanguageHelper.GetString("Backup_Ok_Btn"),
                                                     null, MessageIcon.Warn);
                                            break;
                                        case BackupType.System:
                                            // 操作UI界面元素，需要同步
                                            DispatcherHelper.SyncRunOnUI(() =>
                                            {
                                                try
                                                {
                                                    var task_id = BackupTaskManager.Instance.AddNewBackupTask(BackupTaskType.UserImpartBackup);
                                                    var document_id = BackupTaskManager.Instance.AddBackupSuccessDocument(task_id, _impartBackupFilePath);
                                                    UpdateData(document_id);
                                                }
                                                catch (Exception ex)
                                                {
                                                    _logger.Error(ex, ex.Message);
                                                }
                                            });
                                            _isImpartBackupFiles = false;
                                            break;
                                    }
                                }
                                else
                                {
                                    switch (info.Backup_type)
                                    {
                                        case BackupType.None:
                                        case BackupType.Files:
                                            PEPreviewViewType = PEBackupRestorePreviewViewType.BackupFileNotThisAppBackup;
                                            break;
                                        case BackupType.System:
                                            // For a preview, the type reply is followed by the
                                            // full system backup parse of the selected document's
                                            // file, which moves through
                                            // RequestSystemBackupPreviewData.
                                            BackupSuccessDocument document = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
                                            // 开始解析备份文件
                                            RequestSystemBackupPreviewData(document.BackupFile_Path);
                                            break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A failed file-type request shows a dialog when it came from an
                            // import, and otherwise marks the selected document as not this app's
                            // backup.
                            StopListenProcess();
                            Messenger.Default.Unregister<BaseLibCommunicationInfo<string>>(this, ModuleIdType.BackUpAndRestore);
                            GAUserBackUpOperation.SendClickImportInRestore("Fail", "Restore", "Null", "Null");
                            if (_isImpartBackupFiles)
                            {
                                _isImpartBackupFiles = false;
                                DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_AddFailed_BackupNotThisAppBakcp_DialogText"), LanguageHelper.GetString("Backup_Ok_Btn"),
                                     null, MessageIcon.Warn);
                            }
                            else
                                PEPreviewViewType = PEBackupRestorePreviewViewType.BackupFileNotThisAppBackup;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from deserialization or the UI updates are logged and swallowed here,
                // so the Messenger callback never throws.
                _logger.Error(ex, ex.Message);
            }
        }
        #endregion

        #endregion
    }
}
