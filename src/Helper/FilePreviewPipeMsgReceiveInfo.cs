using System.Collections.Generic;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 文件备份预览的一条结果：一个目录的子目录与文件
    /// </summary>
    public class FilePreviewPipeMsgReceiveInfo
    {
        /// <summary>
        /// 所列出的目录，空为根
        /// </summary>
        public string Current_path { get; set; }

        /// <summary>
        /// 子目录与文件
        /// </summary>
        public ChildrenInfo Childrens { get; set; }

        /// <summary>
        /// 一个目录下的内容
        /// </summary>
        public class ChildrenInfo
        {
            /// <summary>
            /// 子目录
            /// </summary>
            public List<PreviewDirInfo> Dirs { get; set; }

            /// <summary>
            /// 文件
            /// </summary>
            public List<PreviewFileInfo> Files { get; set; }
        }
    }
}
