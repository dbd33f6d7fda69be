// Stand-in for the maker's downloader library (TS.Downloader): the shared download client.
namespace TS.Downloader
{
    /// <summary>
    ///     The program-wide download client.
    /// </summary>
    public class SingleDownloadClient : MultiDownloadClient
    {
        private static readonly SingleDownloadClient _instance = new SingleDownloadClient();

        private SingleDownloadClient()
        {
        }

        /// <summary>
        ///     The client.
        /// </summary>
        public static SingleDownloadClient Instance => _instance;
    }
}
