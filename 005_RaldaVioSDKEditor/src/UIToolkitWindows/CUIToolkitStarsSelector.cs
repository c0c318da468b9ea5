/*
 * Turns five checkboxes inside a named container into a star rating. Clicking a star turns it and
 * every lower star on, turns the higher ones off, and reports a count from 1 to 5. Hovering
 * previews the same fill through forced visual states, and leaving restores them. Both handlers
 * index the shared CheckBoxStars array, so all five slots are filled in the constructor.
 */
using System;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.UIToolkitWindows {
    public class CUIToolkitStarsSelector {
        private readonly Action<int> OnStarsChangedCallback;
        /// <summary>
        /// The size is fixed at five, and the loops below also hard-code 5, so resizing needs both
        /// changed.
        /// </summary>
        private readonly CUIToolkitCheckbox[] CheckBoxStars = new CUIToolkitCheckbox[5];

        public CUIToolkitStarsSelector(VisualElement pageRoot, string name, Action<int> onStarsChangedCallback = null) {
            OnStarsChangedCallback = onStarsChangedCallback;
            var starsContainer = pageRoot.Q<VisualElement>(name);
            // Child names "1" to "5" map to indices 0 to 4. Each lambda captures its own constant
            // index and ignores the checkbox's new value.
            CheckBoxStars[0] = new CUIToolkitCheckbox(starsContainer, "1", true, _ => SetStarsAmountFromIndex(0), hoverState => SetStarspreviewFromIndex(0, hoverState));
            CheckBoxStars[1] = new CUIToolkitCheckbox(starsContainer, "2", true, _ => SetStarsAmountFromIndex(1), hoverState => SetStarspreviewFromIndex(1, hoverState));
            CheckBoxStars[2] = new CUIToolkitCheckbox(starsContainer, "3", true, _ => SetStarsAmountFromIndex(2), hoverState => SetStarspreviewFromIndex(2, hoverState));
            CheckBoxStars[3] = new CUIToolkitCheckbox(starsContainer, "4", true, _ => SetStarsAmountFromIndex(3), hoverState => SetStarspreviewFromIndex(3, hoverState));
            CheckBoxStars[4] = new CUIToolkitCheckbox(starsContainer, "5", true, _ => SetStarsAmountFromIndex(4), hoverState => SetStarspreviewFromIndex(4, hoverState));
        }

        /// <summary>
        /// Clicking index 2 sets boxes 0–2 on and 3–4 off, then passes 3 to the callback. Clicking
        /// an already filled star reports its count again rather than clearing it.
        /// </summary>
        private void SetStarsAmountFromIndex(int index) {
            for (var i = 0; i < 5; i++)
                CheckBoxStars[i].SetValue(index >= i);

            if (OnStarsChangedCallback != null) OnStarsChangedCallback(index+1);
        }
        
        private void SetStarspreviewFromIndex(int index, bool hoverState) {
            // On hover entry, stars up to the hovered index are forced to the filled look and the
            // rest to the empty look. On exit, every star is restored.
            if (hoverState)
                for (var i = 0; i < 5; i++)
                    if (index >= i)
                        CheckBoxStars[i].ForceVisualState(false, true);
                    else
                        CheckBoxStars[i].ForceVisualState(false, false);
            else
                for(var i = 0; i < 5; i++)
                    CheckBoxStars[i].RestoreVisualState();
        }
    }
}
