/*
 * Serializable area of the product that a bug report concerns, from Account to Other.
 */
using System;

namespace RaldaVio.Common.Launcher.Report
{
	[Serializable]
	public enum BugCategory
	{
		Account,
		Launcher,
		Performance,
		Graphics,
		Audio,
		Gameplay,
		Other
	}
}
