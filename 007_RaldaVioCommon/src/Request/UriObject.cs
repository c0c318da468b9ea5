/*
 * A server's base address; relative request paths are joined to it.
 */
namespace RaldaVio.Common.Request
{
	public class UriObject
	{
		public string BaseUrl;

		public UriObject(string baseUrl)
		{
			BaseUrl = baseUrl;
		}

		public string GetURL(string relativeUrl)
		{
			return BaseUrl.TrimEnd('/') + "/" + relativeUrl?.TrimStart('/');
		}
	}
}
