/*
 * Drives a dialog that previews the contents of the newest successful backup of one backup task
 * and lets the user browse and tick its folders and files. The constructor subscribes to pipe
 * replies and DataInit sends a backup-type request; when the reply reports a files backup, a
 * second request streams directory listings that are queued into SQLite keyed by their parent
 * path. When that stream finishes, the tree is built from the "Root" rows, and every directory
 * starts with one placeholder child that UpdateChildren swaps for rows read from SQLite on expand
 * or select. Check changes are pushed down to loaded children and folded back up as true, false or
 * null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Managers;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;
using NLog;
using System.Data;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace WindowsPartitionManager.Dialogs
{
    public class FilesBackupSourcePreviewVM : PageVMBase
    {
        #region NLog
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        #endregion
        #region 事件
        public event EventHandler CloseRequested;
        #endregion

        #region 属性变量 
        /// <summary>
        /// Set by DataInit from the newest success document and reused when the type reply says
        /// Files, so the second request targets the same backup file.
        /// </summary>
        private String _seeBackupFile_Path;
        /// <summary>
        /// Doubles as the start state and the error state: any failed, missing or non-files backup
        /// leaves or puts the view here.
        /// </summary>
        private BackupRestorePreviewViewType _previewViewType = BackupRestorePreviewViewType.BackupFileNotThisAppBackup;
        /// <summary>
        /// Moves between BackupFileNotThisAppBackup, BackupFileParsing and
        /// FilesBackupRestorePreview; assigning the current value raises no notification.
        /// </summary>
        public BackupRestorePreviewViewType PreviewViewType
        {
            get { return _previewViewType; }
            set
            {
                if (_previewViewType != value)
                {
                    _previewViewType = value;
                    RaisePropertyChanged(nameof(PreviewViewType));
                }
            }
        }


        /// <summary>
        /// Replaced as a whole by InitTreeView; each entry is a top-level directory read under the
        /// "Root" key.
        /// </summary>
        private ObservableCollection<FileManagerItem> _filePreviewRootItems = new ObservableCollection<FileManagerItem>();
        public ObservableCollection<FileManagerItem> FilePreviewRootItems
        {
            get
            {
                return _filePreviewRootItems;
            }
            set
            {
                if (_filePreviewRootItems != value)
                {
                    _filePreviewRootItems = value;
                    RaisePropertyChanged(nameof(FilePreviewRootItems));
                }
            }
        }
        /// <summary>
        /// Starts as an empty item rather than null because OnTextChange and OnDataGridRowClick
        /// only move the selection while this is non-null.
        /// </summary>
        private FileManagerItem _treeViewSelectItem = new FileManagerItem();
        public FileManagerItem TreeViewSelectItem
        {
            get
            {
                return _treeViewSelectItem;
            }
            set
            {
                if (_treeViewSelectItem != value)
                {
                    _treeViewSelectItem = value;
                    RaisePropertyChanged(nameof(TreeViewSelectItem));
                }
            }
        }

        /// <summary>
        /// Set to the node reached by path entry or by a directory row click, alongside the tree
        /// selection.
        /// </summary>
        private FileManagerItem _treeViewDroptItem;
        public FileManagerItem TreeViewDropItem
        {
            get
            {
                return _treeViewDroptItem;
            }
            set
            {
                if (_treeViewDroptItem != value)
                {
                    _treeViewDroptItem = value;
                    RaisePropertyChanged(nameof(TreeViewDropItem));
                }
            }
        }

        private string _selectItemPath = "";
        public string SelectItemPath
        {
            get
            {
                return _selectItemPath;
            }
            set
            {
                if (_selectItemPath != value)
                {
                    _selectItemPath = value;
                    RaisePropertyChanged(nameof(SelectItemPath));
                }
            }
        }
        #endregion
        #region 命令
        /// <summary>
        /// Each command getter builds a new DelegateCommand on every read rather than caching one.
        /// </summary>
        public DelegateCommand ExecuteCloseRestoreDialog
        {
            get
            {
                return new DelegateCommand(CloseRestoreDialog);
            }
        }
        public DelegateCommand<object> ExcuteCheckChangeCommand
        {
            get
            {
                return new DelegateCommand<object>(OnCheckChangeCommand);
            }
        }
        public DelegateCommand<object> ExcuteExpandTreeItemCommand
        {
            get
            {
                return new DelegateCommand<object>(OnExpandTreeItemCommand);
            }
        }
        /// <summary>
        /// Receives the tree's selection-change arguments; only a new value that is a
        /// FileManagerItem is acted on.
        /// </summary>
        public DelegateCommand<RoutedPropertyChangedEventArgs<object>> SelectedItemChangedCommand
        {
            get
            {
                return new DelegateCommand<RoutedPropertyChangedEventArgs<object>>(OnItemSelected);
            }
        }
        public DelegateCommand<object> ExcuteDataGridRowClickCommand
        {
            get
            {
                return new DelegateCommand<object>(OnDataGridRowClick);
            }
        }
        public DelegateCommand<object> ExcuteTextChangeCommand
        {
            get
            {
                return new DelegateCommand<object>(OnTextChange);
            }
        }
        #endregion

        #region 外部函数调用
        /// <summary>
        /// Registration comes before DataInit so the reply to the request DataInit sends is
        /// delivered here; replies are filtered by the BackUpAndRestore token.
        /// </summary>
        public FilesBackupSourcePreviewVM(String backup_task_guid)
        {
            //初始化消息监听
            Messenger.Default.Register<BaseLibCommunicationInfo<String>>(this, ModuleIdType.BackUpAndRestore, obj =>
            {
                BackupRestoreMessage(obj);
            }, true);
            //数据初始化
            DataInit(backup_task_guid);
        }

        #region dispose
        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();
        }
        /// <summary>
        /// After unregistering with the same token, further pipe replies no longer reach
        /// BackupRestoreMessage, so a half-finished preview stream is ignored.
        /// </summary>
        protected override void OnPageUnLoaded()
        {
            base.OnPageUnLoaded();
            //如果退出此界面，不再接受备份修复消息且删除消息通道
            Messenger.Default.Unregister<BaseLibCommunicationInfo<String>>(this, ModuleIdType.BackUpAndRestore);
        }
        #endregion

        /// <summary>
        /// 关闭备份检索对话框
        /// </summary>
        private void CloseRestoreDialog()
        {
            // While parsing, closing is refused: a warning is shown and CloseRequested is not
            // raised.
            if (PreviewViewType == BackupRestorePreviewViewType.BackupFileParsing)//解析状态不能关闭
            {
                DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_Analyzing_CloseSuggest_DialogText"), LanguageHelper.GetString("Backup_Ok_Btn"), null, MessageIcon.Warn);
                return;
            }
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        #region 通信消息解析
        /// <summary>
        /// 请求文件类型备份数据预览
        /// </summary>
        /// <param name="backup_file_path">备份文件路径</param>
        /// <param name="query_dir">查询目录地址，为空查询所有的，反之查询对应目录地址下文件</param>
        private void RequestFilesBackupPreviewData(String backup_file_path, String query_dir)
        {
            //设置检索界面的目录备份为解析中状态
            PreviewViewType = BackupRestorePreviewViewType.BackupFileParsing;
            // Empty query_dir is what the caller passes to ask for the whole backup; its replies
            // arrive as FilePreview messages.
            FilePreviewPipeMsgSendInfo info = new FilePreviewPipeMsgSendInfo()
            {
                Backup_file_path = backup_file_path,
                Query_dir = query_dir
            };
            string json_obj = SerializableHelper.SerializeJsonCaseName(info);
            // Data_size is the Encoding.Default byte count of the serialized JSON, while Data
            // carries the object itself for the pipe library to send.
            BaseLibCommunicationSendInfo<FilePreviewPipeMsgSendInfo> sendInfo = new BaseLibCommunicationSendInfo<FilePreviewPipeMsgSendInfo>()
            {
                Request_cmd = (int)RequestCmdType.FilePreview,
                Control_cmd = ControlCmdType.Start,  //开始监控异步通知状态
                Module_id = ModuleIdType.BackUpAndRestore,  //异步备份和恢复
                Has_data = true,
                Data_size = Encoding.Default.GetByteCount(json_obj),
                Data = info
            };
            //先插入数据库插入数据库数据监控
            SqliteDataBaseManager.Instance.SqliteAddDataInit();
            // Runs after SqliteAddDataInit so the database side is prepared before any Executing
            // reply queues inserts; unlike DataInit, Start is called on the current thread here.
            NamePipeBaseLibrary.Instance.Start<FilePreviewPipeMsgSendInfo>(sendInfo);
        }
        /// <summary>
        /// 处理其他界面跳转过来的备份消息
        /// </summary>
        /// <param name="obj"></param>
        private void BackupRestoreMessage(BaseLibCommunicationInfo<String> obj)
        {
            try
            {
                // Two reply kinds are handled: the backup-type check sent by DataInit and the file
                // listing stream sent by RequestFilesBackupPreviewData.
                if (obj.Request_cmd == (int)RequestCmdType.BackupFileTypePreview)
                {
                    //如果返回异步告知完成提权，开始进行操作，否则继续啥也不做继续阻塞和监控状态
                    if (obj.Status != StatusType.Finish)
                    {
                        // Non-final statuses of the type check are ignored; only Finish carries
                        // the answer.
                        return;
                    }
                    //如果成功，进行进一步的操作
                    if (obj.Error_code == ErrorCode.Success)
                    {
                        //解析json获取自己想要的数据
                        var JsonObject = JsonConvert.DeserializeObject<BackupFileTypePreviewReceiveInfo>(obj.Data,
                            new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            });
                        // A null deserialization result changes nothing, so the view keeps the
                        // parsing state set by DataInit.
                        if (JsonObject != null)
                        {
                            // Only Files backups can be browsed here; Disk and System both show
                            // the not-this-app view and any other value leaves the state
                            // unchanged.
                            switch (JsonObject.Backup_type)
                            {
                                case BackupType.Disk:
                                    PreviewViewType = BackupRestorePreviewViewType.BackupFileNotThisAppBackup;
                                    break;
                                case BackupType.Files:
                                    //进入此函数，下一步开始进行文件类型备份数据预览
                                    RequestFilesBackupPreviewData(_seeBackupFile_Path,"");
                                    break;
                                case BackupType.System:
                                    PreviewViewType = BackupRestorePreviewViewType.BackupFileNotThisAppBackup;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    else //进入此else，预览备份数据错误
                    {
                        // A finished type check with a non-success code is treated as an
                        // unreadable backup.
                        PreviewViewType = BackupRestorePreviewViewType.BackupFileNotThisAppBackup;
                    }
                }
                else if(obj.Request_cmd == (int)RequestCmdType.FilePreview)
                {
                    //只能是进行中和结束才能停止等待
                    if (obj.Status != StatusType.Finish && obj.Status != StatusType.Excuting)
                    {
                        return;
                    }
                    if (obj.Error_code == ErrorCode.Success)
                    {
                        // Each Executing reply holds the direct subdirectories and files of one
                        // directory.
                        if (obj.Status == StatusType.Excuting)//解析过程结果
                        {
                            //解析json获取自己想要的数据
                            var jsonobject = JsonConvert.DeserializeObject<FilePreviewPipeMsgReceiveInfo>(obj.Data,
                                new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore
                                });
                            if (jsonobject != null)
                            {
                                // An empty Current_path marks the top level, stored under "Root"
                                // so CreateSpecialFolder can read it; other listings are stored
                                // under the directory path that UpdateChildren later uses as its
                                // key.
                                string current_key = "Root";
                                if (!string.IsNullOrEmpty(jsonobject.Current_path))
                                {
                                    current_key = jsonobject.Current_path;
                                }
                                //添加此任务
                                SqliteDataBaseManager.Instance.EnqueueTask(async () =>
                                {
                                   // The insert is queued rather than awaited, so this handler
                                   // returns at once; the lambda captures this message's
                                   // jsonobject and current_key.
                                   await SqliteDataBaseManager.Instance.InsertBatchAsync(jsonobject.Childrens.Dirs, jsonobject.Childrens.Files, current_key);
                                });

                            }

                        }
                        else //解析结束 
                        {
                            // SuccessStop is followed by a loop that polls IsRunFinish with no
                            // delay or timeout, so this thread stays busy until the queued inserts
                            // report completion; only then is the tree read from SQLite and the
                            // preview view shown.
                            SqliteDataBaseManager.Instance.SuccessStop();//停止
                            while (true)
                            {
                                if (SqliteDataBaseManager.Instance.IsRunFinish)
                                {
                                    //这儿设置为界面数据可用化和界面完成初始化
                                    InitTreeView();
                                    PreviewViewType = BackupRestorePreviewViewType.FilesBackupRestorePreview;
                                    break;
                                }
                            }
                        }
                    }
                    else //进入此else，预览备份数据错误
                    {
                        PreviewViewType = BackupRestorePreviewViewType.BackupFileNotThisAppBackup;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as malformed JSON, is only logged, so the view keeps
                // whatever state it had before the message.
                _logger.Error(ex, ex.Message);  //将异常信息写进日志
            }
        }
        #endregion

        /// <summary>
        /// 数据初始化
        /// </summary>
        /// <param name="backup_task_guid">备份任务的id</param>
        private void DataInit(String backup_task_guid)
        {
            //初始化解析界面
            _previewViewType = BackupRestorePreviewViewType.BackupFileNotThisAppBackup;
            //通过档案guid找到备份文件数据
            //先查找那些该任务还是成功状态的
            BackupTaskData taskdata = BackupTaskManager.Instance.BackupTasks.FirstOrDefault(e => e.BackupTask_Guid == backup_task_guid);
            // With no matching task or no success document nothing is sent and the view stays at
            // the initial not-this-app state.
            if (taskdata != null && taskdata.BackupSuccessDocuments.Count() > 0)
            {
                //此列表后根据时间端排序
                BackupSuccessDocument backupSuccessDocument = taskdata.BackupSuccessDocuments.OrderByDescending(e => e.Backup_Success_Time).ToList().FirstOrDefault();
                _seeBackupFile_Path = backupSuccessDocument.BackupFile_Path;
                // A blank path or a file no longer on disk ends setup here without contacting the
                // pipe.
                if (String.IsNullOrEmpty(_seeBackupFile_Path) || !File.Exists(_seeBackupFile_Path))//为空或者文件路径不存在
                {
                    PreviewViewType = BackupRestorePreviewViewType.BackupFileNotThisAppBackup;
                    return;
                }
                //创建待发送数据结构体
                BackupFileTypePreviewSendInfo info = new BackupFileTypePreviewSendInfo()
                {
                    Backup_file_path = _seeBackupFile_Path
                };
                //开始备份类型解析
                PreviewViewType = BackupRestorePreviewViewType.BackupFileParsing;
                string json_obj = SerializableHelper.SerializeJsonCaseName(info);
                //开始备份类型解析
                BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo> sendInfo = new BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo>()
                {
                    Request_cmd = (int)RequestCmdType.BackupFileTypePreview,
                    Control_cmd = ControlCmdType.Start,  //开始监控异步通知状态
                    Module_id = ModuleIdType.BackUpAndRestore,  //异步备份和恢复
                    Has_data = true,
                    Data_size = Encoding.Default.GetByteCount(json_obj),
                    Data = info
                };
                // Start runs on a worker task so construction does not wait on the pipe; its reply
                // comes back through the messenger registration.
                Task.Run(() =>
                {
                    NamePipeBaseLibrary.Instance.Start<BackupFileTypePreviewSendInfo>(sendInfo);
                });
            }

        }
        #endregion

        #region 内部函数

        #region 对话框命令
        /// <summary>
        /// When no "Root" rows exist the tree is set to an empty collection and nothing is
        /// selected; otherwise the first root is selected and its children loaded, not expanded.
        /// </summary>
        private void InitTreeView()
        {
            //初始化特殊文件夹作为根目录
            var specialItems = CreateSpecialFolder();
            //对其根节点赋值
            FilePreviewRootItems = new ObservableCollection<FileManagerItem>(specialItems);
            if (specialItems.Count > 0)
            {
                //获取第一个根节点默认选中
                var firstItem = specialItems.FirstOrDefault();
                firstItem.IsSelected = true;
                //对此节点进行默认指派
                UpdateChildren(firstItem);
            }
        }

        /// <summary>
        /// Builds the top-level nodes from directories stored under the "Root" key; an absent or
        /// empty result yields an empty list.
        /// </summary>
        private List<FileManagerItem> CreateSpecialFolder()
        {
            List<FileManagerItem> specialItems = new List<FileManagerItem>();
            string key = "Root";
            //先读取表单Dirs内容
            List<PreviewDirInfo> previewDirInfos = SqliteDataBaseManager.Instance.InDatabaseDirsTableReadData(key);
            if (previewDirInfos == null || previewDirInfos.Count < 1)
            {
                return specialItems;
            }
            foreach (PreviewDirInfo info in previewDirInfos)
            {
                // Roots start fully checked and marked custom; their parent links stay null, which
                // OnCheckChangeCommand uses to recognise a root.
                FileManagerItem previewItem = new FileManagerItem()
                {
                    Name = info.Name,
                    FullPath = info.Path,
                    IsDirectory = true,
                    IsCustom = true,
                    IsChecked = true,
                    IsDummy = false,
                    LastMoidifiedDate = DateTimeOffsetToDateTime(info.Last_modified_time),
                    Size = info.Size,
                    Ending = "文件夹"
                };
                // The placeholder gives the node an expander and signals UpdateChildren that its
                // real children are not loaded yet; its CustomParent lets UpdateParentState reach
                // the root.
                FileManagerItem dummyItem = new FileManagerItem()
                {
                    IsDummy = true,
                    CustomParent = previewItem,
                    IsDirectory = true,
                    IsCustom = true
                };
                previewItem.CheckBoxShowUpdate(false);
                previewItem.Children.Add(dummyItem);
                previewItem.FolderChildren.Add(dummyItem);
                specialItems.Add(previewItem);
            }
            return specialItems;
        }


        /// <summary>
        /// Walks from sourceItem toward SpecialItem by substring path matching: equal paths make
        /// sourceItem adopt SpecialItem's child collections and re-parent them; otherwise
        /// sourceItem's children are loaded and the walk continues into the first real child whose
        /// path is contained in SpecialItem's path. E.g. source "C:\A", special "C:\A\B": C:\A is
        /// loaded, child "C:\A\B" is found, and that child adopts the children.
        /// </summary>
        private void SetSpecialChildern(FileManagerItem sourceItem, FileManagerItem SpecialItem)
        {
            if (SpecialItem.FullPath == sourceItem.FullPath)
            {
                sourceItem.Children = SpecialItem.Children;
                sourceItem.FolderChildren = SpecialItem.FolderChildren;//文件夹目录
                //对此进行更换
                foreach (FileManagerItem item in sourceItem.Children)
                {
                    item.Parent = sourceItem;
                }
            }
            else if (SpecialItem.FullPath.Contains(sourceItem.FullPath))
            {
                //对根文件目录进行更新
                UpdateChildren(sourceItem);
                FileManagerItem childItem = sourceItem.Children?.FirstOrDefault(s => !s.IsDummy && SpecialItem.FullPath.Contains(s.FullPath));
                if (childItem != null)
                {
                    SetSpecialChildern(childItem, SpecialItem);
                }
            }

        }

        /// <summary>
        /// Returns the first root whose Name equals the segment ignoring case, or null; for input
        /// "C:\Work" the segment is "C:", so a root must be named "C:" to match.
        /// </summary>
        internal static FileManagerItem FindRootNode(IEnumerable<FileManagerItem> rootItems, string rootSegment)
        {
            // 查找匹配的根节点（通常是盘符）
            foreach (var rootItem in rootItems)
            {
                if (rootItem.Name.Equals(rootSegment, StringComparison.OrdinalIgnoreCase))
                {
                    return rootItem;
                }
            }
            return null;
        }


        /// <summary>
        /// Searches only the loaded children, skipping placeholders, so callers load a node before
        /// looking inside it; returns null when nothing matches.
        /// </summary>
        internal static FileManagerItem FindChildNode(FileManagerItem parent, string segment)
        {
            foreach (var child in parent.Children)
            {
                // 跳过虚拟节点
                if (child.IsDummy) continue;

                // 匹配名称（忽略大小写）
                if (child.Name.Equals(segment, StringComparison.OrdinalIgnoreCase))
                {
                    return child;
                }
            }
            return null;
        }

        // 展开父节点方法
        internal static void ExpandParent(FileManagerItem item)
        {
            // Follows both Parent and CustomParent links recursively, expanding every ancestor;
            // roots have neither link, which ends the recursion.
            if (item.Parent != null)
            {
                item.Parent.IsExpanded = true;
                ExpandParent(item.Parent);
            }
            if (item.CustomParent != null)
            {
                item.CustomParent.IsExpanded = true;
                ExpandParent(item.CustomParent);
            }
        }
        /// <summary>
        /// A checked item contributes its own path and is not descended into, an unchecked one is
        /// skipped, and a partially checked one (null) contributes its children's results. E.g. A
        /// null with children B true and C false yields only B's path.
        /// </summary>
        internal static List<String> GetAllBackUpDir(List<FileManagerItem> Items)
        {
            List<String> allBackupDirs = new List<String>();
            foreach (FileManagerItem item in Items)
            {
                if (item.IsChecked == true)
                {
                    allBackupDirs.Add(item.FullPath);
                    continue;
                }
                if (item.IsChecked == false)
                {
                    continue;
                }
                if (item.IsChecked == null)
                {
                    allBackupDirs.AddRange(GetAllBackUpDir(item.Children.ToList()));
                }
            }
            return allBackupDirs;
        }

        /// <summary>
        /// Treats the value as Unix seconds and formats in UTC; 0 gives an empty string, and 86400
        /// gives "1970-01-02 00:00:00".
        /// </summary>
        internal static String DateTimeOffsetToDateTime(long timestamp)
        {
            String dateTime = "";
            try
            {
                if (timestamp == 0)
                {
                    return dateTime;
                }
                // AddSeconds throws for values outside the DateTimeOffset range; the empty catch
                // then returns the empty string.
                DateTimeOffset dtOffset = new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero).AddSeconds(timestamp);
                dateTime = dtOffset.ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch 
            {
            }
            return dateTime;
        }
        #endregion

        #region 命令响应
        /// <summary>
        /// 路径输入确认
        /// </summary>
        /// <param name="obj"></param>
        private void OnTextChange(object obj)
        {
            // The usage report is sent before validation, so text that fails the pattern is
            // reported too.
            if (obj is string text && !string.IsNullOrEmpty(text))
            {
                //发送GA统计
                GAHelper.SendGAReport(GACategory.RestorePageOperation,GAction.TurnPathInReview,"Null");
                // Input must start with a drive letter, a colon and a backslash; anything else is
                // ignored without feedback.
                Regex regex = new Regex(@"^([a-zA-Z]:\\)(?:[^\/:*?""<>|]+\\)*[^\/:*?""<>|]*$");
                if(!regex.IsMatch(text)) { return; }

                // 将路径分割为各个部分（适用于Windows路径）
                string[] pathSegments = text.Split(Path.DirectorySeparatorChar); // C:,workspace，project，src
                List<FileManagerItem> newSelectItems = new List<FileManagerItem>();
                // 查找根节点（通常是盘符）
                FileManagerItem currentNode = FindRootNode(FilePreviewRootItems, pathSegments[0]);
                if (currentNode == null)
                {
                    return;
                }
                if (currentNode != null)
                {
                    // A root still holding only its placeholder is loaded first so FindChildNode
                    // can see its real children.
                    if (currentNode.Children == null || currentNode.Children.All(s => s.IsDummy))
                    {
                        UpdateChildren(currentNode);
                    }
                    currentNode.IsExpanded = true; // 自动展开当前节点
                    newSelectItems.Add(currentNode);
                }

                // 逐级查找子节点
                for (int i = 1; i < pathSegments.Length; i++)
                {
                    string segment = pathSegments[i];
                    // 查找匹配的子节点
                    //重置
                    currentNode = FindChildNode(currentNode, segment);
                    if (currentNode == null)
                    {
                        break;
                    }
                    // Nodes that are already expanded are passed through as-is; only collapsed
                    // ones are loaded, expanded and recorded.
                    if (currentNode.IsExpanded == false)
                    {
                        if (currentNode.Children == null || currentNode.Children.All(s => s.IsDummy))
                        {
                            UpdateChildren(currentNode);
                        }
                        // 自动展开当前节点
                        currentNode.IsExpanded = true;
                        newSelectItems.Add(currentNode);
                    }
                }

                // currentNode is null here when any segment failed to match, e.g. "C:\" whose
                // empty segment matches no named child, so ancestors stay expanded but nothing
                // gets selected.
                if (currentNode != null)
                {
                    if (currentNode.Children == null || currentNode.Children.All(s => s.IsDummy))
                    {
                        UpdateChildren(currentNode);
                    }
                    currentNode.IsExpanded = true; // 自动展开当前节点
                    newSelectItems.Add(currentNode);
                    // The old selection is cleared and replaced only when one exists; if it were
                    // null the new node would still be marked selected but TreeViewSelectItem
                    // would not change.
                    if (TreeViewSelectItem != null)
                    {
                        TreeViewSelectItem.IsSelected = false;
                        TreeViewSelectItem = currentNode;
                    }
                    //对左侧数据进行更新
                    TreeViewDropItem = currentNode;
                    currentNode.IsSelected = true;
                }
            }
            return;
        }
        /// <summary> 
        /// DataGrid行点击命令
        /// </summary>
        /// <param name="obj"></param>
        private void OnDataGridRowClick(object obj)
        {
            // Only directory rows react; a file row or a non-item parameter does nothing.
            var row = obj as FileManagerItem;
            var item = row;
            if (item != null)
            {
                if (item.IsDirectory)
                {
                    // Toggles the row's own expansion, then opens every ancestor so the row's
                    // folder is visible in the tree.
                    item.IsExpanded = !item.IsExpanded;
                    // 手动展开父节点路径
                    ExpandParent(item);
                    //左侧数据状态更新
                    if (TreeViewSelectItem != item)
                    {
                        if (TreeViewSelectItem != null)
                        {
                            TreeViewSelectItem.IsSelected = false;
                            TreeViewSelectItem = item;
                            item.IsSelected = true;
                            //左侧文件夹选中
                            TreeViewDropItem = item;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CheckBox改变当前界面展示的数据
        /// </summary>
        /// <param name="obj"></param>
        private void OnCheckChangeCommand(object obj)
        {
            // Order matters: the new state is first copied down to loaded descendants, then
            // ancestors are recomputed from their children.
            if (obj is FileManagerItem parameter)
            {
                UpdateChildrenState(parameter);
                UpdateParentState(parameter);
                //当其是特殊文件夹根目录时更换另一个
                if (parameter.Parent == null && parameter.CustomParent == null && !String.IsNullOrEmpty(parameter.FullPath))
                {
                    if (parameter != null && parameter.Children != null && parameter.Children.Any(s => s.IsDirectory && !s.IsDummy) == true)
                    {
                        UpdateParentState(parameter.Children.FirstOrDefault(s => s.IsDirectory));
                    }
                }
                //下属文件夹更新
                var updateItems = FilePreviewRootItems.Where(s => !string.IsNullOrEmpty(s.FullPath));
                foreach (var upItem in updateItems)
                {
                    if (upItem.FullPath.Contains(parameter.FullPath))
                    {
                        upItem.IsChecked = parameter.IsChecked;
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Expansion triggers loading; UpdateChildren ignores nodes that are already loaded.
        /// </summary>
        private void OnExpandTreeItemCommand(object obj)
        {
            if (obj is FileManagerItem item)
            {
                UpdateChildren(item);
            }
        }

        private void OnItemSelected(RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue is FileManagerItem item)
            {
                UpdateChildren(item);
            }
        }
        #endregion
        #region 虚拟节点更新
        private void UpdateChildren(FileManagerItem item)
        {
            // Loading happens only when a directory holds exactly one child that is a placeholder
            // and has a path, so repeated expand or select calls are no-ops once real children
            // exist.
            if (item.IsDirectory && item.Children.Count == 1)
            {
                //有虚拟节点加载真正节点
                if (item.Children.All(s => s.IsDummy) && !String.IsNullOrEmpty(item.FullPath))
                {
                    //找到操作的数据
                    //移除虚拟节点
                    item.Children.Clear();
                    item.FolderChildren.Clear();
                    //从数据中快速取出查询的
                    //读取此文件夹下的所有文件夹
                    List<PreviewDirInfo> filePreviewDirItemList = SqliteDataBaseManager.Instance.InDatabaseDirsTableReadData(item.FullPath);
                    //读取此文件夹下的所有文件（数量大时候可能好有点压力）
                    List<PreviewFileInfo> filePreviewFileItemList = SqliteDataBaseManager.Instance.InDatabaseFilesTableReadData(item.FullPath);
                    foreach (PreviewDirInfo child in filePreviewDirItemList)
                    {
                        // New children inherit the parent's check and checkbox-visibility state,
                        // so a fully ticked folder stays fully ticked after loading.
                        FileManagerItem previewItem = new FileManagerItem()
                        {
                            Name = child.Name,
                            FullPath = child.Path,
                            IsChecked = item.IsChecked,
                            IsShowCheck = item.IsShowCheck,
                            IsDirectory = true,
                            IsDummy = false,
                            LastMoidifiedDate = DateTimeOffsetToDateTime(child.Last_modified_time),
                            Size = child.Size,
                            Ending = "文件夹",
                            Parent = item
                        };
                        // Each subdirectory gets its own placeholder so it can be loaded the same
                        // way on demand.
                        FileManagerItem dummyItem = new FileManagerItem()
                        {
                            IsDummy = true,
                            CustomParent = item,
                            IsDirectory = true
                        };
                        previewItem.Children.Add(dummyItem);
                        previewItem.FolderChildren.Add(dummyItem);
                        item.Children.Add(previewItem);
                        item.FolderChildren.Add(previewItem);
                    }
                    // Files go into Children only, not FolderChildren, which keeps the folder
                    // collection limited to directories.
                    foreach (PreviewFileInfo child in filePreviewFileItemList)
                    {
                        FileManagerItem previewItem = new FileManagerItem()
                        {
                            Name = child.Name,
                            FullPath = child.Path,
                            IsDirectory = false,
                            IsChecked = item.IsChecked,
                            IsShowCheck = item.IsShowCheck,
                            IsDummy = false,
                            LastMoidifiedDate = DateTimeOffsetToDateTime(child.Last_modified_time),
                            Size = child.Size,
                            Ending = Path.GetExtension(child.Path),
                            Parent = item
                        };
                        item.Children.Add(previewItem);
                    }
                }
            }
        }
        #endregion
        #region 文件夹状态更新
        // 更新子节点为父节点的状态
        private void UpdateChildrenState(FileManagerItem item)
        {
            // Stops at files and at directories that still hold only placeholders; those children
            // take the parent's state when UpdateChildren copies IsChecked.
            if (!item.IsDirectory || item.Children == null || item.Children.All(s => s.IsDummy)) return;
            foreach (var sel in item.Children)
            {
                // Descendants get the exact same value, including null, then directories recurse
                // further.
                sel.IsChecked = item.IsChecked;
                if (sel.IsDirectory)
                {
                    UpdateChildrenState(sel);
                }
            }
        }

        // 更新父节点为子节点的状态
        private void UpdateParentState(FileManagerItem item)
        {
            // A null item, e.g. a root with no directory child, ends the walk.
            if (item == null) return;
            if (item.CustomParent != null)
            {
                // Tri-state rule: all children true gives true, all false gives false, any mix or
                // any null gives null; e.g. children true and false make the parent null.
                if (item.CustomParent.Children.All(s => s.IsChecked == true))
                {
                    item.CustomParent.IsChecked = true;
                }
                else if (item.CustomParent.Children.All(s => s.IsChecked == false))
                {
                    item.CustomParent.IsChecked = false;
                }
                else
                {
                    item.CustomParent.IsChecked = null;
                }
                // Recursion climbs through both CustomParent and Parent links until a node with
                // neither is reached.
                UpdateParentState(item.CustomParent);
            }
            if (item.Parent != null)
            {
                if (item.Parent.Children.All(s => s.IsChecked == true))
                {
                    item.Parent.IsChecked = true;
                }
                else if (item.Parent.Children.All(s => s.IsChecked == false))
                {
                    item.Parent.IsChecked = false;
                }
                else
                {
                    item.Parent.IsChecked = null;
                }
                UpdateParentState(item.Parent);
            }
        }
        #endregion
        #endregion
    }
}
