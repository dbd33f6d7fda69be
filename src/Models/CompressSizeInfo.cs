/*
 * Pairs a volume identifier string with a compressed size stored as a long.
 */
namespace WindowsPartitionManager.Models
{
    public class CompressSizeInfo
    {
        public string Volume_id { get; set; }
        public long Compress_size { get; set; }
    }
}
