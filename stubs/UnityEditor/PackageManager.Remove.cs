// Stand-in for UnityEditor.PackageManager's Client.Remove (takes a package out of the project's
// Packages/manifest.json) and the PackageInfo members the Packages Manager reads: a package named
// com.unity.modules.* is one of the Editor's built-in modules (type "module").
using Newtonsoft.Json.Linq;

namespace UnityEditor.PackageManager
{
    public partial class PackageInfo
    {
        public string description { get; internal set; }
        public string type => name != null && name.StartsWith("com.unity.modules.") ? "module" : "";
    }

    public static partial class Client
    {
        public static Requests.RemoveRequest Remove(string packageName)
        {
            var manifest = ReadManifest();
            if (((JObject)manifest["dependencies"])?.Remove(packageName) != true)
                return new Requests.RemoveRequest { PackageIdOrName = packageName, Status = StatusCode.Failure, Error = new Error { errorCode = ErrorCode.NotFound, message = "Package " + packageName + " is not in the project's manifest" } };
            WriteManifest(manifest);
            return new Requests.RemoveRequest { PackageIdOrName = packageName, Status = StatusCode.Success };
        }
    }
}

namespace UnityEditor.PackageManager.Requests
{
    public sealed class RemoveRequest : Request
    {
        public string PackageIdOrName { get; internal set; }
    }
}
