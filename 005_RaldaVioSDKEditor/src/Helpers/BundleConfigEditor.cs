/*
 * Custom inspector for a BundleObjectConfig subtype that checks whether the same GameObject also
 * carries the matching SDKConfig component. The component lookup and the two GUI styles are built
 * lazily on the first OnInspectorGUI call and cached. While no SDKConfig is found, the default
 * fields are followed by a large help box with a hint chosen by config type, and a button that
 * adds the component through BundleHelper. After the button is pressed, the lookup is rebuilt.
 */
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Helpers;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Helpers
{
    public class BundleConfigEditor<BundleConfig, SDKConfig> : UnityEditor.Editor
        where BundleConfig : BundleObjectConfig where SDKConfig : RaldaVio.SDK.Configs.SDKConfig
    {
        private bool Initialised;
        private BundleConfig _target;
        private SDKConfig _config;
        
        /// <summary>
        /// Reflects the cached lookup, not a live query. If the component is removed elsewhere,
        /// this stays true until OnEnable resets Initialised and the lookup runs again.
        /// </summary>
        private bool IsHaveComponent => _config != null;
        private GUIStyle _btnStyle;
        private GUIStyle _helpBoxStyle;

        private void OnEnable()
        {
            _target = target as BundleConfig;
            // Resetting here forces a fresh component lookup and style build each time the
            // inspector is re-enabled.
            Initialised = false;
        }


        public override void OnInspectorGUI()
        {
            // The default fields are drawn first, so the hint and button appear below them.
            base.OnInspectorGUI();

            if (!Initialised)
            {
                Initialize();
                Initialised = true;
            }

            if (!IsHaveComponent)
            {
                EditorGUILayout.LabelField(GUIContent.none, new GUIContent(GetHint(),EditorGUIUtility.IconContent(aa.ý.Û定()).image), _helpBoxStyle);
                SaveButton();
            }

        }

        private string GetHint()
        {
            // The first matching subtype wins. Any other BundleObjectConfig gets an empty hint.
            if(_target is BuildingItemConfig)
                return "Building item have no special feature, so just convert it to building object.";
            if (_target is WorldConfig)
                return "Attach this Component to the 'WORLD ROOT PREFAB OBJECT'.\nThen please complete all of the settings in the World property.";
            if (_target is AvatarConfig)
                return "Attach this Component to the 'AVATAR ROOT PREFAB OBJECT'.\nThen please complete all of the settings in the Avatar property.";
            if (_target is WearableConfig)
                return "Attach this Component to the 'WEARABLE ROOT PREFAB OBJECT'.\nThen please complete all settings in the Wearable property.";
            return string.Empty;
        }

        private string GetBtnName()
        {
            // Mirrors GetHint's type order. An unmatched type yields a button with an empty label.
            if(_target is BuildingItemConfig)
                return "Set this Building Item.";
            if (_target is WorldConfig)
                return "Create World Info";
            if (_target is AvatarConfig)
                return "Create Avatar Info";
            if (_target is WearableConfig)
                return "Create Wearable Info";
            return string.Empty;

        }

        private void SaveButton()
        {
            if(GUILayout.Button(GetBtnName(), _btnStyle))
            {
                RaldaVio.SDK.Helpers.BundleHelper.AddComponent<SDKConfig>(_target);
                // Re-queries the GameObject so _config is now set and IsHaveComponent turns true,
                // which hides the hint and button on the next repaint.
                Initialize();
            }
        }

        private void Initialize()
        {
            _config = _target.GetComponent<SDKConfig>();

            // The copy constructors let fontSize and alignment change without altering the shared
            // source styles.
            _btnStyle = new GUIStyle((GUIStyle)aa.ý.位나());
            _btnStyle.fontSize = 24;
            _btnStyle.alignment = TextAnchor.MiddleCenter;
            _helpBoxStyle = new GUIStyle(EditorStyles.helpBox);
            _helpBoxStyle.fontSize = 20;
        }
    }
}
