/*
 * Sends the creator kit's web requests and hands each reply to a caller-supplied callback as a
 * ResponseObject. Sign-in, content, privacy and notification calls are thin wrappers. They pick a
 * url, a token and header pairs, then pass them to one of three builders: a UnityWebRequest POST,
 * a UnityWebRequest GET, or an HttpClient request. Each builder first goes through
 * CheckConnection, which runs the request only when Unity reports the network as reachable. Errors
 * raised while a request is built or sent come back through the same callback, wrapped in a
 * ResponseObject. Two async methods work apart from this path: one sends a form while reporting
 * upload progress, and one streams a download to disk while reporting progress.
 */
namespace RaldaVio.SDK.Managers
{
    using RaldaVio.Common.Response;
    using RaldaVio.Helpers;
    using RaldaVio.SDK.Controllers;
    using RaldaVio.User.Authentication;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using UnityEngine;
    using UnityEngine.Networking;
    using static UnityEngine.Networking.UnityWebRequest;
    using static System.IO.File;
    using static RaldaVio.Common.Response.ResponseObjectExtension;
    /// <summary>
    /// All members are static and the class holds no state of its own. The only shared value is
    /// DataController.Token, which each wrapper reads when it is called, so a token change affects
    /// only requests started after it.
    /// </summary>
    public class NetworkManager
    {
        /// <summary>
        /// Counted in seconds, as UnityWebRequest.timeout expects, and applied only to requests
        /// built by CreatePostRequest and CreateGetRequest.
        /// </summary>
        private const int TIMEOUT_KEYWORD = 60;

        private const int UPLOAD_TIMEOUT_KEYWORD = 3600;

        private const string AUTHORIZATION_KEYWORD = "Authorization";

        private const string CONNECTION_PROBLEM_KEYWORD = "Internet connection problem";


