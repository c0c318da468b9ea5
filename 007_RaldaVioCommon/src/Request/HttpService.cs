/*
 * Sends HTTP requests for the client. Each public Get, Patch, Put, Delete and Post overload picks
 * a method and forwards to SendAsyncRequest, which first asks Windows whether a connection exists.
 * DoAsyncRequest then checks the request, resolves the timeout and catches failures, and
 * SendRequest builds and sends the message. A missing connection, an invalid request or an
 * exception thrown while sending comes back as a ResponseObject wrapping an Exception. Timeout and
 * Token are static and shared by every call, and RequestInfo reads Token when it builds its
 * Authorization header, so Token must be set before authorized requests are sent.
 */
using System;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using RaldaVio.Helpers;
using RaldaVio.Common.Response;

namespace RaldaVio.Common.Request
{
	public static class HttpService
    {
        /// <summary>
        /// Default timeout in seconds, used when a caller passes a negative timeout; with 60, a
        /// call left at -1 gets an HttpClient timeout of 60 seconds.
        /// </summary>
        public static float Timeout = 60f;
        /// <summary>
        /// Authorization value shared by all requests; RequestInfo.Headers adds it when
        /// IsTokenRequired is set and it is not blank, so changing it affects every later request.
        /// </summary>
        public static string Token = string.Empty;

        /// <summary>
        /// Imports the Windows wininet function, so the connection check works only where that
        /// library can be loaded.
        /// </summary>
        [DllImport("wininet.dll")]
        static extern bool InternetGetConnectedState(out int description, int reservedValue);

        /// <summary>
        /// Returns what wininet reports; the description flags it fills in are read and discarded.
        /// </summary>
        public static bool IsInternetConnectionActive()
        {
            int desc;
            return InternetGetConnectedState(out desc, 0);
        }

        /// <summary>
        /// Overloads without a token pass CancellationToken.None. The caller attributes capture the
        /// call site here and are passed down explicitly, so DebugUtil.Log names the code that
        /// called these methods rather than this class.
        /// </summary>
        public static async Task<ResponseObject> GetAsyncRequest(IRequestInfo requestInfo, float timeout = -1f, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return await SendAsyncRequest(requestInfo, HttpMethod.Get, CancellationToken.None, timeout, caller, file, sourceLineNumber);
        }

        public static async Task<ResponseObject> GetAsyncRequest(IRequestInfo requestInfo, CancellationToken token, float timeout = -1f, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return await SendAsyncRequest(requestInfo, HttpMethod.Get, token, timeout, caller, file, sourceLineNumber);
        }

        public static async Task<ResponseObject> PatchAsyncRequest(IRequestInfo requestInfo, float timeout = -1f, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // .NET Framework has no static HttpMethod for PATCH, so one is built from the method
            // name.
            return await SendAsyncRequest(requestInfo, new HttpMethod("PATCH"), CancellationToken.None, timeout, caller, file, sourceLineNumber);
        }

        public static async Task<ResponseObject> PatchAsyncRequest(IRequestInfo requestInfo, CancellationToken token, float timeout = -1f, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return await SendAsyncRequest(requestInfo, new HttpMethod("PATCH"), token, timeout, caller, file, sourceLineNumber);
        }

        public static async Task<ResponseObject> PutAsyncRequest(IRequestInfo requestInfo, float timeout = -1f, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return await SendAsyncRequest(requestInfo, HttpMethod.Put, CancellationToken.None, timeout, caller, file, sourceLineNumber);
        }

        public static async Task<ResponseObject> PutAsyncRequest(IRequestInfo requestInfo, CancellationToken token, float timeout = -1f, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return await SendAsyncRequest(requestInfo, HttpMethod.Put, token, timeout, caller, file, sourceLineNumber);
        }

        public static async Task<ResponseObject> DeleteAsyncRequest(IRequestInfo requestInfo, float timeout = -1f, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return await SendAsyncRequest(requestInfo, HttpMethod.Delete, CancellationToken.None, timeout, caller, file, sourceLineNumber);
        }

        public static async Task<ResponseObject> DeleteAsyncRequest(IRequestInfo requestInfo, CancellationToken token, float timeout = -1f, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return await SendAsyncRequest(requestInfo, HttpMethod.Delete, token, timeout, caller, file, sourceLineNumber);
        }

