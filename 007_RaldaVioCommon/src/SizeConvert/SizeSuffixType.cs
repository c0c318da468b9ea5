/*
 * Units for data sizes, ordered from Byte to PB, so a member's value counts its steps above Byte.
 */
using System;

namespace RaldaVio.Common.SizeConvert
{
	[Serializable]
	public enum SizeSuffixType
	{
		Byte,
		KB,
		MB,
		GB,
		TB,
		PB
	}
}
