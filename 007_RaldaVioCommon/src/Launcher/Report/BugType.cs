/*
 * Serializable kind of problem that a bug report describes, such as a crash or a freeze.
 */
using System;

namespace RaldaVio.Common.Launcher.Report
{
	[Serializable]
	public enum BugType
	{
		Crash,
		Freeze,
		Loading,
		Connection,
		MissingContent,
		UIProblem,
		Other
	}
}
