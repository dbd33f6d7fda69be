// Stand-in for the maker's downloader library (TS.Downloader): the progress of a download.
using System.ComponentModel;

namespace TS.Downloader
{
    /// <summary>
    ///     Download progress; ProgressPercentage is 0..100.
    /// </summary>
    public class DownloadProgressChangedEventArgs : ProgressChangedEventArgs
    {
        internal DownloadProgressChangedEventArgs(int progressPercentage, object userState)
            : base(progressPercentage, userState)
        {
        }
    }
}
