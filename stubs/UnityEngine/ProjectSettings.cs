// Stand-in for UnityEngine's project-wide settings: GraphicsSettings, QualitySettings and render pipeline assets.
// Each settings object lives in its ProjectSettings/*.asset file of the open project (the editor stand-in loads
// and saves it through ProjectSettingsLoader); its serialized fields carry Unity's property names.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Direct3D11 = 2, Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Direct3D12 = 18, Vulkan = 21 }

    public abstract class RenderPipelineAsset : ScriptableObject { }
    public abstract class RenderPipeline { }
    public abstract class RenderPipelineGlobalSettings : ScriptableObject { }

    public sealed partial class GraphicsSettings : Object
    {
        [SerializeField] RenderPipelineAsset m_CustomRenderPipeline;
        [SerializeField] List<RenderPipelineGlobalSettings> m_SRPDefaultSettings = new List<RenderPipelineGlobalSettings>();

        static GraphicsSettings Current => ProjectSettingsLoader.Load<GraphicsSettings>("ProjectSettings/GraphicsSettings.asset");

        public static RenderPipelineAsset defaultRenderPipeline
        {
            get => Current.m_CustomRenderPipeline;
            set { Current.m_CustomRenderPipeline = value; ProjectSettingsLoader.Save(Current); }
        }
        public static RenderPipelineAsset renderPipelineAsset { get => defaultRenderPipeline; set => defaultRenderPipeline = value; }
        public static RenderPipelineAsset currentRenderPipeline => QualitySettings.renderPipeline ?? defaultRenderPipeline;

        /// <summary>The global settings registered for a pipeline type (matched by the settings' type name).</summary>
        public static RenderPipelineGlobalSettings GetSettingsForRenderPipeline<T>() where T : RenderPipeline =>
            Current.m_SRPDefaultSettings.FirstOrDefault(s => s != null && s.GetType().Name.StartsWith(typeof(T).Name));
        /// <summary>
        /// T is unused in this stub: an entry is replaced when its settings type matches, whereas
        /// Unity keys the registration by the pipeline type.
        /// </summary>
        public static void RegisterRenderPipelineSettings<T>(RenderPipelineGlobalSettings settings) where T : RenderPipeline
        {
            Current.m_SRPDefaultSettings.RemoveAll(s => s == null || s.GetType() == settings.GetType());
            Current.m_SRPDefaultSettings.Add(settings);
            ProjectSettingsLoader.Save(Current);
        }
    }

    /// <summary>Set by the editor stand-in: loads (making it when missing) and saves a ProjectSettings asset.</summary>
    public static class ProjectSettingsLoader
    {
        public static Func<string, Type, Object> LoadHook;
        public static Action<Object> SaveHook;
        static readonly Dictionary<Type, Object> fallback = new Dictionary<Type, Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (LoadHook?.Invoke(path, typeof(T)) is T loaded) return loaded;
            if (!fallback.TryGetValue(typeof(T), out var o)) fallback[typeof(T)] = o = (Object)Activator.CreateInstance(typeof(T), true);
            return (T)o;
        }
        public static void Save(Object settings) => SaveHook?.Invoke(settings);
    }
}

namespace UnityEngine
{
    public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }
    public enum StereoRenderingPath { MultiPass = 0, SinglePass = 1, Instancing = 2 }

    public sealed partial class QualitySettings : Object
    {
        [Serializable]
        public class QualityLevel
        {
            public string name = "";
            public RenderPipelineAsset customRenderPipeline;
            public int pixelLightCount = 4;
            public int antiAliasing;
            public float shadowDistance = 40f;
        }

        [SerializeField] int m_CurrentQuality;
        [SerializeField] QualityLevel[] m_QualitySettings = { new QualityLevel { name = "Low" }, new QualityLevel { name = "Medium" }, new QualityLevel { name = "High" } };

        static QualitySettings Current => ProjectSettingsLoader.Load<QualitySettings>("ProjectSettings/QualitySettings.asset");

        public static string[] names => Current.m_QualitySettings.Select(l => l.name).ToArray();
        public static int GetQualityLevel() => Current.m_CurrentQuality;
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        /// <summary>
        /// applyExpensiveChanges is ignored here, whereas Unity uses it to decide whether expensive
        /// changes such as anti-aliasing are applied.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { Current.m_CurrentQuality = Mathf.Clamp(index, 0, Current.m_QualitySettings.Length - 1); ProjectSettingsLoader.Save(Current); }
        public static RenderPipelineAsset renderPipeline
        {
            get => Current.m_QualitySettings.ElementAtOrDefault(Current.m_CurrentQuality)?.customRenderPipeline;
            set { var l = Current.m_QualitySettings.ElementAtOrDefault(Current.m_CurrentQuality); if (l != null) { l.customRenderPipeline = value; ProjectSettingsLoader.Save(Current); } }
        }
        public static RenderPipelineAsset GetRenderPipelineAssetAt(int index) => Current.m_QualitySettings.ElementAtOrDefault(index)?.customRenderPipeline;
    }
}
