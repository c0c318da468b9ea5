/*
 * Serializable user feedback: a one-to-five star rating, a category, a title, a contact email and
 * text.
 */
using System;

namespace RaldaVio.Common.Launcher.Feedback
{
	[Serializable]
	public class FeedbackModel
	{
		public FeedbackStars Assessment;
		public FeedbackCategory Category;
		public string Title;
		public string Email;
		public string Text;
	}
}
