/*
 * Models one node of a file tree shown in a bindable view: a drive, folder, file or dummy
 * placeholder. Each node keeps all its children in Children and its folder children again in
 * FolderChildren, and links upward through either Parent or CustomParent. CheckBoxShowUpdate
 * pushes checkbox visibility down the subtree. Copy rebuilds a whole subtree with fresh
 * back-links.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TS.MvvmLight;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// FileManagerItem
    /// </summary>
    public class FileManagerItem : BindBase
    {
        private bool _isUpdating;
        /// <summary>
        /// Nullable, so the checkbox can hold a third state besides true and false.
        /// </summary>
        private bool? _isChecked;
        private string _name;
        private string _fullPath;
        private double _size;
        private string _ending;
        private string _lastMoidifiedDate;
        private bool _isdirectory;
        private bool _isDrive;
        private bool _isDummy;
        private bool _isCustom;
        /// <summary>
        /// Both collections start empty rather than null, so a new node can be enumerated and
        /// filled at once; Copy fills FolderChildren with the directory entries of Children.
        /// </summary>
        private ObservableCollection<FileManagerItem> _folderChildren = new ObservableCollection<FileManagerItem>();
        private ObservableCollection<FileManagerItem> _children=new ObservableCollection<FileManagerItem>();
        private FileManagerItem _parent;
        private FileManagerItem _customParent;
        private bool _isExpanded;
        private bool _isSelected;
        /// <summary>
        /// Checkboxes are shown by default on a new node.
        /// </summary>
        private bool _isShowCheck=true;

        /// <summary>
        /// 是否更新中
        /// </summary>
        public bool IsUpdateing
        {
            get => _isUpdating;
            // Most setters in this class raise a change notification on every assignment, even
            // when the value is unchanged; only IsExpanded and IsShowCheck compare first and stay
            // silent on an equal value.
            set
            {
                _isUpdating = value;
                RaisePropertyChanged(nameof(IsUpdateing));
            }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                RaisePropertyChanged(nameof(IsChecked));
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// 全路径
        /// </summary>
        public string FullPath
        {
            get => _fullPath;
            set
            {
                _fullPath = value;
                RaisePropertyChanged(nameof(FullPath));
            }
        }

        /// <summary>
        /// 文件大小
        /// </summary>
        public double Size
        {
            get => _size;
            set
            {
                _size = value;
                RaisePropertyChanged(nameof(Size));
            }
        }

        /// <summary>
        /// 结尾
        /// </summary>
        public string Ending
        {
            get => _ending;
            set
            {
                _ending = value;
                RaisePropertyChanged(nameof(Ending));
            }
        }

        /// <summary>
        /// 上一次修改日期
        /// </summary>
        public string LastMoidifiedDate
        {
            get => _lastMoidifiedDate;
            set
            {
                _lastMoidifiedDate = value;
                RaisePropertyChanged(nameof(LastMoidifiedDate));
            }
        }

        /// <summary>
        /// 是否文件夹
        /// </summary>
        public bool IsDirectory
        {
            get => _isdirectory;
            set
            {
                _isdirectory = value;
                RaisePropertyChanged(nameof(IsDirectory));
            }
        }

        /// <summary>
        /// 是否驱动
        /// </summary>
        public bool IsDrive
        {
            get => _isDrive;
            set
            {
                _isDrive = value;
                RaisePropertyChanged(nameof(IsDrive));
            }
        }

        /// <summary>
        /// 是否是填充样式
        /// </summary>
        public bool IsDummy
        {
            get => _isDummy;
            set
            {
                _isDummy = value;
                RaisePropertyChanged(nameof(IsDummy));
            }
        }

        /// <summary>
        /// 是否自定义
        /// </summary>
        public bool IsCustom
        {
            get => _isCustom;
            set
            {
                _isCustom = value;
                RaisePropertyChanged(nameof(IsCustom));
            }
        }

        /// <summary>
        /// 文件夹集合
        /// </summary>
        public ObservableCollection<FileManagerItem> FolderChildren
        {
            get => _folderChildren;
            set
            {
                _folderChildren = value;
                RaisePropertyChanged(nameof(FolderChildren));
            }
        }

        /// <summary>
        /// 所有文件集合
        /// </summary>
        public ObservableCollection<FileManagerItem> Children
        {
            get => _children;
            set
            {
                _children = value;
                RaisePropertyChanged(nameof(Children));
            }
        }

        /// <summary>
        /// 父目录
        /// </summary>
        public FileManagerItem Parent
        {
            get => _parent;
            set
            {
                _parent = value;
                RaisePropertyChanged(nameof(Parent));
            }
        }

        /// <summary>
        /// 自定义父目录
        /// </summary>
        public FileManagerItem CustomParent
        {
            get => _customParent;
            set
            {
                _customParent = value;
                RaisePropertyChanged(nameof(CustomParent));
            }
        }

        /// <summary>
        /// 是否展开
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                // Returns early on an equal value, so expanding an already expanded node raises no
                // notification.
                if (value == _isExpanded)
                    return;
                _isExpanded = value;
                RaisePropertyChanged(nameof(IsExpanded));
            }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// 是否显示CheckBox按钮
        /// </summary>
        public bool IsShowCheck
        {
            get => _isShowCheck;
            set
            {
                // Repeated pushes of the same value from CheckBoxShowUpdate therefore raise
                // nothing on nodes that already match.
                if (_isShowCheck != value)
                {
                    _isShowCheck = value;
                    RaisePropertyChanged(nameof(IsShowCheck));
                }
            }
        }

        /// <summary>
        /// 更新CheckBoxShow属性
        /// </summary>
        public void CheckBoxShowUpdate(bool isShow)
        {
            // Sets this node first, then walks the subtree depth first.
            IsShowCheck = isShow;
            // Descends only when at least one child is not a dummy; with null Children, or with
            // only dummy children, it stops here and those dummies keep their old value. Once it
            // descends it updates every child, dummies included. Example: children [dummy] leaves
            // the dummy unchanged; children [dummy, file] updates both.
            if (Children?.Any(s => !s.IsDummy) ?? false)
            {
                foreach (var item in Children)
                    item.CheckBoxShowUpdate(isShow);
            }
        }

        /// <summary>
        /// 更新 ischecked
        /// </summary>
        public void CheckedNotifyUpdate()
        {
            // Re-raises the IsChecked notification without assigning a value, so bindings read the
            // current state again.
            RaisePropertyChanged(nameof(IsChecked));
        }

        /// <summary>
        /// 复制到其他窗口
        /// </summary>
        public FileManagerItem Copy(FileManagerItem parent, FileManagerItem customParent)
        {
            // Copies the node's flags and details except IsDrive, which stays false in the copy;
            // the source's own Parent and CustomParent are replaced by the two arguments.
            FileManagerItem item = new FileManagerItem
            {
                IsChecked = IsChecked,
                FullPath = FullPath,
                IsCustom = IsCustom,
                IsDirectory = IsDirectory,
                IsDummy = IsDummy,
                Name = Name,
                Size = Size,
                Ending = Ending,
                LastMoidifiedDate = LastMoidifiedDate,
                IsExpanded = IsExpanded,
                IsSelected = IsSelected,
                IsShowCheck = IsShowCheck,
                IsUpdateing = IsUpdateing,
                Parent = parent,
                CustomParent = customParent
            };
            // Children are copied recursively, so the copy shares no child nodes with the source
            // and the recursion is as deep as the tree; Children must be non-null here.
            foreach (var file in Children)
            {
                // A custom copy passes itself to its children as CustomParent and null as Parent;
                // a non-custom copy does the reverse, so each copied child gets exactly one of the
                // two links. Example: copying custom folder A with child b gives b' with Parent
                // null and CustomParent A'.
                var childFile = file.Copy(item.IsCustom ? null : item, item.IsCustom ? item : null);
                item.Children.Add(childFile);
                // The copy's FolderChildren is rebuilt from the copied children that are
                // directories, in Children order, rather than copied from the source's
                // FolderChildren.
                if (childFile.IsDirectory)
                {
                    item.FolderChildren?.Add(childFile);
                }
            }
            return item;
        }
    }
}
