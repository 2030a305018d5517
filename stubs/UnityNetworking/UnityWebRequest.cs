// Stand-in for UnityEngine.Networking's UnityWebRequest, its async operation and UnityWebRequestTexture. Done for real:
// http(s) with HttpClient on a background task, picked up by a frame hook (the request completes on a frame of the loop);
// file:// URLs and plain paths read from disk. Setting: UNITY_WEB_REDIRECT (a server on this machine, e.g.
// http://127.0.0.1:8123) receives every http(s) request, keeping the original path and query. Unset, or with
// Application.IsOffline, an http(s) request fails as Unity reports an unreachable host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string RedirectVariable = "UNITY_WEB_REDIRECT";

        /// <summary>
        /// Redirects are not followed, so a 3xx answer is what the request reports; Unity follows
        /// up to redirectLimit, which is 32 by default.
        /// </summary>
        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = false, UseCookies = false })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        /// <summary>
        /// SetRequestHeader is absent, so nothing adds to this and no custom header is sent; Unity
        /// sends the headers set with SetRequestHeader.
        /// </summary>
        readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>();
        readonly Transfer m_Transfer = new Transfer();
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        UnityWebRequestAsyncOperation m_Operation;
        Task<Response> m_Task;
        CancellationTokenSource m_Cancel;
        Action m_Hook;
        bool m_IsDone;
        bool m_NetworkError;
        string m_Error;
        long m_ResponseCode;
        internal string m_Reason;

        internal UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
        }

        /// <summary>
        /// Only GET exists here; Unity also has Post, Put, Head and Delete.
        /// </summary>
        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, new DownloadHandlerBuffer());
        }

        public string url { get; set; }

        /// <summary>Seconds before the request is given up (0: no limit).</summary>
        public int timeout { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public bool isDone { get { return m_IsDone; } }
        public bool isNetworkError { get { return m_NetworkError; } }
        public bool isHttpError { get { return !m_NetworkError && m_ResponseCode >= 400; } }
        public string error { get { return m_Error; } }
        public long responseCode { get { return m_ResponseCode; } }

        public float downloadProgress
        {
            get
            {
                if (m_IsDone)
                {
                    return 1f;
                }
                long expected = Interlocked.Read(ref m_Transfer.expected);
                return expected > 0 ? Mathf.Clamp01((float)Interlocked.Read(ref m_Transfer.received) / expected) : 0f;
            }
        }

        internal Dictionary<string, string> ResponseHeaders
        {
            get { return m_ResponseHeaders; }
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; create a new one to send again");
            }
            m_Operation = new UnityWebRequestAsyncOperation(this);
            m_Task = Start();
            m_Hook = Poll;
            FrameLoop.AddFrameHook(m_Hook);
            return m_Operation;
        }

        public void Dispose()
        {
            if (m_Operation != null && !m_IsDone)
            {
                m_Cancel?.Cancel();
                FrameLoop.RemoveFrameHook(m_Hook);
                Finish(Response.Failed("Request aborted"));
            }
            if (downloadHandler != null)
            {
                downloadHandler.Dispose();
            }
        }

        Task<Response> Start()
        {
            string address = url ?? "";
            if (address.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || address.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Uri target = Redirect(address);
                if (target == null)
                {
                    return Task.FromResult(Response.Failed("Cannot resolve destination host"));
                }
                m_Cancel = new CancellationTokenSource();
                if (timeout > 0)
                {
                    m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                }
                Dictionary<string, string> headers = new Dictionary<string, string>(m_RequestHeaders);
                CancellationToken token = m_Cancel.Token;
                Transfer transfer = m_Transfer;
                return Task.Run(() => Fetch(target, headers, transfer, token));
            }
            return Task.FromResult(ReadFile(address));
        }

        /// <summary>The URL the request goes to: the redirect server with the original path and query; null when none may be reached.</summary>
        internal static Uri Redirect(string original)
        {
            string server = Environment.GetEnvironmentVariable(RedirectVariable);
            Uri from;
            Uri to;
            if (Application.IsOffline || string.IsNullOrEmpty(server) || !Uri.TryCreate(original, UriKind.Absolute, out from) || !Uri.TryCreate(server, UriKind.Absolute, out to))
            {
                return null;
            }
            if (!to.IsLoopback)
            {
                Debug.LogWarning(RedirectVariable + " must name a server on this machine; ignored: " + server);
                return null;
            }
            return new Uri(to.GetLeftPart(UriPartial.Authority) + to.AbsolutePath.TrimEnd('/') + from.PathAndQuery);
        }

        static async Task<Response> Fetch(Uri target, Dictionary<string, string> headers, Transfer transfer, CancellationToken token)
        {
            try
            {
                using (HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, target))
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    using (HttpResponseMessage answer = await s_Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token))
                    {
                        Response r = new Response();
                        r.code = (int)answer.StatusCode;
                        r.reason = answer.ReasonPhrase;
                        foreach (KeyValuePair<string, IEnumerable<string>> h in answer.Headers)
                        {
                            r.headers[h.Key] = string.Join(", ", h.Value);
                        }
                        foreach (KeyValuePair<string, IEnumerable<string>> h in answer.Content.Headers)
                        {
                            r.headers[h.Key] = string.Join(", ", h.Value);
                        }
                        Interlocked.Exchange(ref transfer.expected, answer.Content.Headers.ContentLength ?? 0);
                        using (Stream body = await answer.Content.ReadAsStreamAsync(token))
                        using (MemoryStream copy = new MemoryStream())
                        {
                            byte[] buffer = new byte[16384];
                            int n;
                            while ((n = await body.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                            {
                                copy.Write(buffer, 0, n);
                                Interlocked.Add(ref transfer.received, n);
                            }
                            r.data = copy.ToArray();
                        }
                        return r;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                return Response.Failed("Request timeout");
            }
            catch (HttpRequestException e)
            {
                return Response.Failed(e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host");
            }
            catch (Exception)
            {
                return Response.Failed("Unknown Error");
            }
        }

        static Response ReadFile(string address)
        {
            string path = address;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring("file://".Length);
                if (!File.Exists(path) && path.Contains("%"))
                {
                    path = Uri.UnescapeDataString(path);
                }
            }
            if (!File.Exists(path))
            {
                return Response.Failed("Cannot connect to destination host");
            }
            Response r = new Response();
            r.code = 200;
            r.reason = "OK";
            r.data = File.ReadAllBytes(path);
            return r;
        }

        /// <summary>Each frame while the answer is pending lasts up to one step of the loop's clock in real time, as a frame would.</summary>
        void Poll()
        {
            // The wait blocks the frame loop, which Unity never does for a request.
            if (!m_Task.IsCompleted)
            {
                ((IAsyncResult)m_Task).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(FrameLoop.Step));
            }
            if (!m_Task.IsCompleted)
            {
                m_Operation.m_Progress = downloadProgress;
                return;
            }
            FrameLoop.RemoveFrameHook(m_Hook);
            Finish(m_Task.IsFaulted ? Response.Failed("Unknown Error") : m_Task.Result);
        }

        void Finish(Response r)
        {
            m_ResponseCode = r.code;
            m_Reason = r.reason;
            m_ResponseHeaders = r.headers;
            m_NetworkError = r.networkError != null;
            m_Error = r.networkError ?? (r.code >= 400 ? "HTTP/1.1 " + r.code + " " + r.reason : null);
            if (downloadHandler != null)
            {
                downloadHandler.Receive(r.data ?? new byte[0]);
            }
            m_IsDone = true;
            m_Operation.Complete();
        }

        sealed class Transfer
        {
            public long received;
            public long expected;
        }

        sealed class Response
        {
            public long code;
            public string reason;
            public byte[] data;
            public string networkError;
            public readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            public static Response Failed(string error)
            {
                Response r = new Response();
                r.networkError = error;
                return r;
            }
        }
    }

    /// <summary>The operation SendWebRequest returns: a coroutine that yields it waits for the request.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }
    }

    public static class UnityWebRequestTexture
    {

        /// <summary>
        /// Unity also has a GetTexture(uri) overload that makes a readable texture; only this
        /// overload is declared here.
        /// </summary>
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
        {
            return new UnityWebRequest(uri, new DownloadHandlerTexture(!nonReadable));
        }
    }
}
