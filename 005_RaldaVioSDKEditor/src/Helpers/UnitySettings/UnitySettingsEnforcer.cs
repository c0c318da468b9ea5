/*
 * Brings a Unity project's render pipeline, quality, player, XR, layer and physics settings back
 * to fixed values held in UnitySettingsDefinition, and repairs anything that has drifted. Enforce
 * is the single entry point. It resolves the renderer and the two URP pipeline assets through
 * GraphicsAssetFactory, then runs each Apply step in a set order, passing one shared report list
 * through them. Every step compares before it writes, so an entry goes into the report only for a
 * value that actually changed. An empty report makes Enforce return false without saving;
 * otherwise it saves assets and logs the report, and it can show a dialog. A static constructor
 * hooks play-mode changes so the check runs every time play mode is entered.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEditor.Build;
using UnityEditor.XR.Management;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.XR.Management;
using UnityEngine.XR.OpenXR;
using Object = UnityEngine.Object;

namespace RaldaVio.SDK.Editor.Helpers.UnitySettings
{
    // Project Settings may be edited in the editors of other projects on the same
    // machine, so a one-time check can never stick. This enforcer re-checks
    // every time play mode is entered and repairs whatever drifted.
    [InitializeOnLoad]
    public static class UnitySettingsEnforcer
    {
        /// <summary>
        /// Locations of the assets these steps repair; the XR paths are project assets loaded
        /// through AssetDatabase, while the ProjectSettings files are opened as SerializedObjects
        /// so that fields without a public API can be edited.
        /// </summary>
        private const string XRSettingsPerBuildTargetPath = "Assets/XR/XRGeneralSettingsPerBuildTarget.asset";
        private const string XROpenXRLoaderPath = "Assets/XR/Loaders/Open XR Loader.asset";
        private const string QualitySettingsPath = "ProjectSettings/QualitySettings.asset";
        private const string GraphicsSettingsPath = "ProjectSettings/GraphicsSettings.asset";
        private const string TagManagerPath = "ProjectSettings/TagManager.asset";
        private const string PlayerSettingsPath = "ProjectSettings/ProjectSettings.asset";
        /// <summary>
        /// Serialized name of the array of build-target/encoding pairs inside ProjectSettings.asset
        /// that ApplyLightmapEncoding searches.
        /// </summary>
        private const string LightmapEncodingProperty = "m_BuildTargetGroupLightmapEncodingQuality";
        /// <summary>
        /// Re-entrancy guard for Enforce, so that an editor callback fired while settings are being
        /// written cannot start a nested pass.
        /// </summary>
        private static bool _isRunning;
        /// <summary>
        /// Makes sure the loader named first in UnitySettingsDefinition.XRLoaders is active. It
        /// must run after ApplyXRSettings, because it reads whatever XRGeneralSettings.Instance
        /// that step selected.
        /// </summary>
        private static void ApplyXRLoaders(List<string> report)
        {
            var instance = XRGeneralSettings.Instance == null ? null : XRGeneralSettings.Instance.AssignedSettings;
            if (instance == null) return;
            // If the required loader is already in the active list, at any position, nothing
            // changes and nothing is reported.
            foreach (var activeLoader in instance.activeLoaders)
            {
                if (activeLoader != null && activeLoader.name == UnitySettingsDefinition.XRLoaders[0]) return;
            }
            var loader = AssetDatabase.LoadAssetAtPath<XRLoader>(XROpenXRLoaderPath);
            if (loader == null)
            {
                Debug.LogError("Could not load OpenXR loader: XR loader asset.");
                return;
            }

            // Insert at index 0 so the loader takes priority over any others; if the insert is
            // refused, the method returns quietly with no report line.
            if (!instance.TryAddLoader(loader, 0)) return;
            EditorUtility.SetDirty(instance);
            report.Add("XR loaders: added OpenXR");
        }
        /// <summary>
        /// Writes the interaction layer names from UnitySettingsDefinition.InteractionLayers into
        /// the m_LayerNames array. Keys are array indices and values are names.
        /// </summary>
        private static void ApplyInteractionLayers(List<string> report)
        {
            var asset = AssetDatabase.LoadAssetAtPath<Object>(UnitySettingsDefinition.InteractionLayerSettingsPath);
            if (asset == null)
            {
                Debug.LogError("Could not load project settings TagManager.");
                return;
            }

            var serializedObject = new SerializedObject(asset);
            var interactionLayers = serializedObject.FindProperty("m_LayerNames");
            if (interactionLayers == null || !interactionLayers.isArray) return;

            var changed = false;
            foreach (var entry in UnitySettingsDefinition.InteractionLayers)
            {
                // Keys outside the array are skipped rather than growing it; for example, a key of
                // 40 against a 32-entry array is ignored.
                if (entry.Key < 0 || entry.Key >= interactionLayers.arraySize) continue;
                var layer = interactionLayers.GetArrayElementAtIndex(entry.Key);
                if (layer.stringValue == entry.Value) continue;
                layer.stringValue = entry.Value;
                report.Add(string.Format("Interaction layers: set {0} to {1}", entry.Key, entry.Value));
                changed = true;
            }

            // Save and mark dirty only when a name changed, so an untouched asset is not
            // rewritten.
            if (!changed) return;
            serializedObject.ApplyModifiedPropertiesWithoutUndo();
            EditorUtility.SetDirty(asset);
        }
        /// <summary>
        /// Same index-to-name repair as ApplyInteractionLayers, but applied to the physics layer
        /// array in TagManager.asset.
        /// </summary>
        private static void ApplyLayers(List<string> report)
        {
            var tagManager = LoadProjectSettings(TagManagerPath);
            if (tagManager == null) return;

            var layers = tagManager.FindProperty("layers");
            if (layers == null) return;

            var dirty = false;
            foreach (var entry in UnitySettingsDefinition.Layers)
            {
                if (entry.Key < 0 || entry.Key >= layers.arraySize) continue;
                var layer = layers.GetArrayElementAtIndex(entry.Key);
                if (layer.stringValue == entry.Value) continue;
                layer.stringValue = entry.Value;
                report.Add(string.Format("Layers: set {0} to {1}", entry.Key, entry.Value));
                dirty = true;
            }

            if (!dirty) return;
            tagManager.ApplyModifiedPropertiesWithoutUndo();
        }
        /// <summary>
        /// Applies the RendererData settings to the renderer, then walks its features and tunes
        /// only SSAO and decal features; all other feature types are left as they are. ssaoCreated
        /// selects the SsaoFeature settings when the factory just created the SSAO feature, and
        /// SsaoFeatureActive otherwise.
        /// </summary>
        private static void ApplyRenderer(UniversalRendererData renderer, bool ssaoCreated, List<string> report)
        {
            if (renderer == null) return;

            report.AddRange(SerializedSettings.Apply(renderer, UnitySettingsDefinition.RendererData, renderer.name));
            var ssaoSettings = ssaoCreated ? UnitySettingsDefinition.SsaoFeature : UnitySettingsDefinition.SsaoFeatureActive;
            foreach (var feature in renderer.rendererFeatures)
            {
                if (feature == null) continue;
                if (feature is ScreenSpaceAmbientOcclusion)
                {
                    report.AddRange(SerializedSettings.Apply(feature, ssaoSettings, feature.name));
                    continue;
                }
                if (feature is DecalRendererFeature)
                {
                    report.AddRange(SerializedSettings.Apply(feature, UnitySettingsDefinition.DecalFeature, feature.name));
                    continue;
                }
            }
        }
        /// <summary>
        /// Each player setting is read first and written only on mismatch, so a second run with
        /// nothing changed adds no report lines. The lightmap encoding step is run from here as
        /// part of the player settings.
        /// </summary>
        private static void ApplyPlayerSettings(List<string> report)
        {
            if (PlayerSettings.colorSpace != ColorSpace.Linear)
            {
                PlayerSettings.colorSpace = ColorSpace.Linear;
                report.Add("Color space: linear");
            }
            if (PlayerSettings.stereoRenderingPath != StereoRenderingPath.SinglePass)
            {
                PlayerSettings.stereoRenderingPath = StereoRenderingPath.SinglePass;
                report.Add("stereo rendering path: multi view");
            }
            if (PlayerSettings.GetApiCompatibilityLevel(NamedBuildTarget.Standalone) != ApiCompatibilityLevel.NET_4_6)
            {
                PlayerSettings.SetApiCompatibilityLevel(NamedBuildTarget.Standalone, ApiCompatibilityLevel.NET_4_6);
                report.Add("Api compatibility: NET_4_6.");
            }
            if (PlayerSettings.GetScriptingBackend(NamedBuildTarget.Standalone) != ScriptingImplementation.Mono2x)
            {
                PlayerSettings.SetScriptingBackend(NamedBuildTarget.Standalone, ScriptingImplementation.Mono2x);
                report.Add("Scripting backend: Mono");
            }
            if (!PlayerSettings.bakeCollisionMeshes)
            {
                PlayerSettings.bakeCollisionMeshes = true;
                report.Add("Bake mesh collision: enabled");
            }

            ApplyLightmapEncoding(report);

            // Automatic graphics APIs are switched off first, so that the explicit list written
            // below is the one Windows 64-bit standalone builds use.
            if (PlayerSettings.GetUseDefaultGraphicsAPIs(BuildTarget.StandaloneWindows64))
            {
                PlayerSettings.SetUseDefaultGraphicsAPIs(BuildTarget.StandaloneWindows64, false);
                report.Add("Standalone graphics APIs: manual");
            }
            if (!ApisMatch(PlayerSettings.GetGraphicsAPIs(BuildTarget.StandaloneWindows64), UnitySettingsDefinition.StandaloneGraphicsApis))
            {
                PlayerSettings.SetGraphicsAPIs(BuildTarget.StandaloneWindows64, UnitySettingsDefinition.StandaloneGraphicsApis);
                report.Add("Standalone graphics APIs: Direct3d11.");
            }
        }
        /// <summary>
        /// Rebuilds layer-vs-layer collision from a 32-entry bitmask table. Bit b of matrix[a] set
        /// means layers a and b collide. Only pairs with b &gt;= a are visited, since the physics
        /// setting covers both orders of a pair. Any table that is null or not exactly 32 entries
        /// long is ignored.
        /// </summary>
        private static void ApplyCollisionMatrix(List<string> report)
        {
            var matrix = UnitySettingsDefinition.CollisionMatrix;
            if (matrix == null) return;
            if (matrix.Length != 32) return;

            var repaired = 0;
            for (var a = 0; a < 32; a++)
            for (var b = a; b < 32; b++)
            {
                // Example: if matrix[2] is 0b1001, then the pair (2, 0) is not visited because b <
                // a, while (2, 3) expects a collision. For b = 1 and b = 2 the bits are 0, so
                // those pairs are expected to ignore each other.
                var expected = (matrix[a] >> b & 1) == 1u;
                // Collisions are enabled when the pair is not ignored, so the pair is left alone
                // when that state already equals the expected one.
                if (!Physics.GetIgnoreLayerCollision(a, b) == expected)
                {
                    continue;
                }

                Physics.IgnoreLayerCollision(a, b, !expected);
                repaired++;
            }

            if (repaired > 0)
            {
                // A single summary line counts repaired pairs, instead of one report entry per
                // pair.
                report.Add(string.Format("Collision matrix: repaired layer pairs: {0}", repaired));
            }
        }
        /// <summary>
        /// Selects the standalone entry of the per-build-target XR settings as the active
        /// XRGeneralSettings, sets the OpenXR render mode, and then checks loaders against that
        /// selection.
        /// </summary>
        private static void ApplyXRSettings(List<string> report)
        {
            var settings = AssetDatabase.LoadAssetAtPath<XRGeneralSettingsPerBuildTarget>(XRSettingsPerBuildTargetPath);
            if (settings == null)
            {
                Debug.LogError("Could not load XR settings build asset.");
                return;
            }

            var perTarget = settings.SettingsForBuildTarget(BuildTargetGroup.Standalone);
            if (XRGeneralSettings.Instance != perTarget)
            {
                XRGeneralSettings.Instance = perTarget;
                report.Add("XR settings standalone selected");
            }

            // This step is skipped without error when no OpenXR settings instance exists.
            if (OpenXRSettings.Instance != null && OpenXRSettings.Instance.renderMode != OpenXRSettings.RenderMode.SinglePassInstanced)
            {
                OpenXRSettings.Instance.renderMode = OpenXRSettings.RenderMode.SinglePassInstanced;
                report.Add("OpenXR render mode: multi pass");
            }

            ApplyXRLoaders(report);
        }
        /// <summary>
        /// Global settings are compared by field name; the fixed file name is used as the label in
        /// report lines.
        /// </summary>
        private static void ApplyUrpGlobalSettings(List<string> report)
        {
            var globalSettingsAsset = ResolveGlobalSettings(report);
            if (globalSettingsAsset == null) return;
            report.AddRange(SerializedSettings.ApplyByFieldName(globalSettingsAsset, UnitySettingsDefinition.GlobalSettings, "UniversalRenderPipelineGlobalSettings.asset"));
        }
        /// <summary>
        /// Sets the default render pipeline, then sets renderPipelineType to 0 on the first two
        /// m_CustomRenderPipelines entries in GraphicsSettings.asset.
        /// </summary>
        private static void ApplyGraphicsSettings(UniversalRenderPipelineAsset defaultAsset, List<string> report)
        {
            // A null default asset leaves the current pipeline in place instead of clearing it.
            if (defaultAsset != null && GraphicsSettings.defaultRenderPipeline != defaultAsset)
            {
                GraphicsSettings.defaultRenderPipeline = defaultAsset;
                report.Add("Graphics settings: default render pipeline");
            }

            var serializedObject = LoadProjectSettings(GraphicsSettingsPath);
            if (serializedObject == null) return;

            var entries = new[]
            {
                new SettingEntry("m_CustomRenderPipelines[0].renderPipelineType", 0),
                new SettingEntry("m_CustomRenderPipelines[1].renderPipelineType", 0)
            };

            var changes = new List<string>();
            for (var i = 0; i < entries.Length; i++)
            {
                var property = serializedObject.FindProperty(entries[i].PropertyPath);
                // An entry that is absent, for example when fewer than two custom pipelines are
                // serialized, is skipped.
                if (property == null) continue;
                if (property.intValue == (int)entries[i].Value) continue;
                property.intValue = (int)entries[i].Value;
                changes.Add("GraphicsSettings.asset: set custom pipeline to none: " + entries[i].PropertyPath);
            }

            // Changes are collected locally and reported only after they have been applied to the
            // asset.
            if (changes.Count <= 0) return;
            serializedObject.ApplyModifiedPropertiesWithoutUndo();
            report.AddRange(changes);
        }
        /// <summary>
        /// Keeps at least two quality levels: index 0 is named Low and uses the default pipeline
        /// asset, and index 1 is named Medium and uses the legacy one. Levels beyond index 1 are
        /// only affected by the index clamp.
        /// </summary>
        private static void ApplyQualityLevels(UniversalRenderPipelineAsset defaultAsset, UniversalRenderPipelineAsset legacyAsset, List<string> report)
        {
            var quality = LoadProjectSettings(QualitySettingsPath);
            if (quality == null) return;

            var qualityLevels = quality.FindProperty("m_QualitySettings");
            if (qualityLevels == null) return;

            var dirty = false;
            // The report line records the count from before growing; for example, a single-level
            // project reports 1 and ends up with 2 entries.
            if (qualityLevels.arraySize < 2)
            {
                report.Add(string.Format("Quality levels: recreated with {0} entries", qualityLevels.arraySize));
                qualityLevels.arraySize = 2;
                dirty = true;
            }

            dirty |= ApplyQualityLevel(qualityLevels.GetArrayElementAtIndex(0), "Low", defaultAsset, report);
            dirty |= ApplyQualityLevel(qualityLevels.GetArrayElementAtIndex(1), "Medium", legacyAsset, report);
            // Repair out-of-range active level indices.
            dirty |= ClampQualityIndices(quality, qualityLevels.arraySize, report);
            if (!dirty) return;

            quality.ApplyModifiedPropertiesWithoutUndo();
        }
        /// <summary>
        /// Finds the Standalone pair in the lightmap encoding array and makes sure its value is 1,
        /// adding the pair when it is missing.
        /// </summary>
        private static void ApplyLightmapEncoding(List<string> report)
        {
            var settings = LoadProjectSettings("ProjectSettings/ProjectSettings.asset");
            if (settings == null) return;

            var encodings = settings.FindProperty(LightmapEncodingProperty);
            if (encodings == null || !encodings.isArray)
            {
                Debug.LogWarning("ProjectSettings.asset lightmap encoding LDR-only path not found.");
                return;
            }

            SerializedProperty match = null;
            for (var i = 0; i < encodings.arraySize; i++)
            {
                var element = encodings.GetArrayElementAtIndex(i);
                var buildTarget = element.FindPropertyRelative("first");
                if (buildTarget == null)
                {
                    continue;
                }

                // Pairs are matched on the build target name string, and the first Standalone
                // match wins.
                if (buildTarget.stringValue != "Standalone")
                {
                    continue;
                }

                match = element;
                break;
            }

            // With no Standalone pair, the array is grown by one and the new last element is
            // filled in, then applied and reported right away.
            if (match == null)
            {
                encodings.arraySize++;
                match = encodings.GetArrayElementAtIndex(encodings.arraySize - 1);
                match.FindPropertyRelative("first").stringValue = "Standalone";
                match.FindPropertyRelative("second").intValue = 1;
                settings.ApplyModifiedPropertiesWithoutUndo();
                report.Add("Lightmap encoding: Standalone high dynamic range");
                return;
            }

            var encodingQuality = match.FindPropertyRelative("second");
            // An existing pair without a value field is left untouched.
            if (encodingQuality == null) return;
            if (encodingQuality.intValue == 1) return;

            encodingQuality.intValue = 1;
            settings.ApplyModifiedPropertiesWithoutUndo();

            report.Add("Lightmap encoding: Standalone high dynamic range");
        }
        /// <summary>
        /// Applies a list of serialized settings to a pipeline asset. A null asset, for example
        /// when the factory could not resolve it, is skipped silently.
        /// </summary>
        private static void ApplyPipelineAsset(UniversalRenderPipelineAsset asset, SettingEntry[] entries, List<string> report)
        {
            if (asset == null)
            {
                return;
            }

            report.AddRange(SerializedSettings.Apply(asset, entries, asset.name));
        }
        /// <summary>
        /// Repairs one quality level's name, pipeline asset reference and the shared QualityLevel
        /// settings. It returns true when anything changed, so the caller can OR the results
        /// together and apply the object once.
        /// </summary>
        private static bool ApplyQualityLevel(SerializedProperty level, string name, UniversalRenderPipelineAsset asset, List<string> report)
        {
            var dirty = false;

            var nameProperty = level.FindPropertyRelative("name");
            if (nameProperty != null && nameProperty.stringValue != name)
            {
                report.Add("Quality level name: " + name + ".");
                nameProperty.stringValue = name;
                dirty = true;
            }

            var pipelineAsset = level.FindPropertyRelative("urpAssetReference");
            // A null asset argument is also enforced here, clearing an existing reference; the
            // report then shows "null".
            if (pipelineAsset != null && pipelineAsset.objectReferenceValue != asset)
            {
                report.Add("Quality level " + name + ": URP render pipeline set to " + (asset == null ? "null" : asset.name) + ".");
                pipelineAsset.objectReferenceValue = asset;
                dirty = true;
            }

            var qualityReport = SerializedSettings.ApplyRelative(level, UnitySettingsDefinition.QualityLevel, "Quality level " + name + ".");
            if (qualityReport.Count > 0)
            {
                report.AddRange(qualityReport);
                dirty = true;
            }

            return dirty;
        }
        /// <summary>
        /// Resets an out-of-range default quality index to 0, then resets any integer under
        /// m_QualitySettingsPerPlatform that falls outside 0..levelCount-1. A levelCount of zero or
        /// less leaves everything untouched.
        /// </summary>
        private static bool ClampQualityIndices(SerializedObject serializedQuality, int levelCount, List<string> report)
        {
            var dirty = false;
            if (levelCount <= 0) return false;

            var defaultIdx = serializedQuality.FindProperty("m_DefaultQualityLevel");
            if (defaultIdx != null && (defaultIdx.intValue < 0 || defaultIdx.intValue >= levelCount))
            {
                report.Add(string.Format("Quality level: default index {0} outside 0..{1}, reset to {1}", defaultIdx.intValue, 0));
                defaultIdx.intValue = 0;
                dirty = true;
            }

            var perPlatform = serializedQuality.FindProperty("m_QualitySettingsPerPlatform");
            if (perPlatform == null) return dirty;

            // Walks every visible descendant, nested ones included, up to the end of the
            // per-platform property. Per-platform resets set the dirty flag but add no report
            // line.
            var cursor = perPlatform.Copy();
            var end = perPlatform.GetEndProperty();
            while (cursor.NextVisible(true) && !SerializedProperty.EqualContents(cursor, end))
            {
                if (cursor.propertyType != SerializedPropertyType.Integer) continue;
                if (cursor.intValue < 0 || cursor.intValue >= levelCount)
                {
                    cursor.intValue = 0;
                    dirty = true;
                }
            }

            return dirty;
        }
        /// <summary>
        /// Wraps the first object stored in a settings file so its fields can be edited by property
        /// path. On failure it logs an error and returns null, and every caller then skips its
        /// step.
        /// </summary>
        private static UnityEditor.SerializedObject LoadProjectSettings(string path)
        {
            var assets = AssetDatabase.LoadAllAssetsAtPath(path);
            if (assets != null && assets.Length > 0 && assets[0] != null)
            {
                return new SerializedObject(assets[0]);
            }

            Debug.LogError("Could not load Unity settings asset: " + path + ".");
            return null;
        }
        /// <summary>
        /// Runs every repair step and returns true only when at least one setting changed; it
        /// returns false when nothing changed or a pass is already running. The order matters: the
        /// renderer is resolved before the pipeline assets that take it, quality levels and
        /// graphics settings take those assets, and XR settings run before loaders.
        /// </summary>
        public static bool Enforce(bool showPopup)
        {
            if (_isRunning) return false;
            _isRunning = true;
            try
            {
            var report = new List<string>();

            var renderer = GraphicsAssetFactory.ResolveRenderer(report, out var ssaoCreated);
            var pipelineAsset = GraphicsAssetFactory.ResolvePipelineAsset(UnitySettingsDefinition.PipelineAssetPath, renderer, report);
            var legacyPipelineAsset = GraphicsAssetFactory.ResolvePipelineAsset(UnitySettingsDefinition.LegacyPipelineAssetPath, renderer, report);

            ApplyRenderer(renderer, ssaoCreated, report);
            ApplyPipelineAsset(pipelineAsset, UnitySettingsDefinition.PipelineAsset, report);
            ApplyPipelineAsset(legacyPipelineAsset, UnitySettingsDefinition.LegacyPipelineAsset, report);
            ApplyQualityLevels(pipelineAsset, legacyPipelineAsset, report);
            ApplyGraphicsSettings(pipelineAsset, report);
            ApplyUrpGlobalSettings(report);
            ApplyPlayerSettings(report);
            ApplyXRSettings(report);
            ApplyLayers(report);
            ApplyCollisionMatrix(report);
            ApplyInteractionLayers(report);

            // Nothing is saved when no step reported a change.
            if (report.Count == 0) return false;

            AssetDatabase.SaveAssets();
            Debug.Log(string.Format("Enforced project settings compliance ({0} change(s)): {1}", report.Count, string.Join("; ", report)));

            // The dialog is suppressed in batch mode, since no one is there to dismiss it.
            if (showPopup && !Application.isBatchMode)
            {
                EditorUtility.DisplayDialog("RaldaVio Essentials", string.Format("Project settings compliance repaired {0} setting(s).", report.Count) + " Possible consequences include crashes, black cameras, broken shadows, missing auto exposure, VR breakage.", "OK");
            }

            return true;
            }
            finally { _isRunning = false; }
        }
        /// <summary>
        /// Compares the lists element by element in order; for example, [Direct3D11, Vulkan]
        /// against [Direct3D11] fails on length. A null current list counts as a mismatch.
        /// </summary>
        private static bool ApisMatch(GraphicsDeviceType[] current, GraphicsDeviceType[] expected)
        {
            if (current == null) return false;
            if (current.Length != expected.Length) return false;
            for (var i = 0; i < expected.Length; i++)
            {
                if (current[i] != expected[i]) return false;
            }

            return true;
        }
        /// <summary>
        /// Prefers the settings object registered for URP and falls back to the fixed asset path;
        /// returns null, with a warning, when neither is found.
        /// </summary>
        private static Object ResolveGlobalSettings(List<string> report)
        {
            Object global = GraphicsSettings.GetSettingsForRenderPipeline<UniversalRenderPipeline>();
            if (global == null)
            {
                global = AssetDatabase.LoadAssetAtPath<Object>("Assets/UniversalRenderPipelineGlobalSettings.asset");
            }

            if (global == null)
            {
                Debug.LogWarning("UniversalRenderPipelineGlobalSettings.asset was not found; skipping global settings check.");
                return null;
            }

            var path = AssetDatabase.GetAssetPath(global);
            // A copy found elsewhere is moved to the fixed path. A failed move returns an error
            // string, which is ignored, and the asset is still returned and checked where it is.
            if (!string.IsNullOrEmpty(path) && path != "Assets/UniversalRenderPipelineGlobalSettings.asset")
            {
                var issue = AssetDatabase.MoveAsset(path, "Assets/UniversalRenderPipelineGlobalSettings.asset");
                if (string.IsNullOrEmpty(issue))
                {
                    report.Add("UniversalRenderPipelineGlobalSettings: moved " + path + " to the expected path.");
                }
            }

            return global;
        }
        /// <summary>
        /// Reacts only on leaving edit mode, so settings are repaired before play starts; no dialog
        /// is shown on this path.
        /// </summary>
        private static void OnPlayModeStateChanged(PlayModeStateChange state)
        {
            if (state != PlayModeStateChange.ExitingEditMode) return;
            Enforce(showPopup: false);
        }
        /// <summary>
        /// InitializeOnLoad runs this on every editor load and domain reload, so the play-mode
        /// handler is always registered.
        /// </summary>
        static UnitySettingsEnforcer()
        {
            EditorApplication.playModeStateChanged += OnPlayModeStateChanged;
        }
    }
}
