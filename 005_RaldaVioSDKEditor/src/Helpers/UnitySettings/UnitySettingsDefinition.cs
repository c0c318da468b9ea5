using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;

namespace RaldaVio.SDK.Editor.Helpers.UnitySettings
{
    internal static class UnitySettingsDefinition
    {
        // ===============================
        // Asset paths
        // ===============================

        public const string UrpFolder                 = "Assets/Urp";
        public const string PipelineAssetPath         = "Assets/Urp/UniversalRender.asset";
        public const string LegacyPipelineAssetPath   = "Assets/Urp/UniversalRender_Legacy.asset";
        public const string RendererAssetPath         = "Assets/Urp/UniversalRender_Renderer.asset";

        public const string SsaoFeatureName           = "SSAO";
        public const string DecalFeatureName          = "DecalRendererFeature";

        public const string DefaultQualityLevelName   = "Default";
        public const string LegacyQualityLevelName    = "Legacy";
        public const int    ActiveQualityLevel        = 0;

        // ===============================
        // QualitySettings
        // ===============================

        public static readonly SettingEntry[] QualityLevel = new[]
        {
            new SettingEntry(aa.ý.qЩ(),                          (object)(int)ColorSpace.Gamma),
            new SettingEntry(aa.ý.qл(),                            (object)(int)StereoRenderingPath.SinglePass),
            new SettingEntry(aa.ý.q面(),              (object)true),
            new SettingEntry(aa.ý.qM(),                            (object)4),
            new SettingEntry(aa.ý.qг(),                    (object)1.5f),
            new SettingEntry(aa.ý.q然(),                 (object)0),
            new SettingEntry(aa.ý.q다(),            (object)true),
            new SettingEntry(aa.ý.qд(),                    (object)32),
            new SettingEntry(aa.ý.qТ(),               (object)4f),
            new SettingEntry(aa.ý.qє(),      (object)false),
        };

        // ===============================
        // Project settings
        // ===============================

        public const ColorSpace ExpectedColorSpace                      = ColorSpace.Linear;
        public const StereoRenderingPath ExpectedStereoRenderingPath    = StereoRenderingPath.SinglePass;
        public const ApiCompatibilityLevel ExpectedApiCompatibility     = ApiCompatibilityLevel.NET_Unity_4_8;
        public const ScriptingImplementation ExpectedScriptingBackend   = ScriptingImplementation.Mono2x;
        public const int ExpectedLightmapEncoding                       = 1;
        public const string StandaloneBuildTargetName                   = "Standalone";
        public const bool ExpectedPrebakeCollisionMeshes                = true;

        public const OpenXRRenderMode ExpectedOpenXRRenderMode = OpenXRRenderMode.SinglePassInstanced;

        public static readonly GraphicsDeviceType[] StandaloneGraphicsApis =
        {
            GraphicsDeviceType.Direct3D11,
        };

        public static readonly string[] XRLoaders = { aa.ý.qN() };

        public enum OpenXRRenderMode
        {
            MultiPass                 = 0,
            SinglePassInstanced       = 1,
        }

        public const int    LightmapStripping                 = 0;
        public const int    FogStripping                      = 0;
        public const bool   StripUnusedVariants               = true;
        public const bool   StripUnusedPostProcessingVariants = false;
        public const bool   StripScreenCoordOverrideVariants  = true;
        public const bool   StripRuntimeDebugShaders          = true;
        public const bool   ExportShaderVariants              = true;

        // ===============================
        // UniversalRenderPipelineGlobalSettings
        // ===============================

        public const string GlobalSettingsPath = "Assets/Urp/UniversalRenderPipelineGlobalSettings.asset";

        public static readonly SettingEntry[] GlobalSettings = new[]
        {
            new SettingEntry(aa.ý.qナ(),                (object)false),
            new SettingEntry(aa.ý.qσ(),            (object)true),
            new SettingEntry(aa.ý.qÁ(),           (object)false),
            new SettingEntry(aa.ý.qソ(),   (object)true),
            new SettingEntry(aa.ý.qj(),   (object)true),
            new SettingEntry(aa.ý.qП(),     (object)true),
            new SettingEntry(aa.ý.qν(), (object)true),
            new SettingEntry(aa.ý.qし(),    (object)true),
            new SettingEntry(aa.ý.qН(),              (object)false),
            new SettingEntry(aa.ý.qю(),               (object)false),
            new SettingEntry(aa.ý.q以(),              (object)false),
        };

        // ===============================
        // UniversalRenderPipeline asset
        // ===============================

