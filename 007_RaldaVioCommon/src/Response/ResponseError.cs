/*
 * Error record made of a status, a title and a description. An exception converts into this record
 * by reading a web error's response body as JSON and falling back to the exception message. The
 * record converts back into an exception whose message is the formatted log text, and Log passes
 * that exception to DebugUtil.
 */
using RaldaVio.Helpers;
using System;

namespace RaldaVio.Common.Response
{
    [Serializable]
    public class ResponseError
    {

        public Int32 Status;
        public string Title;
        public string Description;

        public ResponseError()
        {
            Status = 0;
            Title = string.Empty;
            Description = string.Empty;
        }

        /// <summary>
        /// Leaves Status at 0 and Description null, unlike the parameterless constructor, which
        /// sets empty strings.
        /// </summary>
        public ResponseError(string title)
        {
            Title = title;
        }
        public ResponseError(Int32 status, string title, string description) : this(title)
        {
            Status = status;
            Description = description;
        }

        public string GetDescription()
        {
            if (string.IsNullOrEmpty(Description))
                return "Description is empty!";
            return Description;
        }
        /// <summary>
        /// Joins whichever parts are present, description first: Title "Not found" with Description
        /// "No file" gives "No file\nNot found".
        /// </summary>
        public string GetMessage()
        {
            if(string.IsNullOrEmpty(Description) && string.IsNullOrEmpty(Title))
                return "Response is empty!";
            if (string.IsNullOrEmpty(Description) && !string.IsNullOrEmpty(Title))
                return Title;
            if(string.IsNullOrEmpty(Title) && !string.IsNullOrEmpty(Description))
                return Description;
            return Description + "\n" + Title;
        }
        public string GetLogMessage()
        {
            return $"Response Message : \n[\n   Status: {Status}\n   Title: {Title}\n   Description: {Description}\n]";
        }

        public void Log(string header = null, bool isShort = true, bool isEnrypt = false, [System.Runtime.CompilerServices.CallerMemberName] string caller = "", [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerLineNumber] int sourceLineNumber = 0)
        {
            if (this == null) return;
            // The cast runs the explicit operator below, so the logged exception message holds
            // status, title and description.
            DebugUtil.Log((Exception)this, header,isShort, isEnrypt, caller, file, sourceLineNumber);
        }

        public bool IsEmpty()
        {
            // True when either part is missing, so an error that has only a title still counts as
            // empty.
            return string.IsNullOrEmpty(Description) || string.IsNullOrEmpty(Title);
        }

        public static explicit operator ResponseError(Exception ex)
        {
            ResponseError responseError = new ResponseError();
            try
            {
                System.Net.WebException webException = (ex as System.Net.WebException);
                // For a non-web exception the stream is null and the reader constructor throws,
                // which lands in the catch and keeps only the exception message.
                using (System.IO.StreamReader reader = new System.IO.StreamReader(webException?.Response?.GetResponseStream()))
                    responseError = reader.ReadToEnd().DeserializeObject<ResponseError>();
                // A parsed error missing its title or description is replaced by one holding only
                // the message, which drops any status read from the body.
                if (responseError == null || responseError.IsEmpty())
                    responseError = new ResponseError() { Description = ex?.Message };
            }
            catch(Exception) {
                responseError = new ResponseError() { Description = ex?.Message };
            }
            return responseError;
        }

        /// <summary>
        /// Wraps the multi-line log text rather than GetMessage, so the exception shows all three
        /// fields.
        /// </summary>
        public static explicit operator Exception(ResponseError error) {
            return new Exception(error.GetLogMessage()); 
        }
    }
}
