/*
 * Backs a dialog that lets the user browse mounted partitions and pick one file or folder, and
 * defines the row type and the sort order for the listing. The constructor fills Partitions from
 * every disk known to NamedPipeClient.Instance. Choosing a partition opens its root through
 * LoadDirectory, which lists entries through Win32 find calls, filters files by Extension and
 * sorts folders first. Row clicks, typed paths and back navigation all reload through
 * LoadDirectory. An empty Current_Path means the partition list is showing. OnSelectFileOrFolder
 * and OnImport leave the result in Check_FileOrFolder_Path and IsImport for the caller to read
 * after the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using TS.MvvmLight.Command;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.IO;
using TS.Language;

namespace WindowsPartitionManager.Dialogs
{
    public class SelectFileOrFolderVM : TS.MvvmLight.ViewModelBase
    {
        private ObservableCollection<PartitionInfo> partitions;
        /// <summary>
        /// 磁盘分区列表
        /// </summary>
        public ObservableCollection<PartitionInfo> Partitions
        {
            get { return partitions; }
            set { partitions = value; this.RaisePropertyChanged("Partitions"); }
        }
        private ObservableCollection<FileOrFolderInfo> _fileOrFolderInfo;
        /// <summary>
        /// 当前目录的文件夹和文件
        /// </summary>
        public ObservableCollection<FileOrFolderInfo> FileOrFolderInfos
        {
            get { return _fileOrFolderInfo; }
            set
            {
                _fileOrFolderInfo = value;
                this.RaisePropertyChanged("FileOrFolderInfos");
            }
        }
        private bool _isSelectPartition;
        public bool IsSelectPartition
        {
            get { return _isSelectPartition; }
            set
            {
                _isSelectPartition = value;
                this.RaisePropertyChanged("IsSelectPartition");
            }
        }
        /// <summary>
        /// An empty string means no directory is open. OnBack does nothing in that state, and
        /// OnBackMain restores it; the setter raises a change only when the value differs.
        /// </summary>
        private string _current_Path = "";
        public string Current_Path
        {
            get { return _current_Path; }
            set
            {
                if (_current_Path != value)
                {
                    _current_Path = value;
                    RaisePropertyChanged("Current_Path");
                }
            }
        }
        private string _current_FileOrFolderName;
        /// <summary>
        /// 选中文件夹名称
        /// </summary>
        public string Current_FileOrFolderName
        {
            get { return _current_FileOrFolderName; }
            set
            {
                if (_current_FileOrFolderName != value)
                {
                    _current_FileOrFolderName = value;
                    RaisePropertyChanged("Current_FileOrFolderName");
                }
            }
        }
        /// <summary>
        /// 选中的文件夹路径
        /// </summary>
        public string Check_FileOrFolder_Path = "";
        /// <summary>
        /// 文件拓展名，为*则选择文件夹
        /// </summary>
        public string Extension { get; set; } = "*";
        /// <summary>
        /// 为true选择文件夹，false选择文件
        /// </summary>
        public bool IsSelectFolder { get; set; }
        /// <summary>
        /// 为true则确认了导入
        /// </summary>
        public bool IsImport { get; set; }
        /// <summary>
        /// Each read of these properties builds a new command object around the same handler, so
        /// the commands carry no state of their own.
        /// </summary>
        public DelegateCommand<PartitionInfo> ExecutePartitionSelected => new DelegateCommand<PartitionInfo>(OnPartitionSelected);
        public DelegateCommand<Object> ExcuteDataGridRowClickCommand => new DelegateCommand<object>(OnDataGridRowClick);
        public DelegateCommand<Object> ExcuteTextChangeCommand => new DelegateCommand<Object>(OnTextChange);
        public DelegateCommand ExcuteBack => new DelegateCommand(OnBack);
        public DelegateCommand ExcuteBackMain => new DelegateCommand(OnBackMain);
        public DelegateCommand<Object> ExcuteImport => new DelegateCommand<Object>(OnImport);
        public DelegateCommand<Object> SelectFileOrFolderCommand => new DelegateCommand<Object>(OnSelectFileOrFolder);

        /// <summary>
        /// Partitions from all disks are merged into one list, dropping those whose mount point is
        /// empty or "*:". The filter is an extension without its dot, for example "vhd", or "*" for
        /// no filtering.
        /// </summary>
        public SelectFileOrFolderVM(string filter, bool isSelectFolder)
        {
            Partitions = new ObservableCollection<PartitionInfo>(
                NamedPipeClient.Instance.DiskInfos.SelectMany(s => s.Partitions)
                .Where(s => s.Mount_point != "*:" && !string.IsNullOrEmpty(s.Mount_point)));
            foreach (var p in Partitions)
            {
                p.IsEnabled = true;
            }
            Extension = filter;
            IsSelectFolder = isSelectFolder;
            FileOrFolderInfos = new ObservableCollection<FileOrFolderInfo>();
        }
        private void OnPartitionSelected(PartitionInfo partition)
        {
            // A null partition, a partition mounted as "*:" or a BitLocker-locked partition is
            // ignored, so the view stays on the partition list.
            if (partition == null || partition.Mount_point == "*:" || partition.Bitlocker_status == BitLockerStatus.Lock)
            {
                return;
            }
            string rootPath = partition.Mount_point;
            LoadDirectory(rootPath);
            IsSelectPartition = true;
        }
        /// <summary>
        /// 根据路径加载目录
        /// </summary>
        /// <param name="path"></param>
        private void LoadDirectory(string path)
        {
            // Current_Path is set even if the find call below fails, so an unreadable directory
            // shows as open but empty.
            FileOrFolderInfos.Clear();
            Current_Path = path;
            WIN32_FIND_DATA findData = new WIN32_FIND_DATA();
            // The trailing backslash matters for drive roots: Path.Combine("C:", "*.*") gives
            // "C:*.*", which is relative to the drive's current directory, while "C:\" gives
            // "C:\*.*".
            path = path.EndsWith(@"\") ? path : path + @"\";
            //查找该目录下的所有文件或者文件夹
            IntPtr ptr = Win32Helper.FindFirstFile(System.IO.Path.Combine(path, "*.*"), ref findData);
            // A handle of -1 is the Win32 invalid-handle value; FindClose is called only on the
            // success path, after FindNextFile returns false.
            if (ptr != new IntPtr(-1))//-1表示失败
            {
                do
                {
                    //mFindData.cFileName表示文件名，filter过滤掉.和..这两个属于文件夹的文件
                    if (findData.cFileName != "." && findData.cFileName != "..")
                    {
                        var fileInfo = new FileOrFolderInfo
                        {
                            Name = findData.cFileName,//文件名
                            FullPath = System.IO.Path.Combine(path, findData.cFileName),//文件名的全路径
                            IsDirectory = (findData.dwFileAttributes & FileAttributes.Directory) != 0,
                            Size = ((((long)findData.nFileSizeHigh) << 32) | findData.nFileSizeLow)
                        };
                        if (!fileInfo.IsDirectory)
                        {
                            fileInfo.Extension = System.IO.Path.GetExtension(fileInfo.FullPath);
                        }
                        // Folders are always kept. Files are kept if Extension is "*" or their
                        // extension equals "." plus Extension, compared case-sensitively. With
                        // "vhd", "a.vhd" stays, while "a.vhdx" and "a.VHD" are dropped.
                        if ((Extension != "*" && fileInfo.Extension == "." + Extension) || Extension == "*" || fileInfo.IsDirectory)
                        {
                            // The last-write time is a FILETIME count of 100-nanosecond ticks
                            // since 1601 in UTC, built from its two halves the same way as the
                            // size.
                            long fileTime = ((((long)findData.ftLastWriteTime_dwHighDateTime) << 32) | findData.ftLastWriteTime_dwLowDateTime);
                            fileInfo.ModifyTime = DateTime.FromFileTimeUtc(fileTime);
                            FileOrFolderInfos.Add(fileInfo);
                        }
                    }
                }
                while (Win32Helper.FindNextFile(ptr, ref findData));
                Win32Helper.FindClose(ptr);
            }
            // The sorted list replaces the collection instance, raising FileOrFolderInfos. When
            // nothing was found, the cleared original instance stays bound.
            if (FileOrFolderInfos?.Any() == true)
            {
                List<FileOrFolderInfo> _sortableList = new List<FileOrFolderInfo>(FileOrFolderInfos);
                _sortableList.Sort(new FileFolderComparer());
                FileOrFolderInfos = new ObservableCollection<FileOrFolderInfo>(_sortableList);
            }
        }

        /// <summary>
        /// Only folder rows navigate. File rows are handled by OnSelectFileOrFolder instead.
        /// </summary>
        private void OnDataGridRowClick(Object obj)
        {
            var row = obj as FileOrFolderInfo;
            if (row != null && row.IsDirectory)
            {
                string path = row.FullPath;
                LoadDirectory(path);
            }
        }

        /// <summary>
        /// A typed path loads only when it names an existing directory other than the one already
        /// shown, so partial or wrong text leaves the listing unchanged.
        /// </summary>
        private void OnTextChange(Object obj)
        {
            string path = obj as string;
            if (path != null && !string.IsNullOrEmpty(path))
            {
                if (IsDirectory(path) && Current_Path != path)
                {
                    LoadDirectory(path);
                }
            }
        }

        /// <summary>
        /// When PathHelper.GetDirectoryName returns the current path unchanged, the root is
        /// checked. If the current path is already the root, the view returns to the partition
        /// list; otherwise the root is opened.
        /// </summary>
        private void OnBack()
        {
            if (Current_Path == "")
            {
                return;
            }
            string parentPath = PathHelper.GetDirectoryName(Current_Path);
            if (Current_Path == parentPath)
            {
                string root = PathHelper.GetPathRoot(Current_Path);
                if (root == Current_Path)
                {
                    OnBackMain();
                    return;
                }
                else
                {
                    LoadDirectory(root);
                }
            }
            else
            {
                LoadDirectory(parentPath);
            }
        }
        /// <summary>
        /// Resets the dialog to the partition list and discards any selection, so a later import in
        /// file mode has no path.
        /// </summary>
        private void OnBackMain()
        {
            FileOrFolderInfos?.Clear();
            Current_Path = "";
            Current_FileOrFolderName = null;
            Check_FileOrFolder_Path = "";
            IsSelectPartition = false;
        }
        /// <summary>
        /// The command parameter must be the dialog window. In folder mode with no folder
        /// explicitly picked, the open directory becomes the result. File mode has no such
        /// fallback, so Check_FileOrFolder_Path can remain "" while IsImport is true.
        /// </summary>
        private void OnImport(Object obj)
        {
            if (obj is Window win)
            {
                if (IsSelectFolder && !string.IsNullOrEmpty(Current_Path) && string.IsNullOrEmpty(Check_FileOrFolder_Path))
                {
                    Check_FileOrFolder_Path = Current_Path;
                }
                IsImport = true;
                win.Close();
            }
        }
        /// <summary>
        /// A pick is accepted only when its kind matches the mode, a folder in folder mode or a
        /// file in file mode. A mismatched pick clears both the name and the path.
        /// </summary>
        private void OnSelectFileOrFolder(Object obj)
        {
            if (obj is FileOrFolderInfo FileOrFolderInfo)
            {
                if (IsSelectFolder && FileOrFolderInfo.IsDirectory)
                {
                    // Trimming the trailing backslash keeps the folder name:
                    // Path.GetFileName(@"D:\x\") returns "", but for @"D:\x" it returns "x".
                    Current_FileOrFolderName = Path.GetFileName(FileOrFolderInfo.FullPath.TrimEnd('\\'));
                    Check_FileOrFolder_Path = FileOrFolderInfo.FullPath;
                }
                else if (!IsSelectFolder && !FileOrFolderInfo.IsDirectory)
                {
                    Current_FileOrFolderName = PathHelper.GetFileName(FileOrFolderInfo.FullPath);
                    Check_FileOrFolder_Path = FileOrFolderInfo.FullPath;
                }
                else
                {
                    Current_FileOrFolderName = null;
                    Check_FileOrFolder_Path = "";
                }
            }
        }

        /// <summary>
        /// GetFileAttributes returns 0xFFFFFFFF (uint.MaxValue) when the path does not exist or
        /// cannot be queried. That case is excluded before the directory bit is tested.
        /// </summary>
        public static bool IsDirectory(string path)
        {
            uint dwAttrib = Win32Helper.GetFileAttributes(path);
            return dwAttrib != uint.MaxValue && (dwAttrib & (uint)FileAttributes.Directory) != 0;
        }
    }

    /// <summary>
    /// LoadDirectory fills Name, FullPath, IsDirectory, Size and ModifyTime, and fills Extension
    /// for files only, so folders keep the default "".
    /// </summary>
    public class FileOrFolderInfo
    {
        /// <summary>
        /// 文件或文件夹名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 全路径，统一用\作为路径分隔符
        /// </summary>
        public string FullPath { get; set; }
        /// <summary>
        /// 文件或文件夹的大小
        /// </summary>
        public long Size { get; set; }
        /// <summary>
        /// 是否为文件夹
        /// </summary>
        public bool IsDirectory { get; set; }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected { get; set; }
        /// <summary>
        /// 文件修改时间
        /// </summary>
        public DateTime ModifyTime { get; set; }
        /// <summary>
        /// 文件后缀名
        /// </summary>
        public string Extension { get; set; } = "";
        /// <summary>
        /// 子文件和子文件夹
        /// </summary>
        public ObservableCollection<FileOrFolderInfo> Children { get; set; } = new ObservableCollection<FileOrFolderInfo>();
    }
    /// <summary>
    /// Orders folders before files, then names in logical order, where digit runs compare as
    /// numbers, so "disk2" sorts before "disk10".
    /// </summary>
    public class FileFolderComparer : IComparer<FileOrFolderInfo>
    {
        public int Compare(FileOrFolderInfo x, FileOrFolderInfo y)
        {
            if (x.IsDirectory != y.IsDirectory)
            {
                // The operands are reversed so that true sorts first. For a folder x and a file y,
                // false.CompareTo(true) is -1, which puts x ahead of y.
                return y.IsDirectory.CompareTo(x.IsDirectory);
            }
            return Win32Helper.StrCmpLogicalW(x.Name, y.Name);
        }
    }
}
