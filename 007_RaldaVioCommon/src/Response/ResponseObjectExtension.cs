/*
 * Turns HttpClient results into ResponseObject values. ToResponseObject reads the body as text or
 * bytes, depending on the content type, and parses a failed response's body as an error. The two
 * download helpers fetch a URI and wrap its text or bytes. A non-success status or any thrown
 * exception becomes an error response, so these helpers never throw to the caller.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using RaldaVio.Common.Utilities;
using RaldaVio.Helpers;

namespace RaldaVio.Common.Response
{
    public static class ResponseObjectExtension
    {
        public static async Task<ResponseObject> ToResponseObject(this HttpResponseMessage responseMessage)
        {
            var httpContent = responseMessage.Content;
            // The URL stored on the result is the absolute request URI, so RequestMessage must be
            // set on the response.
            var uri = responseMessage.RequestMessage.RequestUri.AbsoluteUri;

            if (responseMessage.IsSuccessStatusCode)
            {
                // Both start empty rather than null, so the unread one is an empty string or an
                // empty array, and IsEmpty still counts it as empty.
                var data = string.Empty;
                var bytes = Array.Empty<byte>();
                if (MediaUtility.IsContentText(httpContent.Headers.ContentType))
                {
                    data = await httpContent.ReadAsStringAsync();
                }
                else
                {
                    bytes = await httpContent.ReadAsByteArrayAsync();
                } 

                return new ResponseObject(uri, data,bytes);
            }
            else
            {
                var data = await httpContent.ReadAsStringAsync();
                // A body that parses to null falls back to the status code, the reason phrase and
                // a fixed description; a parsed error is kept even if its fields are blank.
                var errResponse = data.DeserializeObject<ResponseError>();
                if (errResponse==null)
                    errResponse = new ResponseError((Int32)responseMessage?.StatusCode, responseMessage?.ReasonPhrase, "Failed request!");

                return new ResponseObject(uri, errResponse);
            }
        }
        public static async Task<ResponseObject> DownloadFileAsStringAsync(this HttpClient client,Uri uri) {
            try { 
                var responseMessage = await client.GetAsync(uri);
                // A non-success status becomes a plain Exception, so the resulting error has
                // Status 0 and only that message as its description.
                if (responseMessage.IsSuccessStatusCode)
                    return new ResponseObject(await responseMessage.Content.ReadAsStringAsync());
                else
                    return new ResponseObject(new Exception($"Can`t load file. [{responseMessage?.StatusCode}{responseMessage?.ReasonPhrase}]"));
            } catch (Exception ex) { 
                // Exceptions from the request or the body read are returned as error responses,
                // with Url left unset.
                return new ResponseObject(ex);
            }
        }
        /// <summary>
        /// Same flow as the string download, but the body is kept as raw bytes in RawData.
        /// </summary>
        public static async Task<ResponseObject> DownloadFileAsBytesAsync(this HttpClient client, Uri uri)
        {
            try
            {
                var responseMessage = await client.GetAsync(uri);
                if (responseMessage.IsSuccessStatusCode)
                    return new ResponseObject(await responseMessage.Content.ReadAsByteArrayAsync());
                else
                    return new ResponseObject(new Exception($"Can`t load file. [{responseMessage?.StatusCode}{responseMessage?.ReasonPhrase}]"));
            }
            catch (Exception ex)
            {
                return new ResponseObject(ex);
            }
        }
    }
}
