/*
 * Holds an avatar's editor-side state next to its AvatarConfig component and turns that config
 * into the upload description. The hidden fields keep foldout, preview and setup flags on the
 * component without showing them in the default inspector. GetBundleDTO reads from Config, so
 * Config must be set before it is called. GetValidationData hands out one persistent list in which
 * validation results accumulate.
 */
using System.Collections.Generic;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Avatars;
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Validation;
using UnityEditor;
using UnityEngine;


namespace RaldaVio.SDK.Configs
{
    /// <summary>
    /// RequireComponent makes Unity add an AvatarConfig to the same GameObject, but Config itself
    /// is only a field and is not filled in here.
    /// </summary>
    [RequireComponent(typeof(AvatarConfig))]
    public class AvatarSDKConfig : SDKConfigWrapper<AvatarConfig>
    {
        [HideInInspector]
        public float LipSyncValue = 0.0f;

        [HideInInspector]
        public bool LipSyncIsOpen = false;

        [HideInInspector]
        public bool AnimationsIsOpen = false;

        [HideInInspector]
        public bool GesturesIsOpen = false;

        [HideInInspector]
        public bool FaceTrackingIsOpen = false;

        [HideInInspector]
        public bool GesturesLeftHandIsOpen = false;

        [HideInInspector]
        public bool GesturesRightHandIsOpen = false;

        [HideInInspector]
        public bool InfoIsOpen = false;

        [HideInInspector]
        public bool LipSyncIsVisualise = false;

        [HideInInspector]
        public bool visemeLipSyncIsSetup = false;

        [HideInInspector]
        public bool FaceTrackingIsSetup = false;

        [HideInInspector]
        public bool FaceTrackingHideUnusedParam = false;

        [HideInInspector]
        public string FaceTrackingSearch;

        /// <summary>
        /// Both arrays stay null until something assigns them; nothing here sizes them.
        /// </summary>
        [HideInInspector]
        public bool[] visemeLipSyncIsVisualise;

        [HideInInspector]
        public bool[] FaceTrackingIsVisualise;

        [HideInInspector]
        public float FaceTrackingBlendshapeValue = 0.0f;

        [HideInInspector]
        public bool ViewPosIsDisplay = true;

        [HideInInspector]
        public bool EyeTrackingIsOpen = false;

        [HideInInspector]
        public bool EyeMovementsIsOpen = false;

        [HideInInspector]
        public bool UpdatedLipSyncMethod = false;

        [HideInInspector]
        public List<ValidationDataItem> ValidationData;

        [HideInInspector]
        public FallbackShaderType FallbackShader;
        [HideInInspector]
        public bool FallbackRequired = false;
        [HideInInspector]
        public bool CameraPositionIsConfirmed = false;
        [HideInInspector]
        public GameObject CustomFallback;
        [HideInInspector]
        public bool OverrideFallbackPreviewSettings = false;
        [HideInInspector]
        public bool FallbackPreviewPreserveSurfaceCurvature = false;
        [HideInInspector]
        public bool FallbackPreviewUseBarycentricInterpolation = false;

        public override AssetBundleDTO GetBundleDTO()
        {
            // Id is always 0 here. Category, Gender and Tags are copied from Config, and
            // Attributes takes the Container of Config.Attributes, so a null Config or Attributes
            // throws.
            var avatarDto = new AvatarDTO()
            {
                Id = 0,
                Category = Config.Category,
                Attributes = Config.Attributes.Container,
                Gender = Config.Gender,
                Tags = Config.Tags
            };
            return avatarDto;
        }

        /// <summary>
        /// Starts at unit scale until something records another value.
        /// </summary>
        [HideInInspector]
        public Vector3 LastValidatedScale = Vector3.one;

        public override List<ValidationDataItem> GetValidationData()
        {
            // Created on the first request and kept, so later calls return the same list and
            // anything added to it stays on the component.
            if (ValidationData == null)
            {
                ValidationData = new List<ValidationDataItem>();
            }

            return ValidationData;
        }
    }
}
