/*
 * Flattens a disk and one of its partitions into one object of plain fields, tagged with an
 * operation type, for native calls. CreateInfo fills every property from a DiskInfo and a
 * PartitionInfo.
 */
using System;
using System.Linq;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 本地调用的简便连接参数类
    /// </summary>
    public class NativeInfo
    {
        // 操作类型
        public NativeExcuteType NativeType { get; set; }

        // 硬盘基础信息
        public string Disk_Uuid { get; set; }
        public string Disk_Device_id { get; set; }
        public int Disk_Index { get; set; }

        // 分区基础信息
        public string Partition_Uuid { get; set; }
        public string Partition_Device_Id { get; set; }
        public string Partition_Name { get; set; }
        public string Partition_Letter { get; set; }
        /// <summary>
        /// Filled from PartitionInfo.Disk_offset, the partition's offset on its disk;
        /// Partition_Letter likewise comes from Mount_point.
        /// </summary>
        public long Partition_offset { get; set; }
        /// <summary>
        /// The actual size is a whole number while total, free and block sizes are doubles; each is
        /// copied as is, with no unit conversion.
        /// </summary>
        public long Partition_Actual_size { get; set; }
        public double Partition_Total_size { get; set; }
        public double Partition_Free_size { get; set; }
        public double Partition_Block_Size { get; set; }
        public OriginPartitionType Origin_partition_type { get; set; }
        public FileSystemType Partition_SystemType { get; set; }
        public PartitionType PartitionType { get; set; }

        // 参数定义内容
        public int Disk_NativeIndex { get; set; }
        public int Partition_NativeIndex { get; set; }
        public bool IsFullFormat { get; set; }

        /// <summary>
        /// 生成对应的 NativeInfo
        /// </summary>
        public static NativeInfo CreateInfo(NativeExcuteType type, DiskInfo disk, PartitionInfo partition)
        {
            // Both disk and partition are dereferenced, so neither may be null. Values are read
            // once here, so later changes to the disk or partition are not reflected in this
            // object.
            NativeInfo info = new NativeInfo() { NativeType = type, Disk_Uuid = disk.Uuid, Disk_Device_id = disk.Device_id, Disk_Index = disk.Index, Disk_NativeIndex = disk.NativeDiskIndex, 
                Partition_Uuid = partition.Uuid, Partition_Device_Id = partition.Device_id, Partition_offset = partition.Disk_offset, Partition_Block_Size = partition.Block_size, Partition_SystemType = partition.System_type,
            PartitionType = partition.Partition_type, Partition_Name = partition.Name, Partition_Letter = partition.Mount_point, Partition_Actual_size = partition.Actual_size, Partition_Free_size = partition.Free_size, 
            Partition_Total_size = partition.Total_size , Origin_partition_type = partition.Origin_partition_type, Partition_NativeIndex = partition.NativePartitionIndex, IsFullFormat = partition.IsFullFormat };
            return info;
        }
    }
}
