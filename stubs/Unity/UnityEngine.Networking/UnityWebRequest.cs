// Stand-in for the Unity engine: UnityEngine.Networking.UnityWebRequest. The request is real HTTP (HttpClient) on a
// background task; the player loop waits for it at the start of the next frame, so it is seen done on that frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
        private static readonly List<UnityWebRequest> s_InFlight = new List<UnityWebRequest>();

        private readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private UnityWebRequestAsyncOperation m_Operation;
        private Task m_Task;
        private CancellationTokenSource m_Cancel;
        private byte[] m_Received;
        private long m_ReceivedCode;
        private string m_ReceivedError;

        public UnityWebRequest() : this(null, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url) : this(url, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        // Seconds; 0 waits as long as it takes.
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone { get; private set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public ulong downloadedBytes { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        // The body is sent as application/json.
        public static UnityWebRequest Post(string uri, string postData)
        {
            // Unity URL-encodes this string and sends it as application/x-www-form-urlencoded,
            // while this stub sends it unchanged as UTF-8.
            return Post(uri, postData, "application/json");
        }

        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            UploadHandlerRaw upload = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(postData ?? ""));
            upload.contentType = contentType;
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be changed");
            }
            m_Operation = new UnityWebRequestAsyncOperation(this);
            m_Cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            CancellationToken token = m_Cancel.Token;
            m_Task = Task.Run(async () =>
            {
                try
                {
                    HttpRequestMessage message = BuildMessage();
                    using (HttpResponseMessage response = await s_Client.SendAsync(message, token))
                    {
                        m_Received = await response.Content.ReadAsByteArrayAsync(token);
                        m_ReceivedCode = (long)response.StatusCode;
                        foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
                        {
                            m_ResponseHeaders[h.Key] = string.Join(", ", h.Value);
                        }
                        foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
                        {
                            m_ResponseHeaders[h.Key] = string.Join(", ", h.Value);
                        }
                        if (!response.IsSuccessStatusCode)
                        {
                            m_ReceivedError = "HTTP/1.1 " + m_ReceivedCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    m_ReceivedError = timeout > 0 && !m_Aborted ? "Request timeout" : "Request aborted";
                }
                catch (Exception e)
                {
                    m_ReceivedError = "Cannot connect to destination host (" + e.GetBaseException().Message + ")";
                }
            });
            lock (s_InFlight)
            {
                s_InFlight.Add(this);
            }
            return m_Operation;
        }

        private bool m_Aborted;

        public void Abort()
        {
            if (m_Cancel != null && !isDone)
            {
                m_Aborted = true;
                m_Cancel.Cancel();
            }
        }

        public void Dispose()
        {
            // Unity's Dispose also disposes the download and upload handlers by default, while
            // this stub only frees the cancellation source.
            if (m_Cancel != null)
            {
                m_Cancel.Dispose();
                m_Cancel = null;
            }
        }

        private HttpRequestMessage BuildMessage()
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url);
            if (uploadHandler != null && uploadHandler.data != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
                string type = uploadHandler.contentType;
                string header;
                if (m_RequestHeaders.TryGetValue("Content-Type", out header))
                {
                    type = header;
                }
                message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(type ?? "application/octet-stream");
            }
            foreach (KeyValuePair<string, string> h in m_RequestHeaders)
            {
                if (!string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            return message;
        }

        // Called by the player loop at the start of a frame: waits for the requests sent before, then finishes them.
        internal static void CompletePending()
        {
            UnityWebRequest[] requests;
            lock (s_InFlight)
            {
                requests = s_InFlight.ToArray();
                s_InFlight.Clear();
            }
            foreach (UnityWebRequest r in requests)
            {
                // This holds the frame until each request ends, unlike Unity, which never blocks a
                // frame on a request. The wait is the timeout plus 5 s, or 120 s when there is no
                // timeout, so a timeout of 10 waits 15 s. After that the request is aborted, given
                // 5 s more, and finished with whatever it has received.
                if (!r.m_Task.Wait(TimeSpan.FromSeconds(r.timeout > 0 ? r.timeout + 5 : 120)))
                {
                    r.Abort();
                    r.m_Task.Wait(TimeSpan.FromSeconds(5));
                }
                r.Finish();
            }
        }

        private void Finish()
        {
            responseCode = m_ReceivedCode;
            error = m_ReceivedError;
            if (m_Received != null)
            {
                downloadedBytes = (ulong)m_Received.Length;
                if (downloadHandler != null)
                {
                    downloadHandler.Receive(m_Received);
                }
            }
            result = error == null ? Result.Success : (m_ReceivedCode >= 400 ? Result.ProtocolError : Result.ConnectionError);
            isDone = true;
            try
            {
                m_Operation.Complete();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Requests in flight are dropped (Engine.Reset).
        internal static void Reset()
        {
            lock (s_InFlight)
            {
                s_InFlight.Clear();
            }
        }
    }
}
