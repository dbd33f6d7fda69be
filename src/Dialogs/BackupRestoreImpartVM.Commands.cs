/*
 * Holds the command handlers of the backup and restore dialog's view model, plus the helpers
 * behind its file-restore tree. The handlers import a .bk backup file, move to the backup manager
 * or the system-restore guide, choose where restored files go, retry a restore by its backup type,
 * and start a file restore after checking its inputs. Tree folders are loaded lazily from SQLite:
 * a single dummy child marks a folder as not yet read, and UpdateChildren swaps it for real
 * entries before navigation, expansion or selection use them. Check boxes are tri-state; a change
 * spreads down through loaded children, then up through both parent links. These handlers share
 * the view model's state: FilePreviewRootItems, TreeViewSelectItem, FileRestoreSavePath,
 * FileRestoreToOldPath and the _startTime/ConsumedTime pair, which is reset just before each
 * restore begins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using TS.Common;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Managers;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;
using Clipboard = System.Windows.Clipboard;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using MessageBox = System.Windows.Forms.MessageBox;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using UserControl = System.Windows.Controls.UserControl;

namespace WindowsPartitionManager.Dialogs
{
    public partial class BackupRestoreImpartVM : BackupPageVMBase
    {
        private void BackupImpart()
        {
            _logger.Info("Open Impart Dialog");
            // The path is cleared before the picker opens, so a cancelled dialog leaves it empty
            // and the method returns early.
            _impartBackupFilePath = String.Empty;
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                openFileDialog.Multiselect = false;
                openFileDialog.CheckFileExists = true;
                openFileDialog.CheckPathExists = true;
                openFileDialog.Filter = "BK(*.bk)|*.bk";
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _impartBackupFilePath = openFileDialog.FileName;
                }
                else
                {
                    _impartBackupFilePath = String.Empty;
                }
            }
            if (string.IsNullOrEmpty(_impartBackupFilePath))
                return;

            // Paths of 260 characters or more are refused with a dialog, and no import is started
            // for them.
            if (_impartBackupFilePath.Length >= 260)
            {
                DialogHelper.ShowDialog(LanguageHelper.GetString("Backup_BackupPathTooLong_TipDialogText"),
                    LanguageHelper.GetString("Backup_Ok_Btn"));
                return;
            }

            // The flag marks the coming file-type check as an import; the second argument to
            // StartExecuteGetBackupFileType is also true for this case.
            _isImpartBackupFiles = true;
            _logger.Info("Start Impart Backup：" + _impartBackupFilePath);
            StartExecuteGetBackupFileType(_impartBackupFilePath, true);
        }

        private void GotoBackupManage()
        {
            _logger.Info("Goto Backup Manage");
            // This dialog is asked to close before the manager opens. The report then labels the
            // selected backup "Exist" or "Loss": a missing document gives "", and File.Exists("")
            // is false, so it counts as "Loss".
            CloseRequested?.Invoke(this, EventArgs.Empty);

            var document = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
            GAHelper.SendGAReport(GACategory.BackupSuccess, GAction.ClickManage, System.IO.File.Exists(document?.BackupFile_Path ?? "") ? "Exist" : "Loss");
            DialogHelper.ShowBackupTaskManageDialog(_restoreBackupTaskGuid);
        }

        private void GotoSystemBackupRestoreModeSee()
        {
            GAHelper.SendGAReport(GACategory.Backup, GAction.ClickRestoreOS, "Restore");
            // Opens the backup guide with true, after reporting the click as a restore of the OS.
            DialogHelper.ShowBackupGuideDialog(true);
        }

        private void ChangedFilesBackupRestoreSavePath()
        {
            try
            {
                using (System.Windows.Forms.FolderBrowserDialog folderBrowserDialog =
                    new System.Windows.Forms.FolderBrowserDialog())
                {
                    folderBrowserDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    // On OK the chosen folder becomes the target and restoring to the original
                    // location is turned off. On cancel both properties keep their values, and any
                    // exception from the dialog is caught and ignored.
                    if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        FileRestoreSavePath = folderBrowserDialog.SelectedPath;
                        FileRestoreToOldPath = false;
                        GAHelper.SendGAReport(GACategory.FileRestore, GAction.SaveAs, folderBrowserDialog.SelectedPath);
                    }
                }
            }
            catch
            {
            }
        }

        private void RetryBackupRestore()
        {
            _logger.Info($"Retry Backup Restore：{RestoreBackupType},System Type{_systemRestoreIsPEProccess}");
            // Each backup type restarts in its own way. Any RestoreBackupFileType value not listed
            // here does nothing.
            switch (RestoreBackupType)
            {
                case RestoreBackupFileType.Disk:
                    StartRetryRestoreDiskPartBackup();
                    break;
                case RestoreBackupFileType.Files:
                    // Unlike StartRestoreFileBackup, this path runs no checks. When no document is
                    // found, a null backup path goes to StartExecuteFileBackupRestore.
                    var document = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
                    ProcessViewType = BackupRestoreProcessViewType.BackupRestoring;
                    _restoreModeType = RestoreModeType.Complete;
                    // Only custom roots with a path are collected again, so the retry uses the
                    // tree's current check state.
                    var backUpDirList = FilesBackupSourcePreviewVM.GetAllBackUpDir(FilePreviewRootItems.Where(s => s.IsCustom && !string.IsNullOrEmpty(s.FullPath)).ToList());

                    _startTime = DateTime.UtcNow;
                    ConsumedTime = TimeSpan.Zero;
                    StartExecuteFileBackupRestore(document?.BackupFile_Path, backUpDirList);
                    break;
                case RestoreBackupFileType.System:
                    // In the PE case the error code is reset and the target disk's Name is placed
                    // in FileRestoreSavePath; the restore then starts through DownLoadConfig.
                    if (_systemRestoreIsPEProccess)
                    {
                        IsNotSystemRestorePEPro = false;
                        RestoreErrorCode = ErrorCode.None;
                        ProcessViewType = BackupRestoreProcessViewType.BackupRestoring;
                        FileRestoreSavePath = SelectSystemRestoreTargetDiskItem?.Name;
                        _startTime = DateTime.UtcNow;
                        ConsumedTime = TimeSpan.Zero;
                            DownLoadConfig();
                    }
                    else
                    {
                        StartRetryRestoreSystemBackup();
                    }

                    break;
            }
        }

        #region  viewmodel command methods

        private void OnTextChange(object obj)
        {
            // Runs when the path box text changes. A non-empty path that matches the pattern is
            // opened level by level in the preview tree, and its last node is selected.
            if (obj is string text && !string.IsNullOrEmpty(text))
            {
                GAHelper.SendGAReport(GACategory.FileRestore, GAction.TurnPath, "Null");
                // The pattern needs a drive root such as "C:\", then segments free of / : * ? " <
                // > |, each ending in a backslash, then an optional last name.
                var regex = new Regex(@"^([a-zA-Z]:\\)(?:[^\/:*?\""<>|]+\\)*[^\/:*?\""<>|]*$");
                if (regex.IsMatch(text))
                {
                    // "C:\Data\Docs" splits into "C:", "Data" and "Docs"; the first part finds the
                    // root and each later part finds a child of the node before it.
                    string[] pathSegments = text.Split(Path.DirectorySeparatorChar);
                    List<FileManagerItem> expandedNodes = new List<FileManagerItem>();

                    var node = FilesBackupSourcePreviewVM.FindRootNode(FilePreviewRootItems, pathSegments[0]);
                    if (node == null)
                        return;

                    if (node != null)
                    {
                        // Children that are null, empty or all dummies mean the node has not been
                        // read yet, so it is loaded before the search goes deeper.
                        if (node.Children?.All(s => s.IsDummy) != false)
                        {
                            UpdateChildren(node);
                        }

                        node.IsExpanded = true;
                        expandedNodes.Add(node);
                    }

                    // The loop stops at the first segment with no match. Nodes opened before that
                    // point stay expanded, but node is null, so nothing is selected.
                    for (int i = 1; i < pathSegments.Length; i++)
                    {
                        string segment = pathSegments[i];
                        node = FilesBackupSourcePreviewVM.FindChildNode(node, segment);
                        if (node == null)
                            break;
                        if (!node.IsExpanded)
                        {
                            if (node.Children?.All(s => s.IsDummy) != false)
                            {
                                UpdateChildren(node);
                            }

                            node.IsExpanded = true;
                            expandedNodes.Add(node);
                        }
                    }

                    // The deepest match is loaded, expanded and selected. TreeViewSelectItem moves
                    // to it only when an item was already selected; otherwise only IsSelected and
                    // TreeViewDropItem change.
                    if (node != null)
                    {
                        if (node.Children?.All(s => s.IsDummy) != false)
                        {
                            UpdateChildren(node);
                        }

                        node.IsExpanded = true;
                        expandedNodes.Add(node);
                        if (TreeViewSelectItem != null)
                        {
                            TreeViewSelectItem.IsSelected = false;
                            TreeViewSelectItem = node;
                        }

                        TreeViewDropItem = node;
                        node.IsSelected = true;
                    }
                }
            }
        }

        private void OnDataGridRowClick(object obj)
        {
            // A click on a folder row toggles its expansion and opens its ancestors. Selection
            // moves only when a different item is already selected.
            if (obj is FileManagerItem item && item.IsDirectory)
            {
                item.IsExpanded = !item.IsExpanded;
                FilesBackupSourcePreviewVM.ExpandParent(item);
                if (TreeViewSelectItem != item && TreeViewSelectItem != null)
                {
                    TreeViewSelectItem.IsSelected = false;
                    TreeViewSelectItem = item;
                    item.IsSelected = true;
                    TreeViewDropItem = item;
                }
            }
        }

        private void OnExpandTreeItemCommand(object obj)
        {
            if (obj is FileManagerItem item)
            {
                // Expanding a node loads its children. Once the dummy is gone, later calls do
                // nothing.
                UpdateChildren(item);
            }
        }

        private void OnItemSelected(RoutedPropertyChangedEventArgs<object> e)
        {
            var newValue = e.NewValue;
            // Selecting a tree item loads its contents in the same way as expanding it.
            if (newValue is FileManagerItem item)
            {
                UpdateChildren(item);
            }
        }

        /// <summary>
        /// 在数据库中读取文件夹，并显示出来
        /// </summary>
        /// <param name="item"></param>
        private void UpdateChildren(FileManagerItem item)
        {
            // This runs only for a folder whose single child is a dummy and whose FullPath is set.
            // A folder already read, or an empty one, is left alone, so repeated calls are cheap.
            if (item.IsDirectory && item.Children.Count == 1)
            {
                if (item.Children.All(s => s.IsDummy) && !string.IsNullOrEmpty(item.FullPath))
                {
                    item.Children.Clear();
                    item.FolderChildren.Clear();
                    // Sub-folders and files come from two tables, both keyed by the parent's path.
                    // Children get all entries, while FolderChildren gets folders only.
                    List<PreviewDirInfo> dirList =
                        SqliteDataBaseManager.Instance.InDatabaseDirsTableReadData(item.FullPath);
                    List<PreviewFileInfo> fileList =
                        SqliteDataBaseManager.Instance.InDatabaseFilesTableReadData(item.FullPath);
                    foreach (var i in dirList)
                    {
                        FileManagerItem newFile = new FileManagerItem
                        {
                            Name = i.Name,
                            FullPath = i.Path,
                            IsChecked = item.IsChecked,
                            IsDirectory = true,
                            IsDummy = false,
                            LastMoidifiedDate = FilesBackupSourcePreviewVM.DateTimeOffsetToDateTime(i.Last_modified_time),
                            Size = i.Size,
                            Ending = "文件夹",
                            Parent = item
                        }; //将第一次读取出的子文件的信息进行记录保存
                        // The dummy keeps the new folder expandable until it is read on its own.
                        // Its CustomParent is the folder being read, not the new folder.
                        FileManagerItem virtualOne = new FileManagerItem() { IsDummy = true, CustomParent = item,IsDirectory = true}; //让子文件又多加一个子文件，为后面对子文件的增加做铺垫
                        newFile.Children.Add(virtualOne);
                        newFile.FolderChildren.Add(virtualOne);
                        item.Children.Add(newFile);
                        item.FolderChildren.Add(newFile);
                    }

                    foreach (var j in fileList)
                    {
                        FileManagerItem newFile = new FileManagerItem
                        {
                            Name = j.Name,
                            FullPath = j.Path,
                            IsDirectory = false,
                            IsChecked = item.IsChecked,
                            IsDummy = false,
                            LastMoidifiedDate = FilesBackupSourcePreviewVM.DateTimeOffsetToDateTime(j.Last_modified_time),
                            Size = j.Size,
                            Ending = Path.GetExtension(j.Path),
                            Parent = item
                        }; //将第一次读取出的子文件的信息进行记录保存
                        // Files get no dummy and are not added to FolderChildren, because they
                        // cannot be expanded.
                        item.Children.Add(newFile);
                    }
                }
            }
        }

        private void OnCheckChangeCommand(object obj)
        {
            if (obj is FileManagerItem item)
            {
                // Downward spread comes first, so the upward pass counts the children's new
                // states.
                UpdateChildrenState(item);
                UpdateParentState(item);
                if (item.Parent == null && item.CustomParent == null && !string.IsNullOrEmpty(item.FullPath))
                {
                    // For a root item with loaded sub-folders, the first directory child's parents
                    // are recomputed. This recalculates the root from its own children as well.
                    if (item?.Children?.Any(s => s.IsDirectory && !s.IsDummy) == true)
                    {
                        UpdateParentState(item.Children.FirstOrDefault(s => s.IsDirectory));
                    }
                }

                // The match is by whole path segments. Every root whose path equals or lies under
                // the item's path, for example a root at "C:\Data\Docs" when "C:\Data" changes,
                // takes the item's check state.
                foreach (var fileManagerItem in FilePreviewRootItems.Where(s => !string.IsNullOrEmpty(s.FullPath)))
                {
                    // Trailing backslashes are trimmed before one is appended, so "C:\" gives the
                    // prefix "C:\" and not "C:\\". The ordinal comparison also means "c:\data"
                    // does not match "C:\Data".
                    if (string.Equals(fileManagerItem.FullPath, item.FullPath, StringComparison.Ordinal) ||
                        fileManagerItem.FullPath.StartsWith(item.FullPath.TrimEnd('\\') + "\\", StringComparison.Ordinal))
                    {
                        fileManagerItem.IsChecked = item.IsChecked;
                    }
                }
            }
        }

        /// <summary>
        /// 更新子项的选中状态
        /// </summary>
        /// <param name="item"></param>
        private void UpdateChildrenState(FileManagerItem item)
        {
            // Folders that were never read (all children dummies, or none) stop the recursion.
            // Only loaded parts of the tree are changed.
            if (!item.IsDirectory || item.Children == null || item.Children.All(s => s.IsDummy))
            {
                return;
            }

            foreach (var child in item.Children)
            {
                // Sub-folders are handled depth-first, each taking the same value, including null.
                child.IsChecked = item.IsChecked;
                if (child.IsDirectory)
                {
                    UpdateChildrenState(child);
                }
            }
        }

        /// <summary>
        /// 更新ParentItem的IsChecked的值
        /// </summary>
        /// <param name="item"></param>
        private void UpdateParentState(FileManagerItem item)
        {
            if (item == null)
                return;

            // The parent becomes true when every child is true, false when every child is false,
            // and null otherwise. For example, children [true, false] or [true, null] give null.
            if (item.CustomParent != null)
            {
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

                // Both the CustomParent chain and the Parent chain are followed up to their tops,
                // recomputing each level in turn.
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

        private void StartRestoreFileBackup(object obj)
        {
            GAHelper.SendGAReport(GACategory.FileRestore, GAction.ClickStore, "File");
            // The checks run in order: registration, the destination folder (unless restoring to
            // the original location), at least one selected folder, and then that the backup file
            // exists. The first check that fails stops the restore, and most show a dialog.
            if (!CheckRegister("FileBackup"))
            {
                return;
            }

            // The pipe info list is replaced before any check runs, so it starts empty even when
            // the restore is refused.
            _fileBackUpPipeFormatInfos = new List<FileBackUpPipeFormatInfo>();
            if (!FileRestoreToOldPath && !System.IO.Directory.Exists(FileRestoreSavePath))
            {
                DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_LocalPathNotExist_Reselect_DialogText"),
                    LanguageHelper.GetString("Btn_Sure"));
                return;
            }

            _restoreModeType = RestoreModeType.Complete;
            // Selected folders are gathered from custom roots with a path. An empty result means
            // nothing is checked to restore.
            var backUpDirList = FilesBackupSourcePreviewVM.GetAllBackUpDir(FilePreviewRootItems.Where(s => s.IsCustom && !string.IsNullOrEmpty(s.FullPath)).ToList());
            if (backUpDirList.Count() < 1)
            {
                DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_RestoreFileIsEmpty_DialogText"),
                    LanguageHelper.GetString("Btn_Sure"));
                return;
            }

            var document = BackupTaskManager.Instance.GetBackupSuccessDocument(SelectBackupValue);
            if (document == null || !System.IO.File.Exists(document.BackupFile_Path))
            {
                DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_BackupSourceMiss_ReselectBackup_DialogText"),
                    LanguageHelper.GetString("Btn_Sure"));
                return;
            }

            GAHelper.SendGAReport(GACategory.FileRestore, GAction.ClickTipsOfRestore, "File");
            GAHelper.SendMultiGAReport(GACategory.RestoreProcess, GAction.RestoreFile, new Dictionary<string, string>()
            {
                {"Label1",FilePreviewRootItems?.All(s => s.IsChecked == true) == true ? "All_Source" : "PartOf" },
                {"Label2",(FileRestoreToOldPath? "Source" : FileRestoreSavePath) ?? "" },
            });
            if (FileRestoreToOldPath)
            {
                GAHelper.SendGAReport(GACategory.FileRestore, GAction.RestoreToSource, "Null");
                // A restore to the original location needs the user to accept an overwrite
                // warning. Declining leaves the view unchanged.
                if (!DialogHelper.ShowDialogNotBackGray(
                    LanguageHelper.GetString("Backup_Restore_WillOverwrittenSourceFile_DialogText"),
                    LanguageHelper.GetString("Backup_Confirm_Btn"),
                    LanguageHelper.GetString("Backup_Cacnel_Btn"),
                    isCheck: true))
                    return;

                // Once the user confirms, the save path is emptied, and the restore runs with no
                // target folder set.
                FileRestoreSavePath = "";
            }

            // The view switches to the running state and the timer is reset just before the
            // restore begins.
            ProcessViewType = BackupRestoreProcessViewType.BackupRestoring;
            _startTime = DateTime.UtcNow;
            ConsumedTime = TimeSpan.Zero;
            StartExecuteFileBackupRestore(document.BackupFile_Path, backUpDirList);
        }

        #endregion

        #region  evevt delegate

        private void SourceSelectAllCommand(object data)
        {
            // Select-all works only in the preview view; in any other state it is logged and
            // ignored.
            if (ProcessViewType != BackupRestoreProcessViewType.BackupPreview)
            {
                _logger.Info("Source Select All Process View Type Error");
                return;
            }

            if (data is DiskPartitionManagerItem diskItem)
            {
                // The device is expanded, and its state is cycled: checked becomes unchecked,
                // while unchecked or partly checked (null) becomes checked. Every partition then
                // takes the device's new value.
                var storageDevice = DiskPartManagerItemCollection.FirstOrDefault(e => e == diskItem);
                if (storageDevice != null)
                {
                    storageDevice.IsExpanded = true;
                    if (storageDevice.IsChecked == true)
                    {
                        storageDevice.IsChecked = false;
                        foreach (var item in storageDevice.PartitionManagerItems)
                        {
                            item.IsChecked = false;
                        }
                    }
                    else if (storageDevice.IsChecked == false)
                    {
                        storageDevice.IsChecked = true;
                        foreach (var item in storageDevice.PartitionManagerItems)
                        {
                            item.IsChecked = true;
                        }
                    }
                    else if (storageDevice.IsChecked == null)
                    {
                        storageDevice.IsChecked = true;
                        foreach (var item in storageDevice.PartitionManagerItems)
                        {
                            item.IsChecked = true;
                        }
                    }
                }
            }
        }

        private void TargetSelectAllCommand(object data)
        {
            // The target side follows the same rule as the source side, but uses IsSelectedCheck
            // and Partitions on DiskInfo.
            if (ProcessViewType != BackupRestoreProcessViewType.BackupPreview)
            {
                _logger.Info("Target Select All Process View Type Error");
                return;
            }

            if (data is DiskInfo diskItem)
            {
                // From checked, every partition is cleared; from unchecked or null, every
                // partition is checked.
                var storageDevice = DiskPartInfoItemCollection.FirstOrDefault(e => e == diskItem);
                if (storageDevice != null)
                {
                    storageDevice.IsExpanded = true;
                    if (storageDevice.IsSelectedCheck == true)
                    {
                        storageDevice.IsSelectedCheck = false;
                        foreach (var item in storageDevice.Partitions)
                        {
                            item.IsChecked = false;
                        }
                    }
                    else if (storageDevice.IsSelectedCheck == false)
                    {
                        storageDevice.IsSelectedCheck = true;
                        foreach (var item in storageDevice.Partitions)
                        {
                            item.IsChecked = true;
                        }
                    }
                    else if (storageDevice.IsSelectedCheck == null)
                    {
                        storageDevice.IsSelectedCheck = true;
                        foreach (var item in storageDevice.Partitions)
                        {
                            item.IsChecked = true;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
