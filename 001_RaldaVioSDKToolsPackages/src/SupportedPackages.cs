/*
 * The packages the Packages Manager requires, as plain data: for each one its package id, display name,
 * required version and description. The first commit held no values for them; these are stand-in values
 * chosen from the constants' names (ids in reverse-domain form, every required version 1.0.0, short
 * descriptions), not read from any registry. PACKAGES_TYPE is the type of the editor's built-in module
 * packages, which the additional list leaves out.
 */
namespace RaldaVio.SDK.Tools.Data
{
    /// <summary>
    /// Each package is a group of four string constants whose names share one stem: the id, then
    /// _DISPLAY_NAME, _REQUIRED_VERSION and _DESCRIPTION. Because they are const, their values are
    /// copied into every assembly that reads them when that assembly compiles. A changed value
    /// reaches such an assembly only after it is rebuilt.
    /// </summary>
    public static class SupportedPackages
    {
        public const string VRC_SDK_BASE_NAME = "com.vrchat.base";
        public const string VRC_SDK_BASE_DISPLAY_NAME = "VRChat SDK - Base";
        public const string VRC_SDK_BASE_REQUIRED_VERSION = "1.0.0";
        public const string VRC_SDK_BASE_DESCRIPTION = "Common base of the VRChat SDKs.";

        public const string UDON_NAME = "com.vrchat.udon";
        public const string UDON_DISPLAY_NAME = "Udon";
        public const string UDON_REQUIRED_VERSION = "1.0.0";
        public const string UDON_DESCRIPTION = "Udon scripting for worlds.";

        /// <summary>
        /// This id begins with the whole of VRC_SDK_BASE_NAME followed by a dot. A test of whether
        /// an id starts with the base id therefore accepts this one too, and only a full comparison
        /// tells the two apart.
        /// </summary>
        public const string VRC_SDK_BASE_WORLDS_NAME = "com.vrchat.base.worlds";
        public const string VRC_SDK_BASE_WORLDS_DISPLAY_NAME = "VRChat SDK - Base Worlds";
        public const string VRC_SDK_BASE_WORLDS_REQUIRED_VERSION = "1.0.0";
        public const string VRC_SDK_BASE_WORLDS_DESCRIPTION = "Base of the VRChat worlds SDK.";

        /// <summary>
        /// Unlike the three groups above, this id constant has no _NAME suffix. The group's other
        /// three constants still use the usual suffixes on the VRC_SDK_AVATARS stem.
        /// </summary>
        public const string VRC_SDK_AVATARS = "com.vrchat.avatars";
        public const string VRC_SDK_AVATARS_DISPLAY_NAME = "VRChat SDK - Avatars";
        public const string VRC_SDK_AVATARS_REQUIRED_VERSION = "1.0.0";
        public const string VRC_SDK_AVATARS_DESCRIPTION = "VRChat avatar components, read when converting avatars.";

        /// <summary>
        /// The stem of the other three names here is the full id constant name,
        /// VRC_SDK_WORLDS_NAME. They therefore read VRC_SDK_WORLDS_NAME_DISPLAY_NAME and so on, not
        /// VRC_SDK_WORLDS_DISPLAY_NAME.
        /// </summary>
        public const string VRC_SDK_WORLDS_NAME = "com.vrchat.worlds";
        public const string VRC_SDK_WORLDS_NAME_DISPLAY_NAME = "VRChat SDK - Worlds";
        public const string VRC_SDK_WORLDS_NAME_REQUIRED_VERSION = "1.0.0";
        public const string VRC_SDK_WORLDS_NAME_DESCRIPTION = "VRChat world components, read when converting worlds.";

        /// <summary>
        /// Like VRC_SDK_AVATARS, this id and the four after it have no _NAME suffix on their
        /// constant names. All five of these ids begin with the same three dotted segments.
        /// </summary>
        public const string DORRANIX_UDON = "com.raldavio.dorranix.udon";
        public const string DORRANIX_UDON_DISPLAY_NAME = "Dorranix Udon";
        public const string DORRANIX_UDON_REQUIRED_VERSION = "1.0.0";
        public const string DORRANIX_UDON_DESCRIPTION = "Udon support for Dorranix worlds.";

        public const string DORRANIX_SHARED = "com.raldavio.dorranix.shared";
        public const string DORRANIX_SHARED_DISPLAY_NAME = "Dorranix Shared";
        public const string DORRANIX_SHARED_REQUIRED_VERSION = "1.0.0";
        public const string DORRANIX_SHARED_DESCRIPTION = "Code shared by the Dorranix SDKs.";

        public const string DORRANIX_AVATARS_SDK = "com.raldavio.dorranix.avatars";
        public const string DORRANIX_AVATARS_SDK_DISPLAY_NAME = "Dorranix Avatars SDK";
        public const string DORRANIX_AVATARS_SDK_REQUIRED_VERSION = "1.0.0";
        public const string DORRANIX_AVATARS_SDK_DESCRIPTION = "Builds and uploads Dorranix avatars.";

        public const string DORRANIX_WORLDS_SDK = "com.raldavio.dorranix.worlds";
        public const string DORRANIX_WORLDS_SDK_DISPLAY_NAME = "Dorranix Worlds SDK";
        public const string DORRANIX_WORLDS_SDK_REQUIRED_VERSION = "1.0.0";
        public const string DORRANIX_WORLDS_SDK_DESCRIPTION = "Builds and uploads Dorranix worlds.";

        public const string DORRANIX_EMOTES = "com.raldavio.dorranix.emotes";
        public const string DORRANIX_EMOTES_DISPLAY_NAME = "Dorranix Emotes";
        public const string DORRANIX_EMOTES_REQUIRED_VERSION = "1.0.0";
        public const string DORRANIX_EMOTES_DESCRIPTION = "Emotes for Dorranix avatars.";

        /// <summary>
        /// This is a single value with no display name, version or description beside it, so it is
        /// not one package's group.
        /// </summary>
        public const string PACKAGES_TYPE = "module";
    }
}
