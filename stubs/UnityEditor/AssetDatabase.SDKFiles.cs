// Stand-in for the SDK's own assets inside a Unity project (its views and images): they ship in the repository,
// in each part's folder, at the paths they have in a project ("Assets/...", "Packages/com.raldavio.sdk/..."), and
// are read from there when the opened project has no file of its own at that path.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEditor
{
    public static partial class AssetDatabase
    {
        /// <summary>Folders holding the SDK's files as a project would (the host adds the parts' folders).</summary>
        public static readonly List<string> SDKFolders = new List<string>();

        /// <summary>The project's file at an asset path, else the SDK's shipped one, else the project path.</summary>
        static string ProjectOrSDKFile(string assetPath)
        {
            var full = ToFullPath(assetPath);
            return File.Exists(full) ? full : SDKFolders.Select(d => Path.Combine(d, assetPath)).FirstOrDefault(File.Exists) ?? full;
        }
    }
}
