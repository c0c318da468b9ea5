/*
 * Serializable bug report that a user fills in: title, contact email, category, type and text.
 */
using System;

namespace RaldaVio.Common.Launcher.Report
{
	[Serializable]
	public class ReportModel
	{
		public string Title;
		public string Email;
		public BugCategory Category;
		public BugType Type;
		public string Text;
	}
}
