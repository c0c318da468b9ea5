// Stand-in for UnityEditor.PackageManager's Client: List and Add read and edit the project's
// Packages/manifest.json ("dependencies": name -> version); the requests are complete when returned.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEditor.PackageManager
{
    public enum StatusCode { InProgress = 0, Success = 1, Failure = 2 }
    public enum ErrorCode { Unknown, NotFound, Forbidden, InvalidParameter, Conflict }

    public class Error
    {
        public ErrorCode errorCode { get; internal set; }
        public string message { get; internal set; }
    }

    public partial class PackageInfo
    {
        public string name { get; internal set; }
        public string version { get; internal set; }
        public string displayName { get; internal set; }
        public string packageId => name + "@" + version;
    }

    public class PackageCollection : IEnumerable<PackageInfo>
    {
        readonly List<PackageInfo> items;
        internal PackageCollection(IEnumerable<PackageInfo> items) { this.items = items.ToList(); }
        public IEnumerator<PackageInfo> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static partial class Client
    {
        static string ManifestPath => Path.Combine(AssetDatabase.ProjectFolder, "Packages", "manifest.json");

        internal static JObject ReadManifest() => File.Exists(ManifestPath) ? JObject.Parse(File.ReadAllText(ManifestPath)) : new JObject { ["dependencies"] = new JObject() };
        internal static void WriteManifest(JObject manifest)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ManifestPath));
            File.WriteAllText(ManifestPath, manifest.ToString());
        }

        static IEnumerable<PackageInfo> Installed() =>
            ((JObject)ReadManifest()["dependencies"] ?? new JObject()).Properties().Select(p => new PackageInfo { name = p.Name, version = (string)p.Value, displayName = p.Name });

        public static Requests.ListRequest List() => List(false, false);
        public static Requests.ListRequest List(bool offlineMode) => List(offlineMode, false);
        /// <summary>
        /// Both flags are ignored and only the manifest's direct entries come back. Version is the
        /// raw manifest string, and displayName is the package name, unlike Unity, which lists
        /// resolved packages with their own display names.
        /// </summary>
        public static Requests.ListRequest List(bool offlineMode, bool includeIndirectDependencies) =>
            new Requests.ListRequest { Status = StatusCode.Success, Result = new PackageCollection(Installed()) };

        /// <summary>Adds "name" or "name@version" to the manifest (a version-less name keeps its version or gets "latest").</summary>
        public static Requests.AddRequest Add(string identifier)
        {
            var at = identifier.IndexOf('@');
            var name = at < 0 ? identifier : identifier.Substring(0, at);
            var manifest = ReadManifest();
            var deps = (JObject)manifest["dependencies"] ?? (JObject)(manifest["dependencies"] = new JObject());
            // The literal "latest" is written to the manifest and the name is not checked against
            // any registry, unlike Unity, which resolves a concrete version or fails on an unknown
            // package.
            var version = at < 0 ? (string)deps[name] ?? "latest" : identifier.Substring(at + 1);
            if (string.IsNullOrEmpty(name))
                return new Requests.AddRequest { Status = StatusCode.Failure, Error = new Error { errorCode = ErrorCode.InvalidParameter, message = "No package name: " + identifier } };
            deps[name] = version;
            WriteManifest(manifest);
            return new Requests.AddRequest { Status = StatusCode.Success, Result = new PackageInfo { name = name, version = version, displayName = name } };
        }
    }
}

namespace UnityEditor.PackageManager.Requests
{
    public abstract class Request
    {
        public StatusCode Status { get; internal set; }
        public Error Error { get; internal set; }
        public bool IsCompleted => Status != StatusCode.InProgress;
    }

    public abstract class Request<T> : Request
    {
        public T Result { get; internal set; }
    }

    public sealed class ListRequest : Request<PackageCollection> { }
    public sealed class AddRequest : Request<PackageInfo> { }
}
