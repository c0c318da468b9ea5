/*
 * Serializable x/y/z position, as a location carries it.
 */
using System;

namespace RaldaVio.Common.Transform
{
	[Serializable]
	public class Vector3DTO
	{
		public float x;
		public float y;
		public float z;

		public override string ToString()
		{
			return string.Format("{0};{1};{2}", x, y, z);
		}
	}
}
