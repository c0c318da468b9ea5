/*
 * Holds one uniform result for a request: its URL, status, error, text and bytes. The constructors
 * chain so that every error form sets ERROR and every data form sets SUCCESS. The UnityWebRequest
 * conversion and the WebClient completion-event conversions all end in these constructors. LoadAs
 * turns the text into a typed object. GetLog builds a one-line summary whose content depends on
 * the status.
 */
using RaldaVio.Common.Response.Data;
using RaldaVio.Helpers;
using System;

using System.Net;

namespace RaldaVio.Common.Response
{
    [Serializable]
    public class ResponseObject
    {
        public string Url;
        public ResponseStatus Status;

        public ResponseError Error;

        public string Data;
        public byte[] RawData;

        /// <summary>
        /// Leaves Status at its enum default and every payload null; the event conversions return
        /// this for null arguments.
        /// </summary>
        public ResponseObject() { }
        public ResponseObject(ResponseStatus status)
        {
            Status = status;
        }
        public ResponseObject(ResponseError error) : this(ResponseStatus.ERROR)
        {
            Error = error;
        }
        public ResponseObject(string url, ResponseError error) : this(error)
        {
            Url = url;
        }
        /// <summary>
        /// The exception goes through ResponseError's explicit operator, so a web exception whose
        /// body parses as JSON supplies the error fields.
        /// </summary>
        public ResponseObject(Exception error) : this((ResponseError)error)
        {
        }
        public ResponseObject(string url, Exception error) : this(error)
        {
            Url = url;
        }

        public ResponseObject(string data) : this(ResponseStatus.SUCCESS)
        {
            Data = data;
        }

        public ResponseObject(byte[] rawData) : this(ResponseStatus.SUCCESS)
        {
            RawData = rawData;
        }
        /// <summary>
        /// Chains through the string constructor to get SUCCESS, then adds the bytes.
        /// </summary>
        public ResponseObject(string data, byte[] rawData) : this(data)
        {
            RawData = rawData;
        }

        public ResponseObject(string url, string data, byte[] rawData) : this(data, rawData)
        {
            Url = url;
        }
        /// <summary>
        /// Empty only when there is no text and no bytes; a response that carries just bytes is not
        /// empty.
        /// </summary>
        public bool IsEmpty { get => string.IsNullOrEmpty(Data) && (RawData== null || RawData.Length==0); }
        /// <summary>
        /// Text length, then byte length: 12 characters and no bytes gives "[12|]", because a null
        /// length interpolates as nothing.
        /// </summary>
        public string Size { get => $"[{Data?.Length}|{RawData?.Length}]"; }

        public T LoadAs<T>(Int32 maxDepth = 7, bool isCheckSerializable = true) where T : class
        {
            // Byte-only responses always load as null, since only the text is deserialized.
            if (string.IsNullOrEmpty(Data)) return null;
            return Data.DeserializeObject<T>(maxDepth, isCheckSerializable);
        }

        public T LoadAs<T>(SerializerType serializerType, bool isCheckSerializable = true) where T : class
        {
            return LoadAs<T>(7, isCheckSerializable);
        }

        /// <summary>
        /// Reads one field of the body, such as the items of a paged list.
        /// </summary>
        public T LoadAs<T>(string fieldName, bool isCheckSerializable = true) where T : class
        {
            if (string.IsNullOrEmpty(Data)) return null;
            var field = Newtonsoft.Json.Linq.JObject.Parse(Data)[fieldName];
            return field?.ToString().DeserializeObject<T>(7, isCheckSerializable);
        }

        public override string ToString()
        {
            return Data;
        }
        public string GetLog(string alias = null)
        {
            string log = $"{Status} | ";
            switch (Status)
            {
                case ResponseStatus.SUCCESS:
                    log += Size;
                    break;
                case ResponseStatus.ERROR:
                    log += Error?.GetLogMessage();
                    break;
                default: break;
            }

            // With alias "Get", a success gives "Get | SUCCESS | [12|]"; an alias that ends in a
            // newline is prepended with no separator.
            if (string.IsNullOrEmpty(alias))
                return log;
            else if (alias.EndsWith("\n"))
                return alias + log;
            else
                return alias + " | " + log;
        }
        
        /// <summary>
        /// Lets a response be compared or switched on as a status directly; a null response throws
        /// here.
        /// </summary>
        public static implicit operator ResponseStatus(ResponseObject responseObject)
        {
            return responseObject.Status;
        }

