// Stand-in for UnityEngine.Networking: UnityWebRequest sends real HTTP through HttpClient; WWWForm builds multipart bodies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE", kHttpVerbHEAD = "HEAD";
        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        CancellationTokenSource cancel;

        public string url { get; set; }
        public Uri uri { get => new Uri(url); set => url = value.ToString(); }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public bool useHttpContinue { get; set; } = true;
        /// <summary>
        /// redirectLimit is never read in this stub, so redirects follow HttpClient's own handling,
        /// while Unity stops after this many redirects.
        /// </summary>
        public int redirectLimit { get; set; } = 32;
        public bool chunkedTransfer { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public CertificateHandler certificateHandler { get; set; }
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; internal set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public float uploadProgress { get; private set; }
        public float downloadProgress { get; private set; }
        public ulong uploadedBytes { get; private set; }
        public ulong downloadedBytes { get; private set; }
        Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Put(string uri, byte[] body) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(body));
        public static UnityWebRequest Put(string uri, string body) => Put(uri, Encoding.UTF8.GetBytes(body));
        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(form.data) { contentType = form.headers["Content-Type"] });
            return r;
        }
        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = contentType });
            return r;
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var form = new WWWForm();
            foreach (var f in formFields) form.AddField(f.Key, f.Value);
            return Post(uri, form);
        }
        public static UnityWebRequest PostWwwForm(string uri, string form) => Post(uri, form, "application/x-www-form-urlencoded");
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s ?? "");

        public void SetRequestHeader(string name, string value) => headers[name] = value;
        public string GetRequestHeader(string name) => headers.TryGetValue(name, out var v) ? v : null;
        public string GetResponseHeader(string name) => responseHeaders.TryGetValue(name, out var v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;
        public void Abort() => cancel?.Cancel();

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation(this);
            cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            Task.Run(() => Send(op));
            return op;
        }

        async Task Send(UnityWebRequestAsyncOperation op)
        {
            try
            {
                using (var message = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    var body = uploadHandler?.GetBody();
                    if (body != null)
                    {
                        message.Content = new ByteArrayContent(body);
                        var type = headers.TryGetValue("Content-Type", out var ct) ? ct : uploadHandler.contentType;
                        if (!string.IsNullOrEmpty(type)) message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(type);
                    }
                    message.Headers.ExpectContinue = useHttpContinue && body != null;
                    foreach (var h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                        if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
                            message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    // Upload progress jumps from 0.5 to 1, and download progress goes straight to
                    // 1 once the whole body has arrived in one piece, while Unity reports progress
                    // as the bytes move.
                    uploadProgress = body == null ? 1 : 0.5f;
                    using (var response = await client.SendAsync(message, cancel.Token).ConfigureAwait(false))
                    {
                        uploadProgress = 1;
                        uploadedBytes = (ulong)(body?.Length ?? 0);
                        responseCode = (long)response.StatusCode;
                        foreach (var h in response.Headers) responseHeaders[h.Key] = string.Join(",", h.Value);
                        foreach (var h in response.Content.Headers) responseHeaders[h.Key] = string.Join(",", h.Value);
                        var data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        downloadedBytes = (ulong)data.Length;
                        downloadProgress = 1;
                        downloadHandler?.ReceiveData(data);
                        if (response.IsSuccessStatusCode) result = Result.Success;
                        else { result = Result.ProtocolError; error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}"; }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                result = Result.ConnectionError;
                error = timeout > 0 ? "Request timeout" : "Request aborted";
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = (e.InnerException ?? e).Message;
            }
            op.Finish();
        }

        /// <summary>
        /// certificateHandler is never consulted when sending and never disposed here, so
        /// disposeCertificateHandlerOnDispose has no effect, while Unity calls ValidateCertificate
        /// on HTTPS connections and disposes the handler when that flag is true.
        /// </summary>
        public void Dispose()
        {
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            cancel?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        internal void Finish()
        {
            progress = 1;
            // As in the engine, a request turns done on the main thread's next frame, never while its sender still runs.
            MainThread.Post(() => { webRequest.isDone = true; Complete(); });
        }
        public override bool isDone { get => webRequest.isDone; protected internal set { } }
    }

    public abstract class DownloadHandler : IDisposable
    {
        protected byte[] received = new byte[0];
        public byte[] data => received;
        public string text => received == null ? null : Encoding.UTF8.GetString(received);
        public bool isDone { get; private set; }
        public string error { get; protected set; }
        internal virtual void ReceiveData(byte[] bytes) { received = bytes; isDone = true; }
        public virtual void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public bool removeFileOnAbort { get; set; }
        public DownloadHandlerFile(string path) { this.path = path; }
        internal override void ReceiveData(byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllBytes(path, bytes);
            base.ReceiveData(bytes);
        }
    }

    public abstract class UploadHandler : IDisposable
    {
        public string contentType { get; set; }
        public byte[] data => GetBody();
        internal abstract byte[] GetBody();
        public virtual void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler
    {
        readonly byte[] body;
        public UploadHandlerRaw(byte[] data) { body = data; }
        internal override byte[] GetBody() => body;
    }
    public sealed class UploadHandlerFile : UploadHandler
    {
        readonly string path;
        public UploadHandlerFile(string filePath) { path = filePath; contentType = "application/octet-stream"; }
        internal override byte[] GetBody() => File.ReadAllBytes(path);
    }

    public class CertificateHandler : IDisposable
    {
        protected internal virtual bool ValidateCertificate(byte[] certificateData) => true;
        public void Dispose() { }
    }
}

namespace UnityEngine
{
    /// <summary>A multipart/form-data body, as Unity's WWWForm builds it.</summary>
    public class WWWForm
    {
        readonly string boundary = "----unity" + Guid.NewGuid().ToString("N");
        readonly MemoryStream body = new MemoryStream();

        /// <summary>
        /// Content-Type is always multipart/form-data in this stub, even for a form with only text
        /// fields, while Unity's WWWForm sends such a form as application/x-www-form-urlencoded and
        /// switches to multipart only once binary data is added.
        /// </summary>
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "multipart/form-data; boundary=" + boundary };

        public void AddField(string fieldName, string value) => AddPart(fieldName, null, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream");
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, "application/octet-stream");
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => AddPart(fieldName, fileName ?? "file.dat", mimeType ?? "application/octet-stream", contents ?? new byte[0]);

        void AddPart(string name, string fileName, string type, byte[] content)
        {
            var head = new StringBuilder();
            head.Append("--").Append(boundary).Append("\r\n");
            head.Append("Content-Disposition: form-data; name=\"").Append(name).Append('"');
            if (fileName != null) head.Append("; filename=\"").Append(fileName).Append('"');
            head.Append("\r\nContent-Type: ").Append(type).Append("\r\n\r\n");
            var h = Encoding.UTF8.GetBytes(head.ToString());
            body.Write(h, 0, h.Length);
            body.Write(content, 0, content.Length);
            body.Write(new byte[] { 13, 10 }, 0, 2);
        }

        public byte[] data
        {
            get
            {
                var end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
                var all = new byte[body.Length + end.Length];
                Array.Copy(body.ToArray(), all, body.Length);
                Array.Copy(end, 0, all, body.Length, end.Length);
                return all;
            }
        }
    }
}
