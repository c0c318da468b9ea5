/*
 * Sets up the converter's information overlay: the guide content is added to the scroll body once,
 * and the open and close buttons show or hide the overlay by removing or adding the hidden class.
 */
using System;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class InfoPanel
    {
        private const string HIDDEN_CLASS = "hidden";

        private readonly VisualElement _overlay;

        public InfoPanel(VisualElement root, ConverterGuide guide, Action openExportsFolder)
        {
            _overlay = root.Q<VisualElement>("info-overlay");

            ScrollView body = root.Q<ScrollView>("info-body");
            body.Add(guide.Create(openExportsFolder));

            root.Q<Button>("info-open").clicked += () => _overlay.RemoveFromClassList(HIDDEN_CLASS);
            root.Q<Button>("info-close").clicked += () => _overlay.AddToClassList(HIDDEN_CLASS);
        }
    }
}