        /// <summary>
        /// The id pair goes in the queries argument of CreateDeleteRequest, not its headers, so it
        /// is added to the url as text: with id 42 the url becomes url + "id42". The url must
        /// already end with whatever should come before that text.
        /// </summary>
        public static void TryDeleteBundle(string url, int id, Action<ResponseObject> requestCompleted)
        {
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("id", id.ToString())
            };
            CreateDeleteRequest(url, requestCompleted, null, new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(AUTHORIZATION_KEYWORD, DataController.Token)
            }, headers);
        }

        /// <summary>
        /// The ids go in a serialized JSON body, which CreateDeleteRequest sends as
        /// application/json; the header list carries only the authorization.
        /// </summary>
        public static void TryDeleteBundleByRange(string url, List<int> range, Action<ResponseObject> requestCompleted)
        {
            CreateDeleteRequest(url, requestCompleted, SerializeHelper.SerializeObject(range),
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(AUTHORIZATION_KEYWORD, DataController.Token)
                });
        }

        /// <summary>
        /// The caller's token is used here instead of DataController.Token, so this call can sign
        /// in before DataController holds one.
        /// </summary>
        public static void TryLoginByToken(string url, Action<ResponseObject> requestCompleted, string token)
        {
            CreateGetRequest(url, requestCompleted, token,
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("Content-Type", "application/json")
                });
        }

        /// <summary>
        /// Sends only the url and the current token, with no payload built here.
        /// </summary>
        public static void TrySwitchPrivacy(string url, Action<ResponseObject> requestCompleted)
        {
            CreatePostRequest(url, requestCompleted, DataController.Token, null,
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("Content-Type", "application/json")
                });
        }

        public static void TryLoadBundlePreview(string url, Action<ResponseObject> requestCompleted)
        {
            CreateGetRequest(url, requestCompleted, DataController.Token);
        }

        /// <summary>
        /// No Authorization header is sent; CreatePostRequest serializes the login model into the
        /// body.
        /// </summary>
        public static void TryLogin(string url, Action<ResponseObject> requestCompleted, LoginModel loginModel)
        {
            CreatePostRequest(url, requestCompleted, null, loginModel,
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("Content-Type", "application/json")
                });
        }

        public static void TryLoginTwoFA(string url, Action<ResponseObject> requestCompleted,
            TwoFactorLoginModel twoFAModel)
        {
            CreatePostRequest(url, requestCompleted, null, twoFAModel,
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("Content-Type", "application/json")
                });
        }

        /// <summary>
        /// Query pairs are added to the url as key + value with no separator. A string body is sent
        /// unchanged; any other body is serialized by SerializeHelper. The resulting text replaces
        /// the form-encoded payload as raw UTF-8 bytes.
        /// </summary>
        public static void CreatePostRequest(string requestUrl, Action<ResponseObject> requestCompleted,
            string token = null, object body = null, List<KeyValuePair<string, string>> headers = null,
            List<KeyValuePair<string, string>> queries = null)
        {
            CheckConnection(() =>
            {
                try
                {
                    if (queries != null)
                    {
                        foreach (KeyValuePair<string, string> query in queries)
                        {
                            // For example, the pair ("?page=", "2") gives requestUrl + "?page=2",
                            // so each pair must carry its own separators.
                            requestUrl += query.Key + query.Value;
                        }
                    }

                    string str = string.Empty;
                    if (body != null)
                    {
                        str = body.ToString();
                    }

                    // A string body keeps the text assigned above, and every other type is
                    // replaced by its serialized form.
                    if (!(body is string))
                    {
                        str = SerializeHelper.SerializeObject(body);
                    }

                    // PostWwwForm sets a form-encoded content type. Because the payload is swapped
                    // below, a Content-Type passed in headers overrides it to describe the real
                    // body.
                    UnityWebRequest www = PostWwwForm(requestUrl, str);

                    // The token is used verbatim as the Authorization value; no scheme prefix is
                    // added here.
                    if (!string.IsNullOrEmpty(token))
                    {
                        www.SetRequestHeader(AUTHORIZATION_KEYWORD, token);
                    }

                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> item in headers)
                        {
                            www.SetRequestHeader(item.Key, item.Value);
                        }
                    }

                    www.timeout = TIMEOUT_KEYWORD;
                    if (!string.IsNullOrEmpty(str))
                    {
                        // The old handler is disposed before the swap to release its buffer, and
                        // the new one carries exactly the UTF-8 bytes of str.
                        www.uploadHandler.Dispose();
                        www.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(str));
                    }

                    // A buffer handler keeps the whole reply in memory so the ResponseObject
                    // conversion can read it after completion.
                    www.downloadHandler = new DownloadHandlerBuffer();
                    www.SendWebRequest().completed += delegate
                    {
                        requestCompleted?.Invoke((ResponseObject)www);

                        www.Dispose();
                        www = null;
                    };
                }
                catch (Exception ex)
                {
                    // An exception raised while building or starting the request reaches the
                    // caller as a ResponseObject that carries the exception, so the callback runs
                    // on this path too.
                    Debug.LogError(ex.Message);
                    requestCompleted?.Invoke(new ResponseObject(ex));
                }
            });
        }

        /// <summary>
        /// Follows the same flow as CreatePostRequest but without a body; UnityWebRequest.Get
        /// already supplies a buffered download handler.
        /// </summary>
        public static void CreateGetRequest(string requestUrl, Action<ResponseObject> requestCompleted,
            string token = null, List<KeyValuePair<string, string>> headers = null,
            List<KeyValuePair<string, string>> queries = null)
        {
            CheckConnection(() =>
            {
                try
                {
                    if (queries != null)
                    {
                        foreach (KeyValuePair<string, string> query in queries)
                        {
                            requestUrl += query.Key + query.Value;
                        }
                    }

                    UnityWebRequest www = Get(requestUrl);
                    if (!string.IsNullOrEmpty(token))
                    {
                        www.SetRequestHeader(AUTHORIZATION_KEYWORD, token);
                    }

                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> item in headers)
                        {
                            www.SetRequestHeader(item.Key, item.Value);
                        }
                    }

                    www.timeout = TIMEOUT_KEYWORD;
                    www.SendWebRequest().completed += delegate
                    {
                        requestCompleted?.Invoke((ResponseObject)www);

                        www.Dispose();
                        www = null;
                    };
                }
                catch (Exception ex)
                {
                    requestCompleted?.Invoke(new ResponseObject(ex));
                }
            });
        }

        public static void CreateDeleteRequest(string requestUrl, Action<ResponseObject> requestCompleted,
            string body = null, List<KeyValuePair<string, string>> headers = null,
            List<KeyValuePair<string, string>> queries = null)
        {
            // The async lambda is passed as a plain Action and runs fire-and-forget. Every failure
            // is caught inside it, so none escapes to the caller.
            CheckConnection(async () =>
            {
                try
                {
                    if (queries != null)
                    {
                        foreach (KeyValuePair<string, string> query in queries)
                        {
                            requestUrl += query.Key + query.Value;
                        }
                    }

                    // Each call creates a new HttpClient and disposes it with the message after
                    // the reply is converted. The message is sent with the POST method.
                    using (var httpClient = new HttpClient())
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), requestUrl))
                    {
                        if (headers != null)
                        {
                            foreach (KeyValuePair<string, string> item in headers)
                            {
                                request.Headers.Add(item.Key, item.Value);
                            }
                        }

                        if (!string.IsNullOrEmpty(body))
                        {
                            // StringContent defaults to a text/plain type, and the next line
                            // replaces the whole content type with application/json.
                            request.Content = new StringContent(body);
                            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");
                        }

                        // The first await returns the HttpResponseMessage, and the second returns
                        // the ResponseObject that the ToResponseObject extension builds from it.
                        ResponseObject response = await (await httpClient.SendAsync(request)).ToResponseObject();

                        // The callback runs after the reply is converted and before the client and
                        // message are disposed.
                        requestCompleted?.Invoke(response);
                    }
                }
                catch (Exception ex)
                {
                    requestCompleted?.Invoke(new ResponseObject(ex));
                }
            });
        }

        public static void TrySendingTutorialCompleted(string url, Action<ResponseObject> requestCompleted)
        {
            // The "desktop" pair is sent as a header with the value "true", alongside the token.
            // No body or content type is set.
            CreatePostRequest(url, requestCompleted, DataController.Token, null, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("desktop", "true") });
        }

        /// <summary>
        /// When the network is unreachable, only a log line is written and callback is skipped. In
        /// that case the request's requestCompleted is never invoked, so the caller gets no reply
        /// at all.
        /// </summary>
        public static void CheckConnection(Action callback)
        {
            if (!IsInternetConnectionActive())
            {
                Debug.Log("Internet connection problem");
                return;
            }

            callback?.Invoke();
        }

        private static bool IsInternetConnectionActive()
        {
            // This reflects only whether a network interface is available, not whether the server
            // answers. A server that cannot be reached surfaces later as a request error.
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        /// <summary>
        /// Has the same shape as TryLoginTwoFA but sends the token model; no Authorization header
        /// is added.
        /// </summary>
        public static void SendMessageTwoFA(string url, Action<ResponseObject> requestCompleted,
            TwoFactorTokenModel twoFATokenModel)
        {
            CreatePostRequest(url, requestCompleted, null, twoFATokenModel,
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("Content-Type", "application/json")
                });
        }

        public static void TrySendNotificationDontShowOnNextSession(string url, Action<ResponseObject> requestCompleted)
        {
            CreatePostRequest(url, requestCompleted, DataController.Token, null, new List<KeyValuePair<string, string>>{
                new KeyValuePair<string, string>("Content-Type", "application/json")
            });
        }

        /// <summary>
        /// This method does not go through CheckConnection; the form is sent exactly as
        /// UnityWebRequest.Post encodes it.
        /// </summary>
        public static async Task CreatePostRequestProgressAsync(string url, WWWForm form, string token, Action<float> progress, Action<ResponseObject> onCompleted)
        {
            ResponseObject response;
            try
            {
                using (var request = UnityWebRequest.Post(url, form))
                {
                    if (!string.IsNullOrEmpty(token))
                    {
                        request.SetRequestHeader(AUTHORIZATION_KEYWORD, token);
                    }

                    var operation = request.SendWebRequest();

                    // Polls every 10 ms and reports uploadProgress, a value from 0 to 1. The loop
                    // stops as soon as the operation is done, so the last reported value can be
                    // below 1, and onCompleted marks the end.
                    while (!operation.isDone)
                    {
                        progress?.Invoke(request.uploadProgress);
                        await Task.Delay(10);
                    }

                    // The reply is converted before the using block disposes the request. Url is
                    // then set so the caller can tell which upload finished.
                    response = (ResponseObject)request;
                    response.Url = url;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by the progress callback, yields a
                // ResponseObject holding the url and the exception, so onCompleted runs on both
                // paths.
                response = new ResponseObject(url, ex);
            }

            onCompleted?.Invoke(response);
        }

        public static void Preview3DAsset(string url, Action<ResponseObject> requestCompleted)
        {
            CreateGetRequest(url, requestCompleted, DataController.Token);
        }

        /// <summary>
        /// Task.Run executes the body on a thread-pool thread, so both callbacks run off Unity's
        /// main thread. If cancellationToken is already cancelled before the body starts,
        /// completedCallback is never called and the awaited task ends as cancelled.
        /// </summary>
        public static async Task CreateGetRequestAsync(Uri requestUri, string filePath, Action<float> progressCallback = null, Action<bool, Exception> completedCallback = null, CancellationToken cancellationToken = default)
        {
            await Task.Run(async () =>
            {
                Exception error = null;
                bool success = false;

                try
                {
                    using (var handler = new HttpClientHandler())
                    {
                        // With decompression turned off, the bytes written equal the received
                        // body, so the ratio against Content-Length stays consistent.
                        handler.AutomaticDecompression = System.Net.DecompressionMethods.None;
                        handler.UseCookies = false;
                        handler.AllowAutoRedirect = true;

                        using (var httpClient = new HttpClient(handler))
                        {
                            httpClient.Timeout = TimeSpan.FromMinutes(10);

                            // ResponseHeadersRead returns as soon as the headers arrive, so the
                            // body is streamed to disk in chunks instead of being buffered whole.
                            using (var response = await httpClient.GetAsync(requestUri, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                            {
                                // A non-success status throws here, before the file is opened.
                                response.EnsureSuccessStatusCode();
                                // This is null when the server sends no length, and then no
                                // progress is reported at all.
                                var totalSize = response.Content.Headers.ContentLength;

                                // FileMode.Create creates the file or truncates an existing one.
                                // The stream opens for async writes with an 81,920-byte buffer,
                                // matching the read buffer.
                                using (var content = await response.Content.ReadAsStreamAsync())
                                using (var file = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 81920, true))
                                {
                                    var buffer = new byte[81920];
                                    long totalRead = 0;
                                    int read;
                                    float lastReported = 0f;

                                    while ((read = await content.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                                    {
                                        await file.WriteAsync(buffer, 0, read, cancellationToken);
                                        totalRead += read;

                                        if (totalSize.HasValue && progressCallback != null)
                                        {
                                            float progress = (float)totalRead / totalSize.Value;
                                            // Progress is reported only after it has grown by at
                                            // least 0.01 since the last report, or once it reaches
                                            // 1. For a 10,000,000-byte file read in 81,920-byte
                                            // chunks, the first read gives 0.0082 and is skipped,
                                            // and the second gives 0.0164 and is reported. The
                                            // third, 0.0246, is skipped, and the fourth, 0.0328,
                                            // is reported.
                                            if (progress - lastReported >= 0.01f || progress >= 1f)
                                            {
                                                progressCallback?.Invoke(progress);
                                                lastReported = progress;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Reached only after the whole stream has been copied and the file stream
                    // closed.
                    success = true;
                }
                catch (Exception ex)
                {
                    error = ex;
                    // Cancellation during the download also lands here, as an
                    // OperationCanceledException, and counts as a failure.
                    UnityEngine.Debug.LogError("️ [DOWNLOAD FAIL] " + ex.Message);

                    try
                    {
                        // Deletes whatever is at filePath, including a partly written file. Errors
                        // from the delete itself are swallowed so that the original exception is
                        // the one passed on.
                        if (Exists(filePath))
                            File.Delete(filePath);
                    }
                    catch { }
                }
                finally
                {
                    // Runs exactly once after the body starts. It reports true with a null error
                    // on success, or false with the caught exception on failure.
                    completedCallback?.Invoke(success, error);
                }
            }, cancellationToken);
        }

    }
}
