// Stand-in for UnityEditor.PlayerSettings, the tag manager, build targets and the ProjectSettings assets: each
// settings object is kept in its ProjectSettings/*.asset file (the stand-in's JSON form), made with Unity's
// defaults when the file is missing; serialized fields carry Unity's property names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEditor.Build;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

namespace UnityEditor.Build
{
    public struct NamedBuildTarget : IEquatable<NamedBuildTarget>
    {
        public string TargetName { get; }
        NamedBuildTarget(string name) { TargetName = name; }
        public static readonly NamedBuildTarget Standalone = new NamedBuildTarget("Standalone");
        public static readonly NamedBuildTarget Android = new NamedBuildTarget("Android");
        public static NamedBuildTarget FromBuildTargetGroup(BuildTargetGroup group) => new NamedBuildTarget(group.ToString());
        public bool Equals(NamedBuildTarget o) => TargetName == o.TargetName;
        public override bool Equals(object o) => o is NamedBuildTarget n && Equals(n);
        public override int GetHashCode() => TargetName?.GetHashCode() ?? 0;
    }
}

namespace UnityEditor
{
    public enum BuildTarget { StandaloneOSX = 2, StandaloneWindows = 5, iOS = 9, Android = 13, StandaloneWindows64 = 19, WebGL = 20, StandaloneLinux64 = 24 }
    public enum BuildTargetGroup { Unknown = 0, Standalone = 1, iOS = 4, Android = 7, WebGL = 13 }
    public enum ApiCompatibilityLevel { NET_2_0 = 1, NET_2_0_Subset = 2, NET_4_6 = 3, NET_Web = 4, NET_Micro = 5, NET_Standard_2_0 = 6, NET_Standard = 6, NET_Unity_4_8 = 3 }
    public enum ScriptingImplementation { Mono2x = 0, IL2CPP = 1, WinRTDotNET = 2 }

    public static class ProjectSettingsFiles
    {
        /// <summary>The settings object of a ProjectSettings asset path, loaded from its file or made and saved.</summary>
        public static Object Load(string path, Type type)
        {
            if (!File.Exists(AssetDatabase.ToFullPath(path)))
            {
                var made = (Object)Activator.CreateInstance(type, true);
                AssetDatabase.CreateAsset(made, path);
                return made;
            }
            return AssetDatabase.LoadAssetAtPath(path, type);
        }

        static readonly Dictionary<string, Type> Known = new Dictionary<string, Type>
        {
            ["ProjectSettings/ProjectSettings.asset"] = typeof(PlayerSettings),
            ["ProjectSettings/QualitySettings.asset"] = typeof(QualitySettings),
            ["ProjectSettings/GraphicsSettings.asset"] = typeof(GraphicsSettings),
            ["ProjectSettings/TagManager.asset"] = typeof(TagManager),
        };

        /// <summary>Makes a known ProjectSettings file when it is missing, as a Unity project always has them.</summary>
        internal static void Ensure(string path)
        {
            if (path != null && Known.TryGetValue(path, out var type) && !File.Exists(AssetDatabase.ToFullPath(path))) Load(path, type);
        }

        internal static void Hook()
        {
            ProjectSettingsLoader.LoadHook = Load;
            ProjectSettingsLoader.SaveHook = AssetDatabase.SaveAssetIfDirty;
            LayerMask.NamesHook = () => ((TagManager)Load("ProjectSettings/TagManager.asset", typeof(TagManager))).layers;
        }
    }

    public sealed partial class TagManager : Object
    {
        [SerializeField] List<string> tags = new List<string>();
        [SerializeField] internal string[] layers = new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" }.Concat(Enumerable.Repeat("", 26)).ToArray();
    }

    public sealed partial class PlayerSettings : Object
    {
        [Serializable]
        public class LightmapEncoding { public string first; public int second; }

