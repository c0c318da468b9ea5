/*
 * Serializable choice between running with XR and running without it.
 */
using System;

namespace RaldaVio.Common
{
	[Serializable]
	public enum GameMode
	{
		XR,
		NON_XR
	}
}
