// Stand-in for XR Plug-in Management and OpenXR settings: assets listing loaders per build target; no devices.
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace UnityEngine.XR.Management
{
    /// <summary>
    /// Unlike XR Management's loader, this one has no Initialize, Start, Stop or Deinitialize, so
    /// no loader here can bring up a device.
    /// </summary>
    public abstract class XRLoader : ScriptableObject { }

    public class XRManagerSettings : ScriptableObject
    {
        [SerializeField] List<XRLoader> m_Loaders = new List<XRLoader>();
        public IReadOnlyList<XRLoader> activeLoaders => m_Loaders;
        public bool TryAddLoader(XRLoader loader, int index = -1)
        {
            if (loader == null || m_Loaders.Contains(loader)) return false;
            if (index < 0 || index > m_Loaders.Count) m_Loaders.Add(loader); else m_Loaders.Insert(index, loader);
            return true;
        }
        public bool TryRemoveLoader(XRLoader loader) => m_Loaders.Remove(loader);
    }

    public class XRGeneralSettings : ScriptableObject
    {
        [SerializeField] XRManagerSettings m_LoaderManagerInstance;
        public XRManagerSettings AssignedSettings { get => m_LoaderManagerInstance; set => m_LoaderManagerInstance = value; }
        /// <summary>The settings the editor has selected (the stand-in keeps it in memory).</summary>
        public static XRGeneralSettings Instance { get; set; }
    }
}

namespace UnityEngine.XR.OpenXR
{
    public class OpenXRLoader : UnityEngine.XR.Management.XRLoader { }

    public class OpenXRSettings : ScriptableObject
    {
        public enum RenderMode { MultiPass, SinglePassInstanced }
        [SerializeField] RenderMode m_renderMode;
        public RenderMode renderMode { get => m_renderMode; set => m_renderMode = value; }
        /// <summary>The OpenXR settings of the standalone target, made on first use.</summary>
        public static OpenXRSettings Instance => instance ? instance : instance = CreateInstance<OpenXRSettings>();
        static OpenXRSettings instance;
    }
}

namespace UnityEditor.XR.Management
{
    public class XRGeneralSettingsPerBuildTarget : ScriptableObject
    {
        [SerializeField] List<BuildTargetGroup> keys = new List<BuildTargetGroup>();
        [SerializeField] List<UnityEngine.XR.Management.XRGeneralSettings> values = new List<UnityEngine.XR.Management.XRGeneralSettings>();

        public UnityEngine.XR.Management.XRGeneralSettings SettingsForBuildTarget(BuildTargetGroup group)
        {
            var i = keys.IndexOf(group);
            return i >= 0 ? values[i] : null;
        }
        public void SetSettingsForBuildTarget(BuildTargetGroup group, UnityEngine.XR.Management.XRGeneralSettings settings)
        {
            var i = keys.IndexOf(group);
            if (i >= 0) values[i] = settings; else { keys.Add(group); values.Add(settings); }
        }
    }
}
