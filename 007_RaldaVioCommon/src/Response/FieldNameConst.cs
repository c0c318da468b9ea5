/*
 * Names of fields inside response bodies; a paged list keeps its items under Content.
 */
namespace RaldaVio.Common.Response
{
	public static class FieldNameConst
	{
		public const string Content = "Content";
	}
}
