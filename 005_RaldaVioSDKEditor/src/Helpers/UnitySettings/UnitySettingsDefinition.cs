/*
 * Holds the fixed target values an editor tool uses to configure a Unity project: asset paths,
 * quality, player and XR settings, shader stripping flags, render pipeline, renderer and feature
 * property tables, physics layer names, a per-layer collision mask table, and interaction layer
 * names. Each property table is an array of SettingEntry values keyed by PropertyPath. The layer
 * maps and collision table are indexed by layer number. The only computed member is
 * LegacyPipelineAsset, which Merge builds from PipelineAsset and a private override list while the
 * class initializes. Everything else is a literal that callers read.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;

namespace RaldaVio.SDK.Editor.Helpers.UnitySettings
{
    /// <summary>
    /// All members are static and either const or readonly, so nothing here changes at runtime
    /// through assignment. A readonly array field only stops the field from being reassigned; its
    /// elements can still be written. A caller that edits an element of PipelineAsset, QualityLevel
    /// or any other table changes it for every other caller in the editor session.
    /// </summary>
    internal static class UnitySettingsDefinition
    {
        // ===============================
        // Asset paths
        // ===============================

        public const string UrpFolder                 = "Assets/Urp";
        /// <summary>
        /// These paths repeat the "Assets/Urp" prefix as literal text instead of building it from
        /// UrpFolder, so changing UrpFolder alone does not move this, the legacy asset or the
        /// renderer asset.
        /// </summary>
        public const string PipelineAssetPath         = "Assets/Urp/UniversalRender.asset";
        public const string LegacyPipelineAssetPath   = "Assets/Urp/UniversalRender_Legacy.asset";
        /// <summary>
        /// Lives in the same folder as the two pipeline assets above. It is a separate asset path
        /// from them.
        /// </summary>
        public const string RendererAssetPath         = "Assets/Urp/UniversalRender_Renderer.asset";

        /// <summary>
        /// These two strings are plain names, unlike the property keys in the tables below, which
        /// come from method calls.
        /// </summary>
        public const string SsaoFeatureName           = "SSAO";
        public const string DecalFeatureName          = "DecalRendererFeature";

        /// <summary>
        /// The two quality level names are text, while ActiveQualityLevel below is a plain int.
        /// Renaming a level does not change which number is selected.
        /// </summary>
        public const string DefaultQualityLevelName   = "Default";
        public const string LegacyQualityLevelName    = "Legacy";
        public const int    ActiveQualityLevel        = 0;

        // ===============================
        // QualitySettings
        // ===============================

        public static readonly SettingEntry[] QualityLevel = new[]
        {
            new SettingEntry(aa.ý.qЩ(),                          (int)ColorSpace.Gamma),
            new SettingEntry(aa.ý.qл(),                            (int)StereoRenderingPath.SinglePass),
            new SettingEntry(aa.ý.q面(),              true),
            new SettingEntry(aa.ý.qM(),                            4),
            new SettingEntry(aa.ý.qг(),                    1.5f),
            new SettingEntry(aa.ý.q然(),                 0),
            new SettingEntry(aa.ý.q다(),            true),
            new SettingEntry(aa.ý.qд(),                    32),
            new SettingEntry(aa.ý.qТ(),               4f),
            new SettingEntry(aa.ý.qє(),      false),
        };

        // ===============================
        // Project settings
        // ===============================

        public const ColorSpace ExpectedColorSpace                      = ColorSpace.Linear;
        /// <summary>
        /// Typed as the Unity and editor enums, so a mismatch shows up as an enum comparison rather
        /// than a raw integer.
        /// </summary>
        public const StereoRenderingPath ExpectedStereoRenderingPath    = StereoRenderingPath.SinglePass;
        public const ApiCompatibilityLevel ExpectedApiCompatibility     = ApiCompatibilityLevel.NET_Unity_4_8;
        public const ScriptingImplementation ExpectedScriptingBackend   = ScriptingImplementation.Mono2x;
        /// <summary>
        /// Kept as a bare int, unlike the enum-typed constants around it.
        /// </summary>
        public const int ExpectedLightmapEncoding                       = 1;
        public const string StandaloneBuildTargetName                   = "Standalone";
        public const bool ExpectedPrebakeCollisionMeshes                = true;

        /// <summary>
        /// A const may use the nested enum declared further down, because C# resolves member order
        /// within a type regardless of where the members are written.
        /// </summary>
        public const OpenXRRenderMode ExpectedOpenXRRenderMode = OpenXRRenderMode.SinglePassInstanced;

        /// <summary>
        /// Holds exactly one graphics API. As with the other readonly arrays, a caller can still
        /// overwrite that element in place.
        /// </summary>
        public static readonly GraphicsDeviceType[] StandaloneGraphicsApis =
        {
            GraphicsDeviceType.Direct3D11,
        };

        /// <summary>
        /// A one-element array whose single string comes from a method call evaluated during type
        /// initialization.
        /// </summary>
        public static readonly string[] XRLoaders = { aa.ý.qN() };

        /// <summary>
        /// The members have explicit numbers, so their integer form stays 0 and 1 even if the
        /// members are reordered or new ones are inserted.
        /// </summary>
        public enum OpenXRRenderMode
        {
            MultiPass                 = 0,
            SinglePassInstanced       = 1,
        }

        /// <summary>
        /// The two stripping values are ints, and the five switches below are bools.
        /// </summary>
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

        /// <summary>
        /// Eleven entries, each pairing a property key with a bool.
        /// </summary>
        public static readonly SettingEntry[] GlobalSettings = new[]
        {
            new SettingEntry(aa.ý.qナ(),                false),
            new SettingEntry(aa.ý.qσ(),            true),
            new SettingEntry(aa.ý.qÁ(),           false),
            new SettingEntry(aa.ý.qソ(),   true),
            new SettingEntry(aa.ý.qj(),   true),
            new SettingEntry(aa.ý.qП(),     true),
            new SettingEntry(aa.ý.qν(), true),
            new SettingEntry(aa.ý.qし(),    true),
            new SettingEntry(aa.ý.qН(),              false),
            new SettingEntry(aa.ý.qю(),               false),
            new SettingEntry(aa.ý.q以(),              false),
        };

        // ===============================
        // UniversalRenderPipeline asset
        // ===============================

        public static readonly SettingEntry[] PipelineAsset = new[]
        {
            new SettingEntry(aa.ý.qR(),                           true),
            new SettingEntry(aa.ý.q动(),                             true),
            new SettingEntry(aa.ý.qヌ(),                    1),
            new SettingEntry(aa.ý.qV(),             true),
            new SettingEntry(aa.ý.qЙ(),            true),
            new SettingEntry(aa.ý.q파(),                  0),
            new SettingEntry(aa.ý.qω(),                     1),
            new SettingEntry(aa.ý.qü(),                      1f),
            new SettingEntry(aa.ý.q经(),                    0),
            new SettingEntry(aa.ý.qЬ(),                 true),
            new SettingEntry(aa.ý.qc(),                1),
            new SettingEntry(aa.ý.qI(),   1),
            new SettingEntry(aa.ý.qÚ(),           1),
            new SettingEntry(aa.ý.qæ(),      512),
            new SettingEntry(aa.ý.qÑ(),          128),
            new SettingEntry(aa.ý.q气(),     true),
            new SettingEntry(aa.ý.q出(),     false),
            new SettingEntry(aa.ý.ケý(),               true),
            new SettingEntry(aa.ý.ケせ(),             true),
            new SettingEntry(aa.ý.ケ把(),  1),
            new SettingEntry(aa.ý.ケ位(),         1),
            new SettingEntry(aa.ý.ケ可(),           true),
            new SettingEntry(aa.ý.ケ对(),     1024),
            new SettingEntry(aa.ý.ケÛ(),    1),
            new SettingEntry(aa.ý.ケq(),         4),
            new SettingEntry(aa.ý.ケケ(),             true),
            new SettingEntry(aa.ý.ケ内(),     8192),
            new SettingEntry(aa.ý.ケΩ(),       128),
            new SettingEntry(aa.ý.ケ水(),       256),
            new SettingEntry(aa.ý.ケð(),         512),
            new SettingEntry(aa.ý.ケ由(),    2048),
            new SettingEntry(aa.ý.ケ生(),   4),
            new SettingEntry(aa.ý.ケз(),             true),
            new SettingEntry(aa.ý.ケ_(),              true),
            new SettingEntry(aa.ý.ケ五(),         true),
            new SettingEntry(aa.ý.ケ마(),   true),
            new SettingEntry(aa.ý.ケи(),               true),
            new SettingEntry(aa.ý.ケô(),         false),
            new SettingEntry(aa.ý.ケZ(),             100f),
            new SettingEntry(aa.ý.ケイ(),      4),
            new SettingEntry(aa.ý.ケî(),         0.19999999f),
            new SettingEntry(aa.ý.ケ十(),   new Vector2(0.08f, 0.24f)),
            new SettingEntry(aa.ý.ケ라(), new Vector3(0.06f, 0.12f, 0.29999998f)),
            new SettingEntry(aa.ý.ケ工(),     0.19999999f),
            new SettingEntry(aa.ý.ケキ(),       0.05f),
            new SettingEntry(aa.ý.ケア(),     0.01f),
            new SettingEntry(aa.ý.ケ现(), true),
            new SettingEntry(aa.ý.ケQ(),                true),
            new SettingEntry(aa.ý.ケ同(),           2),
            new SettingEntry(aa.ý.ケ하(),   false),
            new SettingEntry(aa.ý.ケÖ(),           64),
            new SettingEntry(aa.ý.ケΤ(),         0),
            new SettingEntry(aa.ý.ケ大(),            0),
            new SettingEntry(aa.ý.ケΓ(),            16),
            new SettingEntry(aa.ý.ケ利(),      0),
            new SettingEntry(aa.ý.ケあ(),              false),
            new SettingEntry(aa.ý.ケξ(),        0.92f),
            new SettingEntry(aa.ý.ケC(),              0f),
            new SettingEntry(aa.ý.ケΝ(),        false),
            new SettingEntry(aa.ý.ケч(),        false),
            new SettingEntry(aa.ý.ケÉ(),       true),
            new SettingEntry(aa.ý.ケ样(),        true),
            new SettingEntry(aa.ý.ケИ(), true),
            new SettingEntry(aa.ý.ケë(), 0),
        };

        /// <summary>
        /// Holds a single entry. Its key comes from the same call that supplies an entry in
        /// PipelineAsset with value 1, so Merge swaps that entry's value to 0 in place instead of
        /// appending a new entry.
        /// </summary>
        private static readonly SettingEntry[] LegacyPipelineOverrides = new[]
        {
            new SettingEntry(aa.ý.qÚ(), 0),
        };

        /// <summary>
        /// Static field initializers run in the order they are written. PipelineAsset and
        /// LegacyPipelineOverrides must stay above this line. If either moved below it, Merge would
        /// receive null and the type initializer would throw. Tracing Merge through: the result has
        /// the same length and order as PipelineAsset, with only the overridden entry changed.
        /// </summary>
        public static readonly SettingEntry[] LegacyPipelineAsset = Merge(PipelineAsset, LegacyPipelineOverrides);

        // ===============================
        // ScriptableRendererData
        // ===============================

        public static readonly SettingEntry[] RendererData = new[]
        {
            new SettingEntry(aa.ý.ケ中(),             0),
            new SettingEntry(aa.ý.ケ从(),    2),
            new SettingEntry(aa.ý.ケí(),            0),
            new SettingEntry(aa.ý.ケニ(),               0),
            new SettingEntry(aa.ý.ケο(),  false),
            new SettingEntry(aa.ý.ケВ(),         true),
            new SettingEntry(aa.ý.ケ体(),         false),
        };

        // ===============================
        // ScreenSpaceAmbientOcclusion
        // ===============================

        public static readonly SettingEntry[] SsaoFeature = new[]
        {
            new SettingEntry(aa.ý.ケ月(),         true),
            new SettingEntry(aa.ý.ケ法(),               1),
            new SettingEntry(aa.ý.ケÒ(),              1),
            new SettingEntry(aa.ý.ケс(),               1),
            new SettingEntry(aa.ý.ケС(),        false),
            new SettingEntry(aa.ý.ケo(),            false),
            new SettingEntry(aa.ý.ケb(),           2),
            new SettingEntry(aa.ý.ケÊ(),           0f),
            new SettingEntry(aa.ý.ケ使(),       0.25f),
            new SettingEntry(aa.ý.ケä(),         0.05f),
            new SettingEntry(aa.ý.ケな(),         10f),
        };

        /// <summary>
        /// Reuses the key call from the first entry of SsaoFeature, which DecalFeature also uses as
        /// its first key. This table carries that one bool alone.
        /// </summary>
        public static readonly SettingEntry[] SsaoFeatureActive = new[]
        {
            new SettingEntry(aa.ý.ケ月(), true),
        };

        // ===============================
        // DecalRendererFeature
        // ===============================

        public static readonly SettingEntry[] DecalFeature = new[]
        {
            new SettingEntry(aa.ý.ケ月(),                true),
            new SettingEntry(aa.ý.ケф(),               2),
            new SettingEntry(aa.ý.ケΘ(),   100f),
            new SettingEntry(aa.ý.ケΦ(),        false),
            new SettingEntry(aa.ý.ケ是(),           2),
            new SettingEntry(aa.ý.ケs(),        0),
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

        /// <summary>
        /// The keys are interaction layer numbers with gaps: 2 and 9 through 30 are absent, and 31
        /// is the highest. A collection initializer calls Add for each pair, so a repeated key
        /// would throw during type initialization. The name for key 4 comes from the same call as
        /// physics layer 6 in Layers.
        /// </summary>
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
            // Copying into a new list leaves the caller's base array untouched. PipelineAsset
            // therefore keeps its own values after LegacyPipelineAsset is built.
            List<SettingEntry> list = new List<SettingEntry>(baseEntries);
            // Overrides are applied in array order. If two overrides share a path, the second one
            // finds the first one's replacement and overwrites it, so the last one wins.
            for (int i = 0; i < overrides.Length; i++)
            {
                // The delegate captures the loop variable i. It reads the current override
                // correctly because FindIndex runs it immediately, inside the same iteration.
                int index = list.FindIndex(delegate(SettingEntry entry) {
                    // Matching uses == on PropertyPath. Entries count as the same only when their
                    // paths compare equal under that operator.
                    return entry.PropertyPath == overrides[i].PropertyPath;
                });
                // FindIndex returns -1 when no entry matches. When the base list holds duplicate
                // paths, only the first match is replaced.
                if (index >= 0)
                {
                    list[index] = overrides[i];
                }
                else
                {
                    // An override with a new path goes to the end, after all base entries, so base
                    // order is never disturbed.
                    list.Add(overrides[i]);
                }
            }
            // Returns a new array. With an empty overrides array, it is just a copy of the base
            // array.
            return list.ToArray();
        }
    }
}
