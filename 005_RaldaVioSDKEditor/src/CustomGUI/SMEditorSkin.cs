using UnityEngine;

namespace RaldaVio.SDK.Editor.CustomGUI
{
    /// <summary>The SDK's editor skin: the styles its custom controls draw with.</summary>
    public class SMEditorSkin
    {
        public static SMEditorSkin Instance { get; } = new SMEditorSkin();

        public GUIStyle SliderStyle => GUI.skin.horizontalSlider;
    }
}
