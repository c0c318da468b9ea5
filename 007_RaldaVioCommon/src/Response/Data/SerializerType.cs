/*
 * Serializer a response body is read with.
 */
namespace RaldaVio.Common.Response.Data
{
	public enum SerializerType
	{
		newtonSoftJson
	}
}
