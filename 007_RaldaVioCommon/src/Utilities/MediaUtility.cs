/*
 * Tells whether a response body is text (text/*, JSON, XML) by its content type; a missing content
 * type counts as text.
 */
using System.Net.Http.Headers;

namespace RaldaVio.Common.Utilities
{
	public static class MediaUtility
	{
		public static bool IsContentText(MediaTypeHeaderValue contentType)
		{
			var mediaType = contentType?.MediaType;
			if (string.IsNullOrEmpty(mediaType)) return true;
			return mediaType.StartsWith("text/") || mediaType.EndsWith("json") || mediaType.EndsWith("xml");
		}
	}
}
