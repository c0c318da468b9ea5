// Stand-in for the Universal Render Pipeline package's assets: pipeline asset, renderer data with its features,
// post-process data and global settings. No rendering; the serialized fields carry URP's property names.
using System.Collections.Generic;

namespace UnityEngine.Rendering.Universal
{
    public class UniversalRenderPipeline : RenderPipeline { }

    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        [SerializeField] ScriptableRendererData[] m_RendererDataList = new ScriptableRendererData[1];
        [SerializeField] int m_DefaultRendererIndex;
        public ScriptableRendererData scriptableRendererData => m_RendererDataList.Length > m_DefaultRendererIndex ? m_RendererDataList[m_DefaultRendererIndex] : null;
    }

    public abstract class ScriptableRendererData : ScriptableObject
    {
        [SerializeField] List<ScriptableRendererFeature> m_RendererFeatures = new List<ScriptableRendererFeature>();
        [SerializeField] List<long> m_RendererFeatureMap = new List<long>();
        public List<ScriptableRendererFeature> rendererFeatures => m_RendererFeatures;
    }

    public class UniversalRendererData : ScriptableRendererData
    {
        [SerializeField] PostProcessData m_PostProcessData;
        public PostProcessData postProcessData { get => m_PostProcessData; set => m_PostProcessData = value; }
    }

    public abstract class ScriptableRendererFeature : ScriptableObject
    {
        [SerializeField] bool m_Active = true;
        public bool isActive => m_Active;
        public void SetActive(bool active) => m_Active = active;
    }

    /// <summary>
    /// These features have only the active flag of their base: unlike URP's, they hold no settings
    /// of their own and add no render passes.
    /// </summary>
    public class ScreenSpaceAmbientOcclusion : ScriptableRendererFeature { }
    public class DecalRendererFeature : ScriptableRendererFeature { }
    public class PostProcessData : ScriptableObject { }
    public class UniversalRenderPipelineGlobalSettings : RenderPipelineGlobalSettings { }
}
