/*
 * Maps each SDKWindowType to its window class, title, utility flag and size limits, and finds an
 * already open window of a given type. The switch statements cover IMPORT, SELECT_OBJECT and
 * BUILDING_INTERACTION. Other types get null from GetWindow and fallback values from the rest.
 */
using RaldaVio.SDK.Editor.Windows;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Helpers 
{
    public static class SDKWindowHelper
    {
        /// <summary>
        /// Creates the window through SDKWindow.Generate with the concrete class for the type, and
        /// returns null for any type not listed.
        /// </summary>
        public static SDKWindow GetWindow(this SDKWindowType windowType)
        {
            switch (windowType)
            {
                case SDKWindowType.IMPORT:
                    return SDKWindow.Generate<ImportWindow>(windowType);
                case SDKWindowType.SELECT_OBJECT:
                    return SDKWindow.Generate<SelectObjectWindow>(windowType);
                case SDKWindowType.BUILDING_INTERACTION:
                    return SDKWindow.Generate<BuildingInteractionWindow>(windowType);
            }
            return null;
        }

        public static string GetTitle(this SDKWindowType windowType)
        {
            switch (windowType)
            {
                case SDKWindowType.IMPORT:
                    return aa.ý.q入();
                case SDKWindowType.SELECT_OBJECT:
                    return aa.ý.q度();
                case SDKWindowType.BUILDING_INTERACTION:
                    return aa.ý.qá();
                default:
                    // Fallback title for any type without a case of its own.
                    return aa.ý.qΣ();
            }
        }
        
        public static bool IsUtility(this SDKWindowType windowType)
        {
            // Relies on enum order: true for every type whose value is at or below
            // BUILDING_INTERACTION, false for any declared after it.
            return windowType <= SDKWindowType.BUILDING_INTERACTION;
        }

        public static Vector2 GetMaxSize(this SDKWindowType windowType)
        {
            switch (windowType)
            {
                case SDKWindowType.IMPORT:
                    return new Vector2(600f, 350f);
                case SDKWindowType.SELECT_OBJECT:
                    return new Vector2(600f, 300f);
                case SDKWindowType.BUILDING_INTERACTION:
                    return new Vector2(450f, 600f);
                default:
                    // Any type not listed falls back to 500 by 500.
                    return new Vector2(500f, 500f);
            }
        }

        /// <summary>
        /// Returns the same size as GetMaxSize for each type, so minimum and maximum match; for
        /// example, BUILDING_INTERACTION gets 450 by 600 from both.
        /// </summary>
        public static Vector2 GetMinSize(this SDKWindowType windowType)
        {
            switch (windowType)
            {
                case SDKWindowType.IMPORT:
                    return new Vector2(600f, 350f);
                case SDKWindowType.SELECT_OBJECT:
                    return new Vector2(600f, 300f);
                case SDKWindowType.BUILDING_INTERACTION:
                    return new Vector2(450f, 600f);
                default:
                    return new Vector2(500f, 500f);
            }
        }

        public static SDKWindow GetOpenedSDKWindow(this SDKWindowType windowType)
        {
            // FindObjectsOfTypeAll also returns hidden and inactive objects. The first window with
            // a matching type is returned, and null when none matches.
            var utilityWindows = Resources.FindObjectsOfTypeAll(typeof(SDKWindow));
            for (var i = 0; i < utilityWindows.Length; i++)
            {
                if (utilityWindows[i] is SDKWindow window)
                {
                    if (window != null && window.WindowType == windowType)
                        return window;
                }
            }
            return null;
        }
    }
}
