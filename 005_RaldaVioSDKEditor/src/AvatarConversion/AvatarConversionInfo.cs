/*
 * Compile-time string constants for the avatar conversion pipeline: log and window labels, the
 * project folder for imported assets with its per-asset subfolder names, folder names for an
 * inbox, the exporter package location, and the URP shader names used as conversion targets.
 */
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Shared paths and small constants used across the avatar conversion pipeline.
    /// </summary>
    internal static class AvatarConversionInfo
    {
        public const string LOG_PREFIX = "[AvatarConverter]";
        public const string WINDOW_TITLE = "Avatar Converter";
        public const string PROGRESS_TITLE = "Avatar Converter";

        /// <summary>
        /// Project-relative path under Assets; the folder names after it are bare names with no
        /// path separators.
        /// </summary>
        public const string IMPORT_ROOT_FOLDER = "Assets/#User/DorranixImports";
        public const string MESHES_FOLDER = "Meshes";
        public const string TEXTURES_FOLDER = "Textures";
        public const string COMBINED_EMISSION_FOLDER = "Emission";
        public const string MASKS_FOLDER = "Masks";
        public const string MATERIALS_FOLDER = "Materials";
        public const string AUDIO_FOLDER = "Audio";

        public const string COMPANY_FOLDER_NAME = "RaldaVio";
        public const string INBOX_FOLDER_NAME = "AvatarInbox";
        public const string EXPORTER_DOWNLOAD_URL = "https://exporter.example/SDK/Current/DorranixAvatarExporter.unitypackage";
        public const string EXPORTER_PACKAGE_FOLDER = "Packages/com.raldavio.avatar-exporter";

        /// <summary>
        /// Full shader names, including their slash-separated menu path; a lookup by name needs
        /// this exact spelling.
        /// </summary>
        public const string URP_LIT_SHADER = "Universal Render Pipeline/Lit";
        public const string URP_SIMPLE_LIT_SHADER = "Universal Render Pipeline/Simple Lit";
        public const string URP_UNLIT_SHADER = "Universal Render Pipeline/Unlit";
        public const string URP_PARTICLES_UNLIT_SHADER = "Universal Render Pipeline/Particles/Unlit";
    }
}
