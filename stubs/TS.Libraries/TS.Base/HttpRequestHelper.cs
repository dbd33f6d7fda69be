// Stand-in for the maker's base library (TS.Base): a plain HTTP POST with HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using NLog;

namespace TS.Base
{
    /// <summary>
    ///     The answer of a request: the body the server sent back.
    /// </summary>
    public class HttpResponseResult
    {
        internal HttpResponseResult(string content)
        {
            Content = content;
        }

        /// <summary>
        ///     Response body as text.
        /// </summary>
        public string Content { get; }
    }

    /// <summary>
    ///     Sends HTTP requests synchronously (callers run it off the UI thread).
    /// </summary>
    public class HttpRequestHelper
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        ///     POSTs body (UTF-8) to url with the given headers and returns the server's answer,
        ///     whatever its status; null when no answer came (network error or timeout).
        /// </summary>
        /// <param name="url">Address to post to, given by the caller.</param>
        /// <param name="body">Request body.</param>
        /// <param name="headers">Request headers; Content-Type sets the body's type.</param>
        /// <param name="connectTimeout">Milliseconds allowed to connect.</param>
        /// <param name="timeout">Milliseconds allowed for the whole request.</param>
        public HttpResponseResult Post(string url, string body, Dictionary<string, string> headers, uint connectTimeout, uint timeout)
        {
            try
            {
                using (var handler = new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromMilliseconds(connectTimeout) })
                using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(timeout) })
                using (var request = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    request.Content = new StringContent(body ?? string.Empty, Encoding.UTF8);
                    if (headers != null)
                    {
                        foreach (var header in headers)
                        {
                            if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                            {
                                request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                            }
                            else if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                            {
                                request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                            }
                        }
                    }

                    using (HttpResponseMessage response = client.Send(request, CancellationToken.None))
                    using (var reader = new StreamReader(response.Content.ReadAsStream(), Encoding.UTF8))
                    {
                        return new HttpResponseResult(reader.ReadToEnd());
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"POST {url} failed");
                return null;
            }
        }
    }
}
