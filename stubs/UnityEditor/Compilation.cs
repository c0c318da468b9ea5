// Stand-in for UnityEditor.Compilation's CompilationPipeline and UnityEditorInternal.AssemblyDefinitionAsset:
// the project's assemblies are its .asmdef files under Assets/ (name and rootNamespace read from their JSON);
// an .asmdef file loads as an AssemblyDefinitionAsset holding its text.
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace UnityEditorInternal
{
    public partial class AssemblyDefinitionAsset : Object
    {
        public string text { get; internal set; } = "";
    }
}

namespace UnityEditor
{
    public static partial class AssetDatabase
    {
        [ModuleInitializer]
        internal static void RegisterAsmdefImporter()
        {
            Importers[".asmdef"] = (full, type) =>
            {
                var asset = new UnityEditorInternal.AssemblyDefinitionAsset { text = File.ReadAllText(full) };
                pathOf[asset] = ToAssetPath(full);
                return asset;
            };
        }
    }
}

namespace UnityEditor.Compilation
{
    public partial class Assembly
    {
        public string name { get; internal set; }
        public string rootNamespace { get; internal set; }
    }

    public static partial class CompilationPipeline
    {
        public static Assembly[] GetAssemblies() =>
            Directory.Exists(Application.dataPath)
                ? Directory.GetFiles(Application.dataPath, "*.asmdef", SearchOption.AllDirectories).Select(f => JObject.Parse(File.ReadAllText(f)))
                    .Select(j => new Assembly { name = (string)j["name"], rootNamespace = (string)j["rootNamespace"] ?? "" }).ToArray()
                : new Assembly[0];
    }
}
