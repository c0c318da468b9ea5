/*
 * Builds the converter's help panel in a fixed order: an intro label, one numbered row per step
 * string, a title label, then a row of two buttons. The caller supplies the action for the
 * export-folder button. The documentation button opens a fixed address through
 * Application.OpenURL. Text comes from Strings, and styling comes from StyleClasses through the
 * shared ConverterElements helper.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Shows the numbered steps for exporting an avatar from another project.
    /// </summary>
    internal class ConverterGuide
    {
        private const string INTRO = "The Avatar Converter rebuilds an avatar from another Unity project as a Dorranix avatar in this project: meshes, rig, materials, lip sync, eyes, trails and audio. The other project is only read; nothing in it changes.";

        /// <summary>
        /// Shared element factory passed in by the caller, so labels here use the same classes as
        /// the rest of the converter UI.
        /// </summary>
        private readonly ConverterElements _elements;

        public ConverterGuide(ConverterElements elements)
        {
            _elements = elements;
        }

        /// <summary>
        /// The order of this array is the display order. The shown numbers are derived from the
        /// index, so adding or reordering entries renumbers the steps.
        /// </summary>
        private readonly string[] _steps =
        {
            Strings.ConverterGuideStep1,
            Strings.ConverterGuideStep2,
            Strings.ConverterGuideStep3,
            Strings.ConverterGuideStep4
        };

        public VisualElement Create(Action openExportsFolder)
        {
            var container = new VisualElement();

            container.Add(_elements.CreateLabel(Strings.ConverterGuideIntro, StyleClasses.DescriptionText));

            // Numbers start at 1: index 0 is shown as step "1" and index 3 as step "4".
            for (var i = 0; i < _steps.Length; i++)
                container.Add(CreateStep(i + 1, _steps[i]));

            container.Add(_elements.CreateLabel(Strings.ConverterGuideVideoTitle, StyleClasses.StrongText));

            var actions = new VisualElement();
            actions.AddToClassList(StyleClasses.ButtonRow);
            actions.Add(CreateButton(Strings.ConverterGuideDocsButton, () => Application.OpenURL(Strings.ConverterGuideDocsUrl), null));
            actions.Add(CreateButton(Strings.ConverterGuideOpenExportFolder, openExportsFolder, StyleClasses.DangerButton));
            container.Add(actions);

            return container;
        }

        private VisualElement CreateStep(int number, string text)
        {
            var step = new VisualElement();
            step.AddToClassList(StyleClasses.Step);
            // InvariantCulture keeps the step number in plain digits whatever the editor's culture
            // settings are.
            step.Add(_elements.CreateLabel(number.ToString(CultureInfo.InvariantCulture), StyleClasses.StepNumber));
            step.Add(_elements.CreateLabel(text, StyleClasses.StepText));
            return step;
        }

        /// <summary>
        /// The click action is handed to the Button constructor. A null modifier leaves only the
        /// base Button class.
        /// </summary>
        private Button CreateButton(string text, Action onClick, string modifierClass)
        {
            var button = new Button(onClick) { text = text };
            button.AddToClassList(StyleClasses.Button);
            if (modifierClass != null)
                button.AddToClassList(modifierClass);
            return button;
        }
    }
}