        public static explicit operator ResponseObject(UnityEngine.Networking.UnityWebRequest unityWebRequest)
        {
            // A success keeps both the handler's text and its raw bytes.
            if (unityWebRequest.result == UnityEngine.Networking.UnityWebRequest.Result.Success)
                return new ResponseObject(unityWebRequest?.downloadHandler?.text, unityWebRequest?.downloadHandler?.data);

            // With a blank body, the HTTP code becomes Status, Unity's error string becomes Title,
            // and the description is fixed.
            if (string.IsNullOrWhiteSpace(unityWebRequest?.downloadHandler?.text))
                return new ResponseObject(new ResponseError((Int32)unityWebRequest?.responseCode, unityWebRequest?.error, "Failed request!"));

            // Otherwise the body is parsed as an error and used as it is, even if its fields are
            // empty; only a null result gets the fallback.
            var errResponse = unityWebRequest?.downloadHandler?.text.DeserializeObject<ResponseError>();

            if (errResponse == null)
                errResponse = new ResponseError((Int32)unityWebRequest?.responseCode, unityWebRequest?.error, "Failed request!");

            return new ResponseObject(errResponse);
        }


        /// <summary>
        /// Result here is a byte array, so a success fills RawData and leaves Data null.
        /// </summary>
        [Obsolete("Using of events from WebClient is not supported!")]
        public static implicit operator ResponseObject(UploadFileCompletedEventArgs completeEvent)
        {
            // Null arguments give an empty response with the default status rather than an error.
            if (completeEvent == null)
                return new ResponseObject();
            try
            {
                // Reading Result on a cancelled operation throws, and the catch turns that into an
                // error response.
                if (completeEvent.Error != null)
                    return new ResponseObject(completeEvent?.Error);
                else
                    return new ResponseObject(completeEvent.Result);
            }
            catch (Exception ex)
            {
                return new ResponseObject(ex);
            }
        }
        /// <summary>
        /// Result is a string here, so a success fills Data only.
        /// </summary>
        [Obsolete("Using of events from WebClient is not supported!")]
        public static implicit operator ResponseObject(DownloadStringCompletedEventArgs completeEvent)
        {
            if (completeEvent == null)
                return new ResponseObject();
            try
            {
                if (completeEvent.Error != null)
                    return new ResponseObject(completeEvent?.Error);
                else
                    return new ResponseObject(completeEvent.Result);
            }
            catch (Exception ex)
            {
                return new ResponseObject(ex);
            }
        }
        /// <summary>
        /// Result is the server's reply as a byte array, stored in RawData.
        /// </summary>
        [Obsolete("Using of events from WebClient is not supported!")]
        public static implicit operator ResponseObject(UploadDataCompletedEventArgs completeEvent)
        {
            if (completeEvent == null)
                return new ResponseObject();
            try
            {
                if (completeEvent.Error != null)
                    return new ResponseObject(completeEvent?.Error);
                else
                    return new ResponseObject(completeEvent.Result);
            }
            catch (Exception ex)
            {
                return new ResponseObject(ex);
            }
        }
        
        /// <summary>
        /// Result is the server's reply as a string, stored in Data.
        /// </summary>
        [Obsolete("Using of events from WebClient is not supported!")]
        public static implicit operator ResponseObject(UploadStringCompletedEventArgs completeEvent)
        {
            if (completeEvent == null)
                return new ResponseObject();
            try
            {
                if (completeEvent.Error != null)
                    return new ResponseObject(completeEvent?.Error);
                else
                    return new ResponseObject(completeEvent.Result);
            }
            catch (Exception ex)
            {
                return new ResponseObject(ex);
            }
        }
        /// <summary>
        /// Result is the downloaded byte array, stored in RawData.
        /// </summary>
        [Obsolete("Using of events from WebClient is not supported!")]
        public static implicit operator ResponseObject(DownloadDataCompletedEventArgs completeEvent)
        {
            if (completeEvent == null)
                return new ResponseObject();
            try
            {
                if (completeEvent.Error != null)
                    return new ResponseObject(completeEvent?.Error);
                else
                    return new ResponseObject(completeEvent.Result);
            }
            catch (Exception ex)
            {
                return new ResponseObject(ex);
            }
        }
    }
}
