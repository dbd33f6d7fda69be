/*
 * Plain data shapes exchanged with the scan service and its permission endpoint: AIScanInfo is
 * serialized into the scan process's config file, AIScanConfig is the body of the permission
 * request, and AIScanReturn<AIScanStatus> is the parsed reply whose Data.Allowed becomes the
 * permission result.
 */
namespace WindowsPartitionManager.Helper
{
    public class AIScanInfo
    {
        public string log_folder { get; set; }
        public int task_id { get; set; }
        public int disk_index { get; set; }
        public int disk_offset { get; set; }
        public long total_size { get; set; }

        public int file_system { get; set; }

        /// <summary>
        /// 0 is normal，1 is bitLocker
        /// </summary>
        public int device_type { get; set; }
        /// <summary>
        /// StartAIScan never sets this, so the written config always carries this default of true.
        /// </summary>
        public bool interface_type { get; set; } = true;
    }

    public class AIScanConfig
    {
        public string Version { set; get; }
        public string Country { set; get; }
        public string Language { set; get; }
        public string Site { set; get; }
        public string Platform { set; get; }
    }

    public class AIScanReturn<T>
    {
        public int Code { set; get; }
        public string Message { set; get; }
        public T Data { set; get; }
    }

    public class AIScanStatus
    {
        public bool Allowed { set; get; }
    }
}
