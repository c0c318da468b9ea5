/*
 * What HttpService reads to send a request. IsValid is checked before sending, and Handler, when
 * set, backs the HttpClient.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace RaldaVio.Common.Request
{
	public interface IRequestInfo
	{
		string Url { get; }
		HttpContent Content { get; }
		Dictionary<string, string> Headers { get; }
		int HeadersCount { get; }
		HttpClientHandler Handler { get; set; }

		bool IsValid();
	}
}
