/*
 * Holds a pair of values under fixed property names; the constructor sets both, and both stay
 * writable afterwards.
 */
namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 盘符与其合计大小，如系统备份中按盘符汇总的分区大小
    /// </summary>
    public class TupleModel<T1, T2>
    {
        public TupleModel(T1 driveLetter, T2 totalSize)
        {
            DriveLetter = driveLetter;
            TotalSize = totalSize;
        }

        public T1 DriveLetter { get; set; }

        public T2 TotalSize { get; set; }
    }
}