        public static readonly SettingEntry[] PipelineAsset = new[]
        {
            new SettingEntry(aa.ý.qR(),                           (object)true),
            new SettingEntry(aa.ý.q动(),                             (object)true),
            new SettingEntry(aa.ý.qヌ(),                    (object)1),
            new SettingEntry(aa.ý.qV(),             (object)true),
            new SettingEntry(aa.ý.qЙ(),            (object)true),
            new SettingEntry(aa.ý.q파(),                  (object)0),
            new SettingEntry(aa.ý.qω(),                     (object)1),
            new SettingEntry(aa.ý.qü(),                      (object)1f),
            new SettingEntry(aa.ý.q经(),                    (object)0),
            new SettingEntry(aa.ý.qЬ(),                 (object)true),
            new SettingEntry(aa.ý.qc(),                (object)1),
            new SettingEntry(aa.ý.qI(),   (object)1),
            new SettingEntry(aa.ý.qÚ(),           (object)1),
            new SettingEntry(aa.ý.qæ(),      (object)512),
            new SettingEntry(aa.ý.qÑ(),          (object)128),
            new SettingEntry(aa.ý.q气(),     (object)true),
            new SettingEntry(aa.ý.q出(),     (object)false),
            new SettingEntry(aa.ý.ケý(),               (object)true),
            new SettingEntry(aa.ý.ケせ(),             (object)true),
            new SettingEntry(aa.ý.ケ把(),  (object)1),
            new SettingEntry(aa.ý.ケ位(),         (object)1),
            new SettingEntry(aa.ý.ケ可(),           (object)true),
            new SettingEntry(aa.ý.ケ对(),     (object)1024),
            new SettingEntry(aa.ý.ケÛ(),    (object)1),
            new SettingEntry(aa.ý.ケq(),         (object)4),
            new SettingEntry(aa.ý.ケケ(),             (object)true),
            new SettingEntry(aa.ý.ケ内(),     (object)8192),
            new SettingEntry(aa.ý.ケΩ(),       (object)128),
            new SettingEntry(aa.ý.ケ水(),       (object)256),
            new SettingEntry(aa.ý.ケð(),         (object)512),
            new SettingEntry(aa.ý.ケ由(),    (object)2048),
            new SettingEntry(aa.ý.ケ生(),   (object)4),
            new SettingEntry(aa.ý.ケз(),             (object)true),
            new SettingEntry(aa.ý.ケ_(),              (object)true),
            new SettingEntry(aa.ý.ケ五(),         (object)true),
            new SettingEntry(aa.ý.ケ마(),   (object)true),
            new SettingEntry(aa.ý.ケи(),               (object)true),
            new SettingEntry(aa.ý.ケô(),         (object)false),
            new SettingEntry(aa.ý.ケZ(),             (object)100f),
            new SettingEntry(aa.ý.ケイ(),      (object)4),
            new SettingEntry(aa.ý.ケî(),         (object)0.19999999f),
            new SettingEntry(aa.ý.ケ十(),   (object)new Vector2(0.08f, 0.24f)),
            new SettingEntry(aa.ý.ケ라(), (object)new Vector3(0.06f, 0.12f, 0.29999998f)),
            new SettingEntry(aa.ý.ケ工(),     (object)0.19999999f),
            new SettingEntry(aa.ý.ケキ(),       (object)0.05f),
            new SettingEntry(aa.ý.ケア(),     (object)0.01f),
            new SettingEntry(aa.ý.ケ现(), (object)true),
            new SettingEntry(aa.ý.ケQ(),                (object)true),
            new SettingEntry(aa.ý.ケ同(),           (object)2),
            new SettingEntry(aa.ý.ケ하(),   (object)false),
            new SettingEntry(aa.ý.ケÖ(),           (object)64),
            new SettingEntry(aa.ý.ケΤ(),         (object)0),
            new SettingEntry(aa.ý.ケ大(),            (object)0),
            new SettingEntry(aa.ý.ケΓ(),            (object)16),
            new SettingEntry(aa.ý.ケ利(),      (object)0),
            new SettingEntry(aa.ý.ケあ(),              (object)false),
            new SettingEntry(aa.ý.ケξ(),        (object)0.92f),
            new SettingEntry(aa.ý.ケC(),              (object)0f),
            new SettingEntry(aa.ý.ケΝ(),        (object)false),
            new SettingEntry(aa.ý.ケч(),        (object)false),
            new SettingEntry(aa.ý.ケÉ(),       (object)true),
            new SettingEntry(aa.ý.ケ样(),        (object)true),
            new SettingEntry(aa.ý.ケИ(), (object)true),
            new SettingEntry(aa.ý.ケë(), (object)0),
        };

        private static readonly SettingEntry[] LegacyPipelineOverrides = new[]
        {
            new SettingEntry(aa.ý.qÚ(), (object)0),
        };

        public static readonly SettingEntry[] LegacyPipelineAsset = Merge(PipelineAsset, LegacyPipelineOverrides);

        // ===============================
        // ScriptableRendererData
        // ===============================

        public static readonly SettingEntry[] RendererData = new[]
        {
            new SettingEntry(aa.ý.ケ中(),             (object)0),
            new SettingEntry(aa.ý.ケ从(),    (object)2),
            new SettingEntry(aa.ý.ケí(),            (object)0),
            new SettingEntry(aa.ý.ケニ(),               (object)0),
            new SettingEntry(aa.ý.ケο(),  (object)false),
            new SettingEntry(aa.ý.ケВ(),         (object)true),
            new SettingEntry(aa.ý.ケ体(),         (object)false),
        };

