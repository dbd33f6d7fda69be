using System.Runtime.InteropServices;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Keeps Windows from going to sleep while the program runs. The state belongs to the thread
    /// that sets it, so PreventSleep and ResotreSleep are called on the UI thread.
    /// </summary>
    public static class SystemSleepManagement
    {
        private const uint ES_CONTINUOUS = 0x80000000;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        /// <summary>
        /// Keeps the system awake until ResotreSleep; with keepDisplayOn the screen stays on too.
        /// </summary>
        public static void PreventSleep(bool keepDisplayOn)
        {
            SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED | (keepDisplayOn ? ES_DISPLAY_REQUIRED : 0));
        }

        /// <summary>
        /// Lets the system sleep again.
        /// </summary>
        public static void ResotreSleep()
        {
            SetThreadExecutionState(ES_CONTINUOUS);
        }
    }
}
