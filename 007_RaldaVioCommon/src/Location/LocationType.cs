/*
 * Kind of location; None is -1, so the default value 0 is MainWorld, not None.
 */
using System;

namespace RaldaVio.Common.Location
{
	[Serializable]
	public enum LocationType
	{
		None = -1,
		MainWorld = 0,
		CustomWorld = 1,
		Parcel = 2
	}
}
