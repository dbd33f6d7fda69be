// Stand-in for the maker's TS.MvvmLight library: runs actions on the UI thread.
using System;
using System.Windows.Threading;

namespace TS.MvvmLight.Threading
{
    /// <summary>
    ///     Holds the UI dispatcher; without one (before Initialize, or off a UI thread) actions run in place.
    /// </summary>
    public static class DispatcherHelper
    {
        public static Dispatcher UIDispatcher { get; private set; }

        public static void Initialize()
        {
            UIDispatcher = Dispatcher.CurrentDispatcher;
        }

        public static void SyncRunOnUI(Action action)
        {
            if (UIDispatcher == null || UIDispatcher.CheckAccess())
            {
                action();
                return;
            }

            UIDispatcher.Invoke(action);
        }

        public static void AsyncRunOnUI(Action action)
        {
            if (UIDispatcher == null)
            {
                action();
                return;
            }

            UIDispatcher.BeginInvoke(action);
        }
    }
}
