using System.Runtime.Serialization;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// NTFS不连续大文件
    /// </summary>
    public class NTFSLargeFileInfo : SelectedBindBase
    {
        private bool isSaved;

        /// <summary>
        /// 源文件路径
        /// </summary>
        public string Source_path { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public double Size { get; set; }

        /// <summary>
        /// 文件记录 MFT 编号
        /// </summary>
        public int FileRecord_num { get; set; }

        /// <summary>
        /// 迁移后目标文件路径
        /// </summary>
        public string Target_path { get; set; }

        /// <summary>
        /// 是否已经存储备份
        /// </summary>
        [IgnoreDataMember]
        public bool IsSaved 
        { 
            // Left out by serializers that honour IgnoreDataMember, so a reloaded record comes
            // back with IsSaved false; the setter raises on every assignment, changed or not.
            get=>isSaved;
            set 
            {
                isSaved = value;
                RaisePropertyChanged(nameof(IsSaved));
            }
        
        }
    }
}
