/*
 * Shared inspector styles: Frame is the framed box the wearable inspector draws its sections in (the
 * help-box frame the building-item inspector uses for the same).
 */
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs
{
    public static partial class GUIStyles
    {
        public static GUIStyle Frame => EditorStyles.helpBox;
    }
}
