/*
 * Collects informational lines and warnings during an import and renders them as plain text.
 */
using System.Collections.Generic;
using System.Text;
using S = RaldaVio.SDK.Editor.AvatarConversion.LocalizationStrings.ImportReport;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class ImportReport
    {
        private readonly List<string> _lines = new List<string>();
        private readonly List<string> _warnings = new List<string>();

        /// <summary>
        /// Both lists are exposed only as read-only views, and entries are added through AddLine
        /// and AddWarning.
        /// </summary>
        public IReadOnlyList<string> Lines => _lines;
        public IReadOnlyList<string> Warnings => _warnings;

        public void AddLine(string line)
        {
            _lines.Add(line);
        }

        public void AddWarning(string warning)
        {
            _warnings.Add(warning);
        }

        public string ToText()
        {
            var builder = new StringBuilder();
            _lines.ForEach(line => builder.AppendLine(line));
            // Warnings follow the lines after a blank line, under a header that gives their count,
            // each with the bullet prefix. When there are no warnings, only the lines are printed.
            if (_warnings.Count > 0)
            {
                builder.AppendLine();
                builder.AppendLine(string.Format(S.Warnings, _warnings.Count));
                _warnings.ForEach(warning => builder.AppendLine(S.Bullet + warning));
            }

            return builder.ToString();
        }
    }
}
