/*
 * Declares the base classes that every asset config component derives from. SDKConfig is the
 * non-generic MonoBehaviour that editor code can handle through ISDKConfig. SDKConfigWrapper adds
 * a typed Config reference plus the name, description, preview and build-size fields shared by all
 * asset kinds.
 */
using System.Collections.Generic;
using UnityEngine;
using RaldaVio.SDK.Validation;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;


namespace RaldaVio.SDK.Configs
{
    /// <summary>
    /// The Basic non template-based implementation of <see cref="ISDKConfig"/> .<br/>
    /// Creation reason: templates do not support non-generic inheritance for inspector visibility, 
    /// and a non-generic interface is required for editor window functionality
    /// </summary>
    public abstract class SDKConfig : MonoBehaviour, ISDKConfig
    {
        public abstract AssetBundleDTO GetBundleDTO();
        public abstract List<ValidationDataItem> GetValidationData();
    }
    /// <summary>
    /// Subclasses choose the config type, such as AvatarConfig, and read it through Config.
    /// </summary>
    public abstract class SDKConfigWrapper<BundleConfig> : SDKConfig where BundleConfig : BundleObjectConfig
    {
        [HideInInspector]
        public BundleConfig Config;

        /// <summary>
        /// Temporary Texture preview storage for all file formats
        /// </summary>
        [HideInInspector]
        public Texture2D PreviewTexture;

        [HideInInspector]
        public string AssetName = string.Empty;

        [HideInInspector]
        public string AssetDescription = string.Empty;

        [HideInInspector]
        public string PreviewPicturePath = "";

        [HideInInspector]
        public bool BoundsIsDisplay = false;

        /// <summary>
        /// Starts at -1, which no real byte count can equal.
        /// </summary>
        [HideInInspector]
        public long LastBuildSizeBytes = -1;
    }
}
