// Stand-in for the maker's base library (TS.Base): a thin owner of one child process.
using System;
using System.Diagnostics;

namespace TS.Base
{
    /// <summary>
    ///     Starts one process and lets the caller kill and release it.
    /// </summary>
    public class ProcessEx : IDisposable
    {
        private Process _process;

        /// <summary>
        ///     Starts the process.
        /// </summary>
        public bool Start(ProcessStartInfo startInfo)
        {
            _process = Process.Start(startInfo);
            return _process != null;
        }

        /// <summary>
        ///     Kills the process and its children if it still runs.
        /// </summary>
        public void Kill()
        {
            if (_process != null && !_process.HasExited)
            {
                _process.Kill(true);
            }
        }

        /// <summary>
        ///     Releases the process handle (the process itself is not stopped).
        /// </summary>
        public void Dispose()
        {
            _process?.Dispose();
            _process = null;
        }
    }
}
