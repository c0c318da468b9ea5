/*
 * Builds paths in the system temp folder for the directory that holds the downloaded SDK update
 * package; both properties are recomputed from Path.GetTempPath on every read.
 */
using System.IO;

namespace RaldaVio.SDK.Helpers
{
    public class FilesHelper
    {
        public const string VR_Headset_Icon_Path = "VR_Headset_Icon.png";

        private const string MAIN_DIRECTORY_NAME = "RaldaVio Ltd";
        private const string SDK_DIRECTORY_NAME = "RaldaVio SDK";
        private const string SDK_UPDATE_FILE_NAME = "RaldaVioSDK.unitypackage";

        public static string SaveFolderSDK { get => Path.Combine(Path.GetTempPath(), MAIN_DIRECTORY_NAME, SDK_DIRECTORY_NAME); }
        public static string SDKUpdateFilePath { get => Path.Combine(SaveFolderSDK, SDK_UPDATE_FILE_NAME); }
    }
}
