// Stand-in for the maker's updater (reached through TS.Downloader under this name): tells the
// program before an update is installed and the program restarted. The stand-in installs no
// updates, so it never raises the event.
using System;

namespace TS.Downloader
{
    /// <summary>
    ///     Raised just before the updater installs an update and restarts the program.
    /// </summary>
    public delegate void UpdaterInstallWillRelanchEventHandler(object sender, EventArgs args);

    /// <summary>
    ///     The updater singleton.
    /// </summary>
    public class __nf89144206863bc31c0c0e661
    {
        private static readonly __nf89144206863bc31c0c0e661 _instance = new __nf89144206863bc31c0c0e661();

        private __nf89144206863bc31c0c0e661()
        {
        }

        /// <summary>
        ///     The updater.
        /// </summary>
        public static __nf89144206863bc31c0c0e661 Instance()
        {
            return _instance;
        }

        /// <summary>
        ///     Raised just before an update is installed; never raised here.
        /// </summary>
        public event UpdaterInstallWillRelanchEventHandler UpdaterInstallWillRelanchHandler;
    }
}
