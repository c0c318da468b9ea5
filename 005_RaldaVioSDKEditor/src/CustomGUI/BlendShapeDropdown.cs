/*
 * Shows a Unity AdvancedDropdown that lists blend shape names under a leading "None" entry and a
 * separator, and reports the picked name through a callback given at construction. BuildRoot
 * builds the item tree each time the dropdown is shown. ItemSelected turns the None entry into an
 * empty string before it invokes the callback.
 */
using System;
using UnityEditor.IMGUI.Controls;
using UnityEngine;

namespace RaldaVio.SDK.Editor.CustomGUI
{
    public class BlendShapeDropdown : AdvancedDropdown
    {
        public const string NONE_ITEM_NAME = "None";
        
        private const float MINIMUM_HEIGHT = 150;
        private readonly string[] _blendShapeNames;
        private readonly Action<string> _selectionChanged;

        public BlendShapeDropdown(string[] blendShapeNames, Action<string> selectionChanged) 
            : base(new AdvancedDropdownState())
        {
            _blendShapeNames = blendShapeNames;
            _selectionChanged = selectionChanged;
            minimumSize = new Vector2(0, MINIMUM_HEIGHT);
        }
        
        protected override AdvancedDropdownItem BuildRoot()
        {
            AdvancedDropdownItem root = new AdvancedDropdownItem("");
            root.AddChild(new AdvancedDropdownItem(NONE_ITEM_NAME));
            root.AddSeparator();
            
            // A null name array still gives a list that holds only the None entry.
            if (_blendShapeNames != null)
            {
                foreach (var shapeName in _blendShapeNames)
                {
                    root.AddChild(new AdvancedDropdownItem(shapeName));
                }
            }

            return root;
        }

        protected override void ItemSelected(AdvancedDropdownItem item)
        {
            // Picking None sends string.Empty, so a blend shape that is itself named "None" is
            // also reported as empty. A null callback makes a selection do nothing.
            _selectionChanged?.Invoke(item.name == NONE_ITEM_NAME ? string.Empty : item.name);
        }
    }
}
