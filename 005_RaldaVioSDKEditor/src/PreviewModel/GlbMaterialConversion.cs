/*
 * Serializable record pairing a material name and an action string with a list of detail strings.
 */
using System;
using System.Collections.Generic;

namespace RaldaVio.SDK.Editor.PreviewModel
{
	[Serializable]
	internal class GlbMaterialConversion
	{
		public string           MaterialName;
		public string           Action;
		/// <summary>
		/// Starts as an empty list, not null, on each new instance.
		/// </summary>
		public List<string>     Details = new List<string>();
	}
}
