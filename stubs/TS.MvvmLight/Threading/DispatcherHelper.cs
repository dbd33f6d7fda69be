// Stand-in for the maker's TS.MvvmLight library: runs actions on the UI thread.
using System;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace TS.MvvmLight.Threading
{
    /// <summary>
    ///     Holds the UI dispatcher; without one (before Initialize) actions run in place. The dispatcher is
    ///     touched only in the methods marked NoInlining, so callers run where WPF is not loaded.
    /// </summary>
    public static class DispatcherHelper
    {
        private static object _uiDispatcher;

        /// <summary>
        ///     Takes the dispatcher of the calling (UI) thread.
        /// </summary>
        public static void Initialize()
        {
            _uiDispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        ///     Runs the action on the UI thread and waits for it.
        /// </summary>
        public static void SyncRunOnUI(Action action)
        {
            if (_uiDispatcher == null)
            {
                action();
                return;
            }

            Invoke(action);
        }

        /// <summary>
        ///     Queues the action on the UI thread and returns at once.
        /// </summary>
        public static void AsyncRunOnUI(Action action)
        {
            if (_uiDispatcher == null)
            {
                action();
                return;
            }

            BeginInvoke(action);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Invoke(Action action)
        {
            var dispatcher = (Dispatcher)_uiDispatcher;
            if (dispatcher.CheckAccess())
            {
                action();
                return;
            }

            dispatcher.Invoke(action);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void BeginInvoke(Action action)
        {
            ((Dispatcher)_uiDispatcher).BeginInvoke(action);
        }
    }
}