        [SerializeField] ColorSpace m_ActiveColorSpace = ColorSpace.Gamma;
        [SerializeField] StereoRenderingPath m_StereoRenderingPath = StereoRenderingPath.MultiPass;
        [SerializeField] bool bakeCollisionMeshes_;
        [SerializeField] List<string> apiCompatibilityLevelPerPlatform = new List<string>();
        [SerializeField] List<string> scriptingBackend = new List<string>();
        [SerializeField] List<string> m_BuildTargetGraphicsAPIs = new List<string>();
        [SerializeField] List<LightmapEncoding> m_BuildTargetGroupLightmapEncodingQuality = new List<LightmapEncoding>();

        static PlayerSettings Current => (PlayerSettings)ProjectSettingsFiles.Load("ProjectSettings/ProjectSettings.asset", typeof(PlayerSettings));
        static void Save() => AssetDatabase.SaveAssetIfDirty(Current);

        static string Get(List<string> list, string key) => list.Where(e => e.StartsWith(key + "=")).Select(e => e.Substring(key.Length + 1)).FirstOrDefault();
        static void Set(List<string> list, string key, string value) { list.RemoveAll(e => e.StartsWith(key + "=")); list.Add(key + "=" + value); Save(); }

        public static ColorSpace colorSpace { get => Current.m_ActiveColorSpace; set { Current.m_ActiveColorSpace = value; Save(); } }
        public static StereoRenderingPath stereoRenderingPath { get => Current.m_StereoRenderingPath; set { Current.m_StereoRenderingPath = value; Save(); } }
        public static bool bakeCollisionMeshes { get => Current.bakeCollisionMeshes_; set { Current.bakeCollisionMeshes_ = value; Save(); } }

        public static ApiCompatibilityLevel GetApiCompatibilityLevel(NamedBuildTarget target) =>
            Enum.TryParse(Get(Current.apiCompatibilityLevelPerPlatform, target.TargetName), out ApiCompatibilityLevel l) ? l : ApiCompatibilityLevel.NET_Standard_2_0;
        public static void SetApiCompatibilityLevel(NamedBuildTarget target, ApiCompatibilityLevel level) => Set(Current.apiCompatibilityLevelPerPlatform, target.TargetName, level.ToString());
        /// <summary>
        /// Every target without an entry gives Mono2x, unlike Unity, which reports IL2CPP for iOS
        /// and WebGL, where it is the only backend.
        /// </summary>
        public static ScriptingImplementation GetScriptingBackend(NamedBuildTarget target) =>
            Enum.TryParse(Get(Current.scriptingBackend, target.TargetName), out ScriptingImplementation s) ? s : ScriptingImplementation.Mono2x;
        public static void SetScriptingBackend(NamedBuildTarget target, ScriptingImplementation backend) => Set(Current.scriptingBackend, target.TargetName, backend.ToString());

        /// <summary>A target uses the default graphics APIs until a list is set for it.</summary>
        public static bool GetUseDefaultGraphicsAPIs(BuildTarget target) => Get(Current.m_BuildTargetGraphicsAPIs, target + ".auto") != "False";
        public static void SetUseDefaultGraphicsAPIs(BuildTarget target, bool automatic) => Set(Current.m_BuildTargetGraphicsAPIs, target + ".auto", automatic.ToString());
        /// <summary>
        /// Every target without a list gets Direct3D11 and Direct3D12, unlike Unity, which gives
        /// each platform its own defaults (for example, OpenGLES or Vulkan on Android).
        /// </summary>
        public static GraphicsDeviceType[] GetGraphicsAPIs(BuildTarget target) =>
            (Get(Current.m_BuildTargetGraphicsAPIs, target.ToString()) ?? "Direct3D11,Direct3D12").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => (GraphicsDeviceType)Enum.Parse(typeof(GraphicsDeviceType), s)).ToArray();
        public static void SetGraphicsAPIs(BuildTarget target, GraphicsDeviceType[] apis) => Set(Current.m_BuildTargetGraphicsAPIs, target.ToString(), string.Join(",", apis));
    }
}
