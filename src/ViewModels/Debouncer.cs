/*
 * Runs an action only after a set interval passes with no newer call; each call replaces the
 * pending timer, so only the last action runs.
 */
using System;
using System.Threading;

namespace WindowsPartitionManager.ViewModels
{
    public class Debouncer : IDisposable
    {
        private readonly TimeSpan _interval;
        private Timer _timer;
        private long _pendingRequests = 0;

        public Debouncer(TimeSpan interval)
        {
            _interval = interval;
        }

        public void Debounce(Action action)
        {
            Interlocked.Exchange(ref _pendingRequests, 1);
            _timer?.Dispose();
            // Infinite period makes a one-shot timer; its callback runs on a thread-pool thread.
            _timer = new Timer(_ =>
            {
                // Clears the flag to 0 and acts only if it was 1.
                if (Interlocked.CompareExchange(ref _pendingRequests, 0, 1) == 1)
                {
                    action();
                }
            }, null, _interval, Timeout.InfiniteTimeSpan);
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }
    }
}