        // ===============================
        // ScreenSpaceAmbientOcclusion
        // ===============================

        public static readonly SettingEntry[] SsaoFeature = new[]
        {
            new SettingEntry(aa.ý.ケ月(),         (object)true),
            new SettingEntry(aa.ý.ケ法(),               (object)1),
            new SettingEntry(aa.ý.ケÒ(),              (object)1),
            new SettingEntry(aa.ý.ケс(),               (object)1),
            new SettingEntry(aa.ý.ケС(),        (object)false),
            new SettingEntry(aa.ý.ケo(),            (object)false),
            new SettingEntry(aa.ý.ケb(),           (object)2),
            new SettingEntry(aa.ý.ケÊ(),           (object)0f),
            new SettingEntry(aa.ý.ケ使(),       (object)0.25f),
            new SettingEntry(aa.ý.ケä(),         (object)0.05f),
            new SettingEntry(aa.ý.ケな(),         (object)10f),
        };

        public static readonly SettingEntry[] SsaoFeatureActive = new[]
        {
            new SettingEntry(aa.ý.ケ月(), (object)true),
        };

        // ===============================
        // DecalRendererFeature
        // ===============================

        public static readonly SettingEntry[] DecalFeature = new[]
        {
            new SettingEntry(aa.ý.ケ月(),                (object)true),
            new SettingEntry(aa.ý.ケф(),               (object)2),
            new SettingEntry(aa.ý.ケΘ(),   (object)100f),
            new SettingEntry(aa.ý.ケΦ(),        (object)false),
            new SettingEntry(aa.ý.ケ是(),           (object)2),
            new SettingEntry(aa.ý.ケs(),        (object)0),
        };

        // ===============================
        // Physics layer names
        // ===============================

        public static readonly Dictionary<int, string> Layers = new Dictionary<int, string>
        {
            { 6,  aa.ý.ケЛ() },
            { 7,  aa.ý.ケρ() },
            { 8,  aa.ý.ケθ() },
            { 9,  aa.ý.ケK() },
            { 14, aa.ý.ケさ() },
            { 15, aa.ý.ケγ() },
            { 16, aa.ý.ケ义() },
            { 17, aa.ý.开() },
            { 20, aa.ý.ケΕ() },
            { 21, aa.ý.ケコ() },
            { 22, aa.ý.ケШ() },
            { 23, aa.ý.ケІ() },
            { 24, aa.ý.ケつ() },
            { 25, aa.ý.ケη() },
            { 26, aa.ý.ケ那() },
            { 28, aa.ý.þ() },
            { 30, aa.ý.ケ子() },
        };

        // ===============================
        // Physics collision matrix, one entry per layer
        // ===============================

        public static readonly uint[] CollisionMatrix = new uint[]
        {
            2508439757u,
            2715909182u,
            2984343695u,
            4294967295u,
            2147516442u,
            2715909290u,
            2827845321u,
            3180330221u,
            2699131912u,
            2699132488u,
            3856793578u,
            3051454446u,
            2715910126u,
            2699132910u,
            4108419055u,
            2969273497u,
            4125229039u,
            2699329673u,
            2699165896u,
            2699067592u,
            2699067400u,
            2717908782u,
            2717908782u,
            4110417903u,
            2539723951u,
            2164260872u,
            3112258697u,
            2214592712u,
            4118923405u,
            2499805166u,
            2424390664u,
            4294967295u,
        };

        // ===============================
        // InteractionLayerSettings
        // ===============================

        public const string InteractionLayerSettingsPath = "Assets/XRI/Settings/Resources/InteractionLayerSettings.asset";

        public static readonly Dictionary<int, string> InteractionLayers = new Dictionary<int, string>
        {
            { 0, aa.ý.ケö() },
            { 1, aa.ý.ケ方() },
            { 3, aa.ý.ケd() },
            { 4, aa.ý.ケЛ() },
            { 5, aa.ý.ケт() },
            { 6, aa.ý.ケウ() },
            { 7, aa.ý.ケ在() },
            { 8, aa.ý.ケЖ() },
            { 31, aa.ý.ケ的() },
        };

        // ===============================
        // Merge / Legacy pipeline asset
        // ===============================
        // LegacyPipelineAsset is Merge(PipelineAsset, LegacyPipelineOverrides) above.

        private static SettingEntry[] Merge(SettingEntry[] baseEntries, SettingEntry[] overrides)
        {
            List<SettingEntry> list = new List<SettingEntry>(baseEntries);
            for (int i = 0; i < overrides.Length; i++)
            {
                int index = list.FindIndex(delegate(SettingEntry entry) {
                    return entry.PropertyPath == overrides[i].PropertyPath;
                });
                if (index >= 0)
                {
                    list[index] = overrides[i];
                }
                else
                {
                    list.Add(overrides[i]);
                }
            }
            return list.ToArray();
        }
    }
}
