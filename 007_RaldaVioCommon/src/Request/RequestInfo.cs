/*
 * Describes one HTTP request for HttpService: its URL, optional body, extra headers and optional
 * handler. The constructors chain to the URL constructor, which sets the defaults (token required,
 * JSON media type), and then add content. Headers are stored raw and filtered only when read, with
 * the shared HttpService.Token placed first as Authorization.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using RaldaVio.Helpers;

namespace RaldaVio.Common.Request
{
	public struct RequestInfo : IRequestInfo
	{
		/// <summary>
		/// Raw headers from the constructor or from AddHeader; null until first needed, and blank
		/// entries are dropped only when read.
		/// </summary>
		Dictionary<string, string> _headers;

		public string Url { get; set; }
		public HttpContent Content { get; set; }
		public Dictionary<string, string> Headers
		{
			// Builds a new dictionary on every read. Example: with the token required and set, and
			// _headers {"X":"1","Y":" "}, the result holds Authorization and X, and Y is skipped.
			get
			{
				Dictionary<string, string> currentHeaders = new Dictionary<string, string>();

				if (IsTokenRequired)
				{
					if (!string.IsNullOrWhiteSpace(HttpService.Token))
					{
						currentHeaders.Add("Authorization", HttpService.Token);
					}
					else
					{
						// An Authorization header supplied directly counts as a token, so the
						// warning is skipped when that header is non-blank.
						string existingToken;
						if (_headers == null || !_headers.TryGetValue("Authorization", out existingToken) || string.IsNullOrWhiteSpace(existingToken))
						{
							DebugUtil.LogWarning("Token is required but it's empty");
						}
					}
				}

				if (_headers?.Count > 0)
				{
					foreach (var header in _headers)
					{
						if (!string.IsNullOrWhiteSpace(header.Key) && !string.IsNullOrWhiteSpace(header.Value) && !currentHeaders.ContainsKey(header.Key))
						{
							currentHeaders.Add(header.Key, header.Value);
						}
					}
				}

				return currentHeaders;
			}
		}
		public bool IsTokenRequired { get; set; }
		public string MediaType { get; set; }

		/// <summary>
		/// Counts with the same filter as Headers but builds no dictionary, so the two agree; the
		/// example above gives 2.
		/// </summary>
		public int HeadersCount
		{
			get
			{
				int currentCount = 0;
				if (IsTokenRequired && !string.IsNullOrWhiteSpace(HttpService.Token))
				{
					currentCount++;
				}

				if (_headers?.Count > 0)
				{
					foreach (var header in _headers)
					{
						if (!string.IsNullOrWhiteSpace(header.Key) && !string.IsNullOrWhiteSpace(header.Value)
							&& !(IsTokenRequired && !string.IsNullOrWhiteSpace(HttpService.Token) && header.Key == "Authorization"))
						{
							currentCount++;
						}
					}
				}

				return currentCount;
			}
		}
		public HttpClientHandler Handler { get; set; }

        /// <summary>
        /// A struct constructor must assign every field before it returns, so each one is set
        /// explicitly; new requests require the token and send JSON by default.
        /// </summary>
        public RequestInfo(string url)
        {
            Url = url;
            Content = null;
            _headers = null;
            IsTokenRequired = true;
			MediaType = "application/json";
			Handler = null;
		}

		/// <summary>
		/// A null uri gives a null URL, which IsValid later rejects.
		/// </summary>
		public RequestInfo(UriObject uri, string relativeUrl)
			: this(uri?.GetURL(relativeUrl))
		{

		}

		public RequestInfo(UriObject uri, string relativeUrl, object serializedObject, Encoding encoding = null)
			: this(uri?.GetURL(relativeUrl), serializedObject, encoding)
		{

		}

		public RequestInfo(UriObject uri, string relativeUrl, string content, Encoding encoding = null)
			: this(uri?.GetURL(relativeUrl), content, encoding)
		{

		}

		/// <summary>
		/// MediaType is already "application/json" from this(url), so the body gets that content
		/// type.
		/// </summary>
		public RequestInfo(string url, object serializedObject, Encoding encoding = null) : this(url)
		{
			AddContent(serializedObject, encoding, MediaType);
		}

		public RequestInfo(string url, string content, Encoding encoding = null) : this(url)
		{
			AddContent(content, encoding, MediaType);
		}

		public RequestInfo(string url, HttpContent content) : this(url)
		{
			Content = content;
		}

		public RequestInfo(string url, HttpContent content, Dictionary<string, string> headers) : this(url, content)
		{
			_headers = headers;
		}

		public void AddContent(object content, Encoding encoding = null, string mediaType = "application/json")
		{
			// A null input, a failed serialization or a blank result leaves Content as it was.
			if (content == null)
			{
				return;
			}

			string serializedContent = string.Empty;
			// Strings are used as they are, so a prepared body is not passed through the
			// serializer again.
			if (content is string)
			{
				serializedContent = content.ToString();
			}
			else
			{
				try
				{
					serializedContent = SerializeHelper.SerializeObject(content);
				}
				catch (Exception e)
				{
					DebugUtil.Log(e, string.Format("[{0}]: Failed serialize object [{1}]", nameof(RequestInfo), content?.GetType()));
				}
			}

			if (string.IsNullOrWhiteSpace(serializedContent))
			{
				return;
			}


			// UTF-8 is used unless another encoding is given.
			if (encoding == null)
			{
				encoding = Encoding.UTF8;
			}

			Content = new StringContent(serializedContent, encoding, mediaType);
		}

		public void AddHeader(KeyValuePair<string, string> header)
        {
			AddHeader(header.Key, header.Value);
		}

		public void AddHeader(string name, string value)
		{
			// Blank names or values are ignored without a warning.
			if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(value))
            {
				return;
            }

			if (_headers == null)
			{
				_headers = new Dictionary<string, string>();
			}

			// Dictionary.Add throws ArgumentException when the name is already present.
			_headers?.Add(name, value);
		}

		/// <summary>
		/// Checks only that Url is not blank; the format of the URL is not checked here.
		/// </summary>
		public bool IsValid()
        {
            if (string.IsNullOrWhiteSpace(Url))
            {
                return false;
            }

            return true;
        }
	}
}
