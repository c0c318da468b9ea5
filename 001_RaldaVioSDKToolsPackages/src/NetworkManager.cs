/*
 * Downloads from a URI either into a file, with throttled progress reports and a completion
 * callback, or into a string handed to one callback. The file download runs on a worker thread and
 * streams the body in 81920-byte chunks. On any failure it deletes the partial file.
 */
#region

using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

#endregion

namespace RaldaVio.SDK.Tools.Packages
{
    public class NetworkManager
    {
        /// <summary>
        /// Read as minutes by TimeSpan.FromMinutes, so each download may take up to ten minutes.
        /// </summary>
        private const int    TIMEOUT_KEYWORD          = 10;
        private const string CONNECTION_PROBLEM_KEYWORD   = "Internet connection problem";
        private const string MAIN_DIRECTORY_NAME          = "RaldaVio Ltd";
        private const string SDK_DIRECTORY_NAME           = "RaldaVio SDK";

        /// <summary>
        /// Yields the temp folder, then the SDK folder, then the main folder nested inside it.
        /// </summary>
        public static string SaveFolderSDK => Path.Combine(Path.GetTempPath(), SDK_DIRECTORY_NAME, MAIN_DIRECTORY_NAME);

        public static async Task CreateGetRequestAsync(
            Uri    requestUri,
            string filePath,
            Action<float> progressCallback = null,
            Action<bool, Exception> completedCallback = null,
            CancellationToken cancellationToken = default)
        {
            // If the token is already cancelled, the body never runs, so neither callback fires
            // and the awaited task ends as cancelled.
            await Task.Run(async () =>
            {
                Exception exception = null;
                var success = false;
                try
                {
                    using var handler = new HttpClientHandler
                    {
                        AutomaticDecompression = DecompressionMethods.None,
                        UseCookies = false,
                        AllowAutoRedirect = true
                    };

                    using var client = new HttpClient(handler);
                    client.Timeout = TimeSpan.FromMinutes(TIMEOUT_KEYWORD);

                    // Returns once the headers arrive, so the body is streamed in chunks rather
                    // than buffered whole, which makes progress reporting possible.
                    using var response = await client.GetAsync(requestUri, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
                    response.EnsureSuccessStatusCode();

                    // This is null when the server sends no length, and then no progress is ever
                    // reported.
                    var totalBytes = response.Content.Headers.ContentLength;

                    using var contentStream = await response.Content.ReadAsStreamAsync();
                    // FileMode.Create overwrites any existing file at the path.
                    using var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 81920, true);

                    var buffer = new byte[81920];
                    long totalBytesRead = 0;
                    float lastReportedProgress = 0;
                    int bytesRead;

                    while ((bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                    {
                        await fileStream.WriteAsync(buffer, 0, bytesRead, cancellationToken);
                        totalBytesRead += bytesRead;

                        if (!totalBytes.HasValue || progressCallback == null)
                            continue;

                        var currentProgress = totalBytesRead / (float)totalBytes.Value;

                        // Reports only after at least one percent more has arrived, or once the
                        // download reaches 1. For a 100,000,000-byte body, each chunk adds about
                        // 0.08%, so a report goes out roughly every 13th chunk.
                        if (!(currentProgress - lastReportedProgress >= 0.01f) && !(currentProgress >= 1f))
                            continue;

                        progressCallback?.Invoke(currentProgress);
                        lastReportedProgress = currentProgress;
                    }

                    success = true;
                }
                catch (Exception e)
                {
                    // Cancellation lands here too, so a cancelled download also deletes its
                    // partial file. Any error from the delete is swallowed.
                    exception = e;
                    Debug.LogError(CONNECTION_PROBLEM_KEYWORD + e.Message);
                    try
                    {
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }
                    }
                    catch
                    {
                        /**/
                    }
                }
                finally
                {
                    // Runs on both success and failure, on the worker thread rather than the
                    // caller's.
                    completedCallback?.Invoke(success, exception);
                }
            }, cancellationToken);
        }

        /// <summary>
        /// The same callback receives either the body or an exception message, so the caller cannot
        /// tell from the string type alone whether the request succeeded.
        /// </summary>
        public static async Task CreateGetRequestAsync(Uri requestUri, Action<string> result)
        {
            using var client = new HttpClient();
            try
            {
                var response = await client.GetAsync(requestUri);

                response.EnsureSuccessStatusCode();

                var responseBody = await response.Content.ReadAsStringAsync();
                result?.Invoke(responseBody);
            }
            catch (Exception e)
            {
                result?.Invoke(e.Message);
            }
        }
    }
}
