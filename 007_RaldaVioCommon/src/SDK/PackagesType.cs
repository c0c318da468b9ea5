/*
 * Names three package groups: render pipeline, XR and visual scripting.
 */
namespace RaldaVio.Common.SDK
{
	public enum PackagesType
    {
		RENDER_PIPELINE,
		XR,
		VISUAL_SCRIPTING
	}
}
