/*
 * Holds the facts about one drive (letter, type, label, file-system name and three byte counts),
 * filled in by whoever creates it.
 */
using System.IO;
using TSCommon;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    public class CustomDriveInfo
    {
       
        public string Letter { get; set; }

        /// <summary>
        /// Builds the root path from the bare letter, so "D" gives D:\. A letter that already has
        /// its colon would give D::\.
        /// </summary>
        public string RootDirectory
        {
            get
            {
                return Letter + ":\\";
            }
        }
        /// <summary>
        /// 获取有关驱动器类型的信息（网络、固定、光驱、内存等）。
        /// </summary>
        public DriveType DriveType { get; set; }
        /// <summary>
        /// 获取或设置驱动器的卷标。
        /// </summary>
        public string VolumeName { get; set; }
        /// <summary>
        /// 获取驱动器上的文件系统的名称。
        /// </summary>
        public string DriveFormat { get; set; }

        /// <summary>
        /// 获取驱动器上总的可用空间量，单位字节。
        /// </summary>
        public ulong AvailableFreeSpace { get; set; }
        /// <summary>
        /// 获取驱动器上可用的空闲空间总量（以字节为单位）。
        /// </summary>
        public ulong TotalFreeSpace { get; set; }
        /// <summary>
        /// 获取驱动器上存储空间的总大小（以字节为单位）。
        /// </summary>
        public ulong TotalSize { get; set; }
    }
}
