/*
 * Extension helpers for UI Toolkit: SetActive shows or hides an element by switching its display
 * style between Flex and None, and ColorHex turns a hex string into a Color.
 */
using UnityEngine.UIElements;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Helpers
{
    public static class UIToolkitHelper
    {
        public static void SetActive(this VisualElement element, bool isActive)
        {
            element.style.display = isActive ? DisplayStyle.Flex : DisplayStyle.None;
        }

        public static Color ColorHex(string hexa)
        {
            // A '#' is added in front, so callers pass only the digits, e.g. "FF8800"; the parse
            // result flag is not checked.
            UnityEngine.ColorUtility.TryParseHtmlString("#" + hexa, out Color result);
            return result;
        }
        public static void SetActive(this Label element, bool isActive)
        {
            element.style.display = isActive ? DisplayStyle.Flex : DisplayStyle.None;
        }
    }
}
