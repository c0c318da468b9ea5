/*
 * A serializable world location holding its kind, id, name and position. It has a pipe-separated
 * form and a multi-line form, and a null Position leaves the last field empty.
 */
using System;
using RaldaVio.Common.Transform;

namespace RaldaVio.Common.Location
{
	[Serializable]
	public class Location
	{
		public LocationType LocationType;
		public int LocationId;
		public string LocationName;
		public Vector3DTO Position;

		public override string ToString()
		{
			return string.Format("{0}|{1}|{2}|{3}", LocationType, LocationId, LocationName, Position?.ToString());
		}

		public string ToDetailString()
		{
			return string.Format("Location Type: {0}\nLocation Id: {1}\nLocation Name: {2}\nPosition: {3}", LocationType, LocationId, LocationName, Position?.ToString());
		}
	}
}
