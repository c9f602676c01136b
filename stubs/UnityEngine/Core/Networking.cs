// Stand-in for Unity's UnityEngine.Networking (headless): UnityWebRequest really fetches over HTTP (HttpClient) and finishes on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress = 0,
            Success = 1,
            ConnectionError = 2,
            ProtocolError = 3,
            DataProcessingError = 4
        }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbCREATE = "CREATE";
        public const string kHttpVerbDELETE = "DELETE";

        /// <summary>
        /// Redirects are followed by HttpClient's own handler, so redirectLimit below is stored but
        /// never read, unlike Unity, which stops after that many redirects.
        /// </summary>
        private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>();
        private Dictionary<string, string> m_ResponseHeaders;
        private CancellationTokenSource m_Cancel;
        private UnityWebRequestAsyncOperation m_Operation;
        private bool m_Disposed;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(Uri uri) { url = uri.ToString(); }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(Uri uri, string method) : this(uri.ToString(), method) { }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri { get { return new Uri(url); } set { url = value.ToString(); } }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        /// <summary>
        /// certificateHandler, useHttpContinue and chunkedTransfer are only stored in this stub;
        /// HTTPS certificates are checked by HttpClient's defaults, not by the handler's
        /// ValidateCertificate as in Unity.
        /// </summary>
        public CertificateHandler certificateHandler { get; set; }
        public int timeout { get; set; }
        public int redirectLimit { get; set; } = 32;
        public bool useHttpContinue { get; set; } = true;
        public bool chunkedTransfer { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;

        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }
        public bool isModifiable => m_Operation == null;
        /// <summary>
        /// Both progress values read -1 before sending, 0 while in flight and 1 when done, never a
        /// fraction between, unlike Unity, which reports partial progress.
        /// </summary>
        public float downloadProgress => isDone ? 1f : m_Operation == null ? -1f : 0f;
        public float uploadProgress => isDone ? 1f : m_Operation == null ? -1f : 0f;
        public ulong downloadedBytes { get; private set; }
        public ulong uploadedBytes { get; private set; }

        [Obsolete("UnityWebRequest.isNetworkError is deprecated. Use (UnityWebRequest.result == UnityWebRequest.Result.ConnectionError) instead.")]
        public bool isNetworkError => result == Result.ConnectionError;

        [Obsolete("UnityWebRequest.isHttpError is deprecated. Use (UnityWebRequest.result == UnityWebRequest.Result.ProtocolError) instead.")]
        public bool isHttpError => result == Result.ProtocolError;

        public void SetRequestHeader(string name, string value)
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify headers");
            m_RequestHeaders[name] = value;
        }

        public string GetRequestHeader(string name) => m_RequestHeaders.TryGetValue(name, out string v) ? v : null;

        public string GetResponseHeader(string name)
        {
            if (m_ResponseHeaders == null) return null;
            foreach (KeyValuePair<string, string> h in m_ResponseHeaders)
            {
                if (string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)) return h.Value;
            }
            return null;
        }

        public Dictionary<string, string> GetResponseHeaders() => m_ResponseHeaders;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
            m_Operation = new UnityWebRequestAsyncOperation(this);
            Task<Response> task = Fetch();
            Engine.AddFrameTask(() =>
            {
                if (!task.IsCompleted) return false;
                Finish(task.IsFaulted ? new Response { Error = "Generic/unknown HTTP error", Result = Result.ConnectionError } : task.Result);
                return true;
            });
            return m_Operation;
        }

        [Obsolete("Use SendWebRequest.")]
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public void Abort()
        {
            if (isDone) return;
            m_Cancel?.Cancel();
        }

        public void Dispose()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            m_Cancel?.Cancel();
            // disposeCertificateHandlerOnDispose is not acted on here, unlike Unity, which also
            // disposes certificateHandler when that flag is true.
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }

        private sealed class Response
        {
            public Result Result;
            public string Error;
            public long Code;
            public byte[] Body;
            public Dictionary<string, string> Headers;
        }

        private async Task<Response> Fetch()
        {
            Uri target;
            // Only http and https URLs are fetched here; file URLs, which Unity reads, end as a
            // ConnectionError with this message.
            if (!Uri.TryCreate(url, UriKind.Absolute, out target) || (target.Scheme != "http" && target.Scheme != "https"))
            {
                return new Response { Result = Result.ConnectionError, Error = "Cannot resolve destination host" };
            }
            // This gate exists only in this stub: unless Engine.AllowRemoteHosts is set, any
            // non-loopback host fails as if unresolvable, which Unity does not do.
            if (!Engine.AllowRemoteHosts && !target.IsLoopback)
            {
                return new Response { Result = Result.ConnectionError, Error = "Cannot resolve destination host" };
            }
            m_Cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            try
            {
                using (HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), target))
                {
                    string contentType = null;
                    foreach (KeyValuePair<string, string> h in m_RequestHeaders)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                        else msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    if (uploadHandler != null && uploadHandler.data != null)
                    {
                        ByteArrayContent content = new ByteArrayContent(uploadHandler.data);
                        string ct = contentType ?? uploadHandler.contentType ?? "application/octet-stream";
                        content.Headers.TryAddWithoutValidation("Content-Type", ct);
                        msg.Content = content;
                        // uploadedBytes is set to the full body size before the request goes out,
                        // rather than counted as bytes are sent, as in Unity.
                        uploadedBytes = (ulong)uploadHandler.data.Length;
                    }
                    using (HttpResponseMessage resp = await s_Client.SendAsync(msg, m_Cancel.Token).ConfigureAwait(false))
                    {
                        byte[] body = await resp.Content.ReadAsByteArrayAsync(m_Cancel.Token).ConfigureAwait(false);
                        Dictionary<string, string> headers = new Dictionary<string, string>();
                        foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers.Concat(resp.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                        int code = (int)resp.StatusCode;
                        Response r = new Response { Code = code, Body = body, Headers = headers, Result = Result.Success };
                        if (code >= 400)
                        {
                            r.Result = Result.ProtocolError;
                            r.Error = "HTTP/1.1 " + code + " " + resp.ReasonPhrase;
                        }
                        return r;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                return new Response { Result = Result.ConnectionError, Error = m_Disposed ? "Request aborted" : timeout > 0 ? "Request timeout" : "Request aborted" };
            }
            catch (HttpRequestException)
            {
                return new Response { Result = Result.ConnectionError, Error = "Cannot connect to destination host" };
            }
        }

        private void Finish(Response r)
        {
            responseCode = r.Code;
            m_ResponseHeaders = r.Headers;
            error = r.Error;
            result = r.Result;
            if (r.Body != null)
            {
                downloadedBytes = (ulong)r.Body.Length;
                if (downloadHandler != null)
                {
                    try
                    {
                        // The whole body reaches the handler once, after the response has fully
                        // arrived, whereas Unity feeds handlers as data streams in.
                        downloadHandler.Receive(r.Body);
                    }
                    catch (Exception e)
                    {
                        // an HTTP error status stays a protocol error: its body is not the asked-for data
                        if (result != Result.ProtocolError)
                        {
                            result = Result.DataProcessingError;
                            error = e.Message;
                        }
                    }
                }
            }
            isDone = true;
            m_Operation.Complete();
        }

        // ---- factories ----

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Get(Uri uri) => Get(uri.ToString());
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);

        public static UnityWebRequest Post(string uri, string postData)
        {
            byte[] data = Encoding.UTF8.GetBytes(EscapeFormString(postData ?? ""));
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(data) { contentType = "application/x-www-form-urlencoded" });
        }

        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            byte[] data = Encoding.UTF8.GetBytes(postData ?? "");
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(data) { contentType = contentType });
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (formData != null)
            {
                r.uploadHandler = new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] };
            }
            return r;
        }

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> f in formFields) form.AddField(f.Key, f.Value);
            return Post(uri, form);
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));

        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));

        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString((s ?? "").Replace('+', ' '));

        // Unity escapes the string body of Post(uri, string) as form data.
        private static string EscapeFormString(string s) => Uri.EscapeDataString(s).Replace("%20", "+").Replace("%3D", "=").Replace("%26", "&");
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; }
    }

    public class CertificateHandler : IDisposable
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => true;
        public void Dispose() { }
    }

    public abstract class DownloadHandler : IDisposable
    {
        private byte[] m_Data;

        public bool isDone { get; private set; }
        public string error { get; protected set; }
        public byte[] data => GetData();
        public string text => GetText();

        protected virtual byte[] GetData() => m_Data;

        protected virtual string GetText()
        {
            byte[] d = GetData();
            return d == null ? null : Encoding.UTF8.GetString(d);
        }

        internal void Receive(byte[] bytes)
        {
            m_Data = bytes;
            ReceiveContent(bytes);
            isDone = true;
        }

        // Lets special handlers decode what arrived.
        internal virtual void ReceiveContent(byte[] bytes) { }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text;
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D m_Texture;

        public DownloadHandlerTexture() { }
        /// <summary>
        /// The readable flag is ignored here, unlike Unity, where passing false leaves the
        /// texture's pixel data inaccessible to scripts.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }

        public Texture2D texture => m_Texture;

        internal override void ReceiveContent(byte[] bytes)
        {
            if (!ImageSize.TryRead(bytes, out int w, out int h))
            {
                throw new InvalidOperationException("Failed to decode texture data");
            }
            m_Texture = new Texture2D(w, h);
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (!(www.downloadHandler is DownloadHandlerTexture handler))
            {
                throw new InvalidOperationException("Cannot get content from an unsupported DownloadHandler");
            }
            return handler.m_Texture;
        }
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        /// <summary>
        /// Fixed at 1 in this stub whatever the request's state; Unity reports the share uploaded
        /// so far.
        /// </summary>
        public float progress => 1f;
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);

        public static UnityWebRequest GetTexture(string uri, bool nonReadable) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
    }

    // Reads the pixel size from PNG, JPEG, GIF or BMP bytes (the stand-in texture holds only its size).
    internal static class ImageSize
    {
        public static bool TryRead(byte[] b, out int width, out int height)
        {
            width = height = 0;
            if (b == null || b.Length < 24) return false;
            if (b[0] == 0x89 && b[1] == 0x50 && b[2] == 0x4E && b[3] == 0x47)
            {
                width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return width > 0 && height > 0;
            }
            if (b[0] == (byte)'G' && b[1] == (byte)'I' && b[2] == (byte)'F')
            {
                width = b[6] | (b[7] << 8);
                height = b[8] | (b[9] << 8);
                return width > 0 && height > 0;
            }
            if (b[0] == (byte)'B' && b[1] == (byte)'M')
            {
                width = BitConverter.ToInt32(b, 18);
                height = Math.Abs(BitConverter.ToInt32(b, 22));
                return width > 0 && height > 0;
            }
            if (b[0] == 0xFF && b[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < b.Length)
                {
                    if (b[i] != 0xFF) { i++; continue; }
                    byte marker = b[i + 1];
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                    int len = (b[i + 2] << 8) | b[i + 3];
                    bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (sof)
                    {
                        height = (b[i + 5] << 8) | b[i + 6];
                        width = (b[i + 7] << 8) | b[i + 8];
                        return width > 0 && height > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }
}
