/*
 * Star ratings whose numeric values equal the star count, from 1 to 5; the default value 0 names
 * no member.
 */
using System;

namespace RaldaVio.Common.Launcher.Feedback
{
	[Serializable]
	public enum FeedbackStars
	{
		One = 1,
		Two = 2,
		Three = 3,
		Four = 4,
		Five = 5
	}
}
