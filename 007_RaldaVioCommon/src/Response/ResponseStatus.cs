/*
 * Outcome of a response; the values start at 1, so the default value 0 matches neither member.
 */
using System;

namespace RaldaVio.Common.Response
{
	[Serializable]
	public enum ResponseStatus
	{
		SUCCESS = 1,
		ERROR = 2
	}
}
