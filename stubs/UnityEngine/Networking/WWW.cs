// Stand-in for Unity's WWW and WWWForm, fetching for real:
// - file:// URLs and plain paths read the file at once (done when constructed);
// - http(s) URLs to this machine (127.0.0.1, localhost, ::1) go through HttpClient on a background
//   task; isDone turns true when it ends (callers may poll it or yield the WWW in a coroutine);
// - any other host is never contacted: the request ends with a "Cannot resolve destination host" error.
// As in Unity, error is null on success and "<code> <reason>" for an HTTP error status.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>One fetch: a file read at once, or an HTTP request on a background task.</summary>
    internal sealed class WebFetch
    {
        private static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AutomaticDecompression = DecompressionMethods.All })
        {
            Timeout = Timeout.InfiniteTimeSpan,
        };

        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private volatile bool m_Done;
        private long m_Received;
        private long m_Total = -1;

        public byte[] Data = new byte[0];
        public string Error;

        public bool Done { get { return m_Done; } }

        public float Progress
        {
            get
            {
                if (m_Done) return 1f;
                long total = Interlocked.Read(ref m_Total);
                return total > 0 ? Math.Min(0.99f, (float)Interlocked.Read(ref m_Received) / total) : 0f;
            }
        }

        public WebFetch(string url, string method, byte[] body, IDictionary<string, string> headers)
        {
            url = url ?? string.Empty;
            int scheme = url.IndexOf("://", StringComparison.Ordinal);
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) Finish("Malformed URL");
                else if (!uri.IsLoopback) Finish("Cannot resolve destination host");
                else Task.Run(() => Http(uri, method, body, headers));
            }
            else if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || scheme < 0)
            {
                ReadFile(scheme < 0 ? url : FilePath(url));
            }
            else
            {
                Finish("Unsupported protocol");
            }
        }

        private static string FilePath(string url)
        {
            string p = Uri.UnescapeDataString(url.Substring("file://".Length));
            if (p.StartsWith("localhost/", StringComparison.OrdinalIgnoreCase)) p = p.Substring("localhost".Length);
            // "file:///C:/x" on Windows
            if (p.Length > 2 && p[0] == '/' && p[2] == ':') p = p.Substring(1);
            return p;
        }

        private void ReadFile(string path)
        {
            try
            {
                Data = File.ReadAllBytes(path);
                Finish(null);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                Finish("Couldn't open file " + path);
            }
        }

        private async Task Http(Uri uri, string method, byte[] body, IDictionary<string, string> headers)
        {
            try
            {
                using (HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), uri))
                {
                    if (body != null) req.Content = new ByteArrayContent(body);
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> h in headers)
                        {
                            if (req.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                            if (req.Content == null) req.Content = new ByteArrayContent(new byte[0]);
                            req.Content.Headers.Remove(h.Key);
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    using (HttpResponseMessage resp = await s_Client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token).ConfigureAwait(false))
                    {
                        if (resp.Content.Headers.ContentLength.HasValue) Interlocked.Exchange(ref m_Total, resp.Content.Headers.ContentLength.Value);
                        using (Stream s = await resp.Content.ReadAsStreamAsync(m_Cancel.Token).ConfigureAwait(false))
                        using (MemoryStream ms = new MemoryStream())
                        {
                            byte[] buffer = new byte[81920];
                            int n;
                            while ((n = await s.ReadAsync(buffer, 0, buffer.Length, m_Cancel.Token).ConfigureAwait(false)) > 0)
                            {
                                ms.Write(buffer, 0, n);
                                Interlocked.Add(ref m_Received, n);
                            }
                            Data = ms.ToArray();
                        }
                        Finish(resp.IsSuccessStatusCode ? null : (int)resp.StatusCode + " " + resp.ReasonPhrase);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Finish("Request aborted");
            }
            catch (HttpRequestException e)
            {
                Finish("Cannot connect to destination host: " + e.Message);
            }
            catch (Exception e)
            {
                Finish("Failed to receive data: " + e.Message);
            }
        }

        private void Finish(string error)
        {
            if (m_Done) return;
            Error = error;
            m_Done = true;
        }

        public void Abort()
        {
            if (m_Done) return;
            m_Cancel.Cancel();
            Finish("Request aborted");
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly WebFetch m_Fetch;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            m_Fetch = new WebFetch(url, postData != null ? "POST" : "GET", postData, headers);
        }

        public string url { get; private set; }
        public bool isDone { get { return m_Fetch.Done; } }
        public float progress { get { return m_Fetch.Progress; } }
        public override bool keepWaiting { get { return !isDone; } }

        public string error { get { return isDone ? m_Fetch.Error : null; } }

        public byte[] bytes { get { return isDone ? m_Fetch.Data : new byte[0]; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public void Dispose()
        {
            m_Fetch.Abort();
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        /// <summary>The fields URL-encoded, as application/x-www-form-urlencoded.</summary>
        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in m_Fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
