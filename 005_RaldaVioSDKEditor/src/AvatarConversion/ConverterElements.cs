/*
 * Builds the UI Toolkit elements for the avatar converter window. Each one is either a Label or a
 * container VisualElement, tagged with USS classes from StyleClasses so that the look is set in
 * the stylesheet. Most helpers go through CreateLabel. The container builders (heading, tag,
 * report item and info row) wrap one or two labels in a VisualElement that carries the outer
 * class. The class keeps no state, so one instance can serve every caller.
 */
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Builds the converter's UI elements - labels, chips, report rows.
    /// </summary>
    internal class ConverterElements
    {
        /// <summary>
        /// Base helper that makes a Label with a single USS class; the wrappers below call it with
        /// fixed StyleClasses names.
        /// </summary>
        public Label CreateLabel(string text, string className)
        {
            var label = new Label(text);
            label.AddToClassList(className);
            return label;
        }

        /// <summary>
        /// The modifier class goes on the container, not on the inner text label, so stylesheet
        /// selectors for variants must target the container. A null modifier adds nothing.
        /// </summary>
        public VisualElement CreateHeading(string text, string modifierClass)
        {
            var container = new VisualElement();
            container.AddToClassList(StyleClasses.Heading);
            container.Add(CreateLabel(text, StyleClasses.HeadingText));
            if (modifierClass != null)
                container.AddToClassList(modifierClass);
            return container;
        }

        public Label CreateDescriptionText(string text)
        {
            return CreateLabel(text, StyleClasses.DescriptionText);
        }

        /// <summary>
        /// Unlike CreateHeading, this has no null check: the modifier goes straight onto the chip
        /// label, next to the Chip class.
        /// </summary>
        public Label CreateChip(string text, string modifierClass)
        {
            var label = CreateLabel(text, StyleClasses.Chip);
            label.AddToClassList(modifierClass);
            return label;
        }

        public Label CreateEmptyState(string text)
        {
            return CreateLabel(text, StyleClasses.EmptyState);
        }

        public VisualElement CreateTag(string text, string modifierClass)
        {
            var container = new VisualElement();
            container.AddToClassList(StyleClasses.Tag);
            container.Add(CreateLabel(text, StyleClasses.TagText));
            if (modifierClass != null)
                container.AddToClassList(modifierClass);
            return container;
        }

        /// <summary>
        /// Returns a bare TagText label with the modifier on it, for places where CreateTag's outer
        /// container is not wanted. The modifier is not null-checked here.
        /// </summary>
        public Label CreateTagText(string text, string modifierClass)
        {
            var label = CreateLabel(text, StyleClasses.TagText);
            label.AddToClassList(modifierClass);
            return label;
        }

        /// <summary>
        /// Takes the same steps as CreateLabel, with the caller choosing the class.
        /// </summary>
        public Label CreateSmallText(string text, string className)
        {
            var label = new Label(text);
            label.AddToClassList(className);
            return label;
        }

        /// <summary>
        /// Follows the same pattern as CreateTag: the ReportItem class and any modifier go on the
        /// container, and ReportItemText goes on the inner label.
        /// </summary>
        public VisualElement CreateReportItem(string text, string modifierClass)
        {
            var container = new VisualElement();
            container.AddToClassList(StyleClasses.ReportItem);
            container.Add(CreateLabel(text, StyleClasses.ReportItemText));
            if (modifierClass != null)
                container.AddToClassList(modifierClass);
            return container;
        }

        public Label CreateActionText(string text)
        {
            return CreateLabel(text, StyleClasses.ActionText);
        }

        public Label CreateErrorText(string text)
        {
            return CreateLabel(text, StyleClasses.ErrorText);
        }

        /// <summary>
        /// Puts two labels in one Row container: the name styled as secondary text and the value as
        /// strong text. For example, a name "Bones" with the value "54" shows as a muted label
        /// followed by an emphasised one.
        /// </summary>
        public VisualElement CreateInfoRow(string name, string value)
        {
            var container = new VisualElement();
            container.AddToClassList(StyleClasses.Row);
            container.Add(CreateLabel(name, StyleClasses.SecondaryText));
            container.Add(CreateLabel(value, StyleClasses.StrongText));
            return container;
        }
    }
}
