/*
 * Registers editor menu commands under one top-level menu, each opening a window or running the
 * settings check.
 */
using System;
using Newtonsoft.Json.Linq;
using RaldaVio.Bundles;
using RaldaVio.Common;
using RaldaVio.Helpers;
using RaldaVio.SDK;
using RaldaVio.SDK.Editor;
using RaldaVio.SDK.Editor.Helpers.UnitySettings;
using RaldaVio.SDK.Editor.UIToolkitWindows;
using Unity.EditorCoroutines.Editor;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor
{
    public class Menu
    {
        /// <summary>
        /// The third MenuItem argument is the sort priority, so items appear ordered 1, 2, 3, 5, 6,
        /// 7 rather than in declaration order; World Testing (5) sits above Check And Fix Settings
        /// (6).
        /// </summary>
        [MenuItem("Dorranix SDK/Welcome Window", false, 1)]
        public static void GetWelcomeWindow() => WindowWelcome.ShowWindow();


        [MenuItem("Dorranix SDK/Dorranix Window", false, 2)]
        public static void GetMainWindow() => WindowDorranixMain.GetOrCreateWindow();


        [MenuItem("Dorranix SDK/Check Update Window", false, 3)]
        public static void GetCheckUpdate() => WindowUpdateSDK.ShowWindow();

        [MenuItem("Dorranix SDK/Check And Fix Settings", false, 6)]
        public static void CheckAndFixSettings()
        {
            // The confirmation dialog appears only when Enforce returns false; a true result
            // closes silently.
            if (!UnitySettingsEnforcer.Enforce(true))
            {
                EditorUtility.DisplayDialog("Unity Editor Settings", "The settings are now configured for better safety", "OK");
            }
        }
        [MenuItem("Dorranix SDK/World Testing Window", false, 5)]
        public static void GetWorldTestingWindow() => WindowWorldTesting.ShowWindow();

        [MenuItem("Dorranix SDK/Avatar Converter", false, 7)]
        public static void GetAvatarConverterWindow() => AvatarConversion.AvatarConverterWindow.ShowWindow();

    }
}
