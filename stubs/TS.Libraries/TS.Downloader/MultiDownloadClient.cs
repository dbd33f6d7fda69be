// Stand-in for the maker's downloader library (TS.Downloader): downloads one file at a time with
// HttpClient into a folder, reporting progress and completion like WebClient does (events go to the
// synchronization context of the caller of DownloadFileAsync, or to a pool thread without one).
// A failed attempt is retried from the start up to AutoReconnectTimes times.
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TS.Downloader
{
    /// <summary>
    ///     A reusable file download client.
    /// </summary>
    public class MultiDownloadClient
    {
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private readonly object _lock = new object();
        private CancellationTokenSource _cancellation;

        /// <summary>
        ///     Raised when the received percentage changes (0 while the size is unknown).
        /// </summary>
        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;

        /// <summary>
        ///     Raised once a download has ended, with its error if the last attempt failed.
        /// </summary>
        public event AsyncCompletedEventHandler DownloadFileCompleted;

        /// <summary>
        ///     How many times a failed download is tried again.
        /// </summary>
        public int AutoReconnectTimes { get; set; }

        /// <summary>
        ///     Folder of the last download.
        /// </summary>
        public string Folder { get; private set; }

        /// <summary>
        ///     File name of the last download.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        ///     Full path of the last download.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        ///     Caller's value, handed back in the events.
        /// </summary>
        public object UserState { get; set; }

        /// <summary>
        ///     Starts downloading url to folder\fileName and returns at once; a download still
        ///     running is cancelled first.
        /// </summary>
        public void DownloadFileAsync(string url, string folder, string fileName)
        {
            CancellationTokenSource cancellation = new CancellationTokenSource();
            lock (_lock)
            {
                _cancellation?.Cancel();
                _cancellation = cancellation;
                Folder = folder;
                FileName = fileName;
                FilePath = Path.Combine(folder, fileName);
            }

            string filePath = FilePath;
            object userState = UserState;
            int retries = Math.Max(0, AutoReconnectTimes);
            SynchronizationContext context = SynchronizationContext.Current;
            Task.Run(async () =>
            {
                Exception error = null;
                for (int attempt = 0; attempt <= retries; attempt++)
                {
                    try
                    {
                        await DownloadAsync(url, filePath, userState, context, cancellation.Token);
                        error = null;
                        break;
                    }
                    catch (OperationCanceledException) when (cancellation.IsCancellationRequested)
                    {
                        return;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        if (attempt < retries)
                        {
                            try
                            {
                                await Task.Delay(1000, cancellation.Token);
                            }
                            catch (OperationCanceledException)
                            {
                                return;
                            }
                        }
                    }
                }

                Raise(context, cancellation.Token, () =>
                    DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, false, userState)));
            });
        }

        /// <summary>
        ///     Cancels the running download, which then raises no more events; the client stays
        ///     usable.
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                _cancellation?.Cancel();
                _cancellation = null;
            }
        }

        private async Task DownloadAsync(string url, string filePath, object userState, SynchronizationContext context, CancellationToken token)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            string partPath = filePath + ".part";
            using (HttpResponseMessage response = await _httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token))
            {
                response.EnsureSuccessStatusCode();
                long total = response.Content.Headers.ContentLength ?? -1;
                using (Stream source = await response.Content.ReadAsStreamAsync(token))
                using (var target = new FileStream(partPath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    byte[] buffer = new byte[81920];
                    long received = 0;
                    int lastPercent = -1;
                    int read;
                    while ((read = await source.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                    {
                        await target.WriteAsync(buffer, 0, read, token);
                        received += read;
                        int percent = total > 0 ? (int)(received * 100 / total) : 0;
                        if (percent != lastPercent)
                        {
                            lastPercent = percent;
                            Raise(context, token, () => DownloadProgressChanged?.Invoke(this,
                                new DownloadProgressChangedEventArgs(percent, userState)));
                        }
                    }
                }
            }

            token.ThrowIfCancellationRequested();
            File.Move(partPath, filePath, true);
        }

        private static void Raise(SynchronizationContext context, CancellationToken token, Action raise)
        {
            void Run()
            {
                if (!token.IsCancellationRequested)
                {
                    raise();
                }
            }

            if (context != null)
            {
                context.Post(_ => Run(), null);
            }
            else
            {
                Run();
            }
        }
    }
}
