/*
 * Serializable feedback categories. Each Description attribute holds the display text, which
 * differs from the member name where words are joined; for example, UIUXFeedback is shown as
 * "UI/UX Feedback".
 */
using System;
using System.ComponentModel;

namespace RaldaVio.Common.Launcher.Feedback
{
	[Serializable]
	public enum FeedbackCategory
	{
		[Description("General")]
		General,

		[Description("Suggestion")]
		Suggestion,

		[Description("Feature Request")]
		FeatureRequest,

		[Description("UI/UX Feedback")]
		UIUXFeedback,

		[Description("Performance Feedback")]
		PerformanceFeedback,

		[Description("Events Feedback")]
		EventsFeedback,

		[Description("Community Feedback")]
		CommunityFeedback,

		[Description("Other")]
		Other
	}
}