        public static async Task<ResponseObject> PostAsyncRequest(IRequestInfo requestInfo, float timeout = -1f, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return await SendAsyncRequest(requestInfo, HttpMethod.Post, CancellationToken.None, timeout, caller, file, sourceLineNumber);
        }

        public static async Task<ResponseObject> PostAsyncRequest(IRequestInfo requestInfo, CancellationToken token, float timeout = -1f, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return await SendAsyncRequest(requestInfo, HttpMethod.Post, token, timeout, caller, file, sourceLineNumber);
        }

        static async Task<ResponseObject> SendAsyncRequest(IRequestInfo requestInfo, HttpMethod method, CancellationToken token, float timeout = -1f, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Runs before validation, so a disconnected machine gets a failed ResponseObject
            // without the request being examined.
            if (!IsInternetConnectionActive())
            {
                return new ResponseObject(new Exception("No Internet connection!"));
            }

            return await DoAsyncRequest(requestInfo, method, token, timeout, caller, file, sourceLineNumber);
        }

        static async Task<ResponseObject> DoAsyncRequest(IRequestInfo requestInfo, HttpMethod method, CancellationToken token, float timeout = -1f, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // For a null request the ?. call yields null, and != true treats that like false, so
            // null requests and blank-URL requests both fail here.
            if (requestInfo?.IsValid() != true)
            {
                // Every part of the summary uses ?., so a null request prints empty fields instead
                // of throwing while the message is built.
                Exception ex = new Exception(string.Format("Failed do async [{0}|{1}|{2}] request", method?.Method, requestInfo?.Headers?.ToList()?.Count, requestInfo?.Content?.Headers?.ContentType));
                DebugUtil.Log(ex, null, true, false, caller, file, sourceLineNumber);

                return new ResponseObject(ex);
            }

            try
            {
                // Any negative value, including the -1 default, falls back to Timeout; zero and
                // positive values are used as given.
                if(timeout < 0)
                {
                    timeout = Timeout;
                }

                return await SendRequest(requestInfo, method, token, timeout);
            }
            catch (Exception e)
            {
                // Exceptions from building or sending, such as a timeout or cancellation, are
                // logged with the same summary and returned wrapped rather than rethrown.
                DebugUtil.Log(e, string.Format("Failed do async [{0}|{1}|{2}] request", method?.Method, requestInfo?.Headers?.ToList()?.Count, requestInfo?.Content?.Headers?.ContentType), false, false, caller, file, sourceLineNumber);

                return new ResponseObject(e);
            }
        }

        static async Task<ResponseObject> SendRequest(IRequestInfo requestInfo, HttpMethod method, CancellationToken token, float timeout)
        {
            // A handler supplied by the request lets the caller control connection settings;
            // without one, HttpClient uses its default handler.
            HttpClientHandler httpClientHandler = requestInfo.Handler;

            // HttpClient.Timeout must be set before the client's first request, and a new client
            // per call, disposed by the using block, allows a different timeout on each call.
            using (var httpClient = httpClientHandler != null ? new HttpClient(httpClientHandler) : new HttpClient())
            {
                httpClient.Timeout = TimeSpan.FromSeconds(timeout);

                using (var request = new HttpRequestMessage(method, requestInfo?.Url))
                {
                    // Checking the count first means Headers, which RequestInfo rebuilds on every
                    // read, is only read when there is something to add.
                    if (requestInfo?.HeadersCount > 0)
                    {
                        foreach (var header in requestInfo?.Headers)
                        {
                            // These go on the request headers, where HttpRequestHeaders.Add
                            // rejects content headers such as Content-Type; the content type
                            // travels with Content instead.
                            request.Headers.Add(header.Key, header.Value);
                        }
                    }

                    if (requestInfo?.Content != null)
                    {
                        request.Content = requestInfo?.Content;
                    }

                    // The inner await yields the HttpResponseMessage, and ToResponseObject turns
                    // it into the ResponseObject that is awaited in turn.
                    return await (await httpClient.SendAsync(request, token))?.ToResponseObject();
                }
            }
        }
    }
}
