/*
 * Finds or creates the URP renderer data and pipeline assets at fixed paths, then wires them
 * together so the pipeline holds exactly one renderer, used as its default. Resolve looks at the
 * expected path first, then moves a same-named asset from under Assets into place, and a new asset
 * is created only when both fail. Edits go through SerializedObject on the assets' private
 * serialized fields, and successful steps append a tagged line to the shared report list.
 * ResolvePipelineAsset takes a renderer such as the one ResolveRenderer returns, which also has
 * SSAO, decal and post-process data ensured.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace RaldaVio.SDK.Editor.Helpers.UnitySettings
{
    internal static partial class GraphicsAssetFactory
    {
        public static UniversalRenderPipelineAsset ResolvePipelineAsset(string path, UniversalRendererData renderer, List<string> report)
        {
            // A null result means no asset sat at the path and no same-named one could be moved
            // there.
            var pipeline = Resolve<UniversalRenderPipelineAsset>(path, report);
            if (pipeline == null)
            {
                pipeline = ScriptableObject.CreateInstance<UniversalRenderPipelineAsset>();
                CreateAsset(pipeline, path, report);
            }
            // This runs for found and created pipelines alike, so an existing pipeline with
            // several renderers is cut down to this one.
            AssignRenderer(pipeline, renderer, path, report);
            return pipeline;
        }

        public static UniversalRendererData ResolveRenderer(List<string> report, out bool ssaoCreated)
        {
            var renderer = Resolve<UniversalRendererData>(UnitySettingsDefinition.RendererAssetPath, report);
            if (renderer == null)
            {
                renderer = ScriptableObject.CreateInstance<UniversalRendererData>();
                CreateAsset(renderer, UnitySettingsDefinition.RendererAssetPath, report);
            }
            // ssaoCreated carries only the SSAO result; the decal call's return value is
            // discarded.
            ssaoCreated = EnsureFeature<ScreenSpaceAmbientOcclusion>(renderer, "ScreenSpaceAmbientOcclusion", report);
            EnsureFeature<DecalRendererFeature>(renderer, "DecalRendererFeature", report);
            EnsurePostProcessData(renderer, report);
            // Saving first means the reload below returns the asset as stored at the expected
            // path.
            AssetDatabase.SaveAssets();
            return AssetDatabase.LoadAssetAtPath<UniversalRendererData>(UnitySettingsDefinition.RendererAssetPath);
        }

        private static void AddFeature(UniversalRendererData renderer, ScriptableRendererFeature feature)
        {
            // The feature becomes a sub-asset first so that it has a local file identifier to
            // record in the map below.
            AssetDatabase.AddObjectToAsset(feature, renderer);
            var serialized = new SerializedObject(renderer);
            var featuresProp = serialized.FindProperty("m_RendererFeatures");
            // The features list and the map grow in step; with two features present, the new one
            // lands at index 2 in both.
            featuresProp.arraySize++;
            featuresProp.GetArrayElementAtIndex(featuresProp.arraySize - 1).objectReferenceValue = feature;
            AssetDatabase.TryGetGUIDAndLocalFileIdentifier(feature, out _, out long localId);
            var mapProp = serialized.FindProperty("m_RendererFeatureMap");
            mapProp.arraySize++;
            mapProp.GetArrayElementAtIndex(mapProp.arraySize - 1).longValue = localId;
            serialized.ApplyModifiedPropertiesWithoutUndo();
            EditorUtility.SetDirty(renderer);
        }

        private static void RemoveFeatureAt(UniversalRendererData renderer, int index)
        {
            // The feature is read before its slot is deleted, and the same index is removed from
            // both arrays to keep them aligned, so index must be within rendererFeatures.
            var feature = renderer.rendererFeatures[index];
            var serialized = new SerializedObject(renderer);
            serialized.FindProperty("m_RendererFeatures").DeleteArrayElementAtIndex(index);
            serialized.FindProperty("m_RendererFeatureMap").DeleteArrayElementAtIndex(index);
            serialized.ApplyModifiedPropertiesWithoutUndo();
            // A null slot only loses its array entries; a real feature is detached from the
            // renderer asset and destroyed, with asset destruction allowed.
            if (feature != null)
            {
                AssetDatabase.RemoveObjectFromAsset(feature);
                UnityEngine.Object.DestroyImmediate(feature, true);
            }
            EditorUtility.SetDirty(renderer);
        }

        private static void EnsurePostProcessData(UniversalRendererData renderer, List<string> report)
        {
            if (renderer == null) return;
            var so = new SerializedObject(renderer);
            var prop = so.FindProperty("m_PostProcessData");
            // An existing assignment is kept, and nothing happens if the field is not found.
            if (prop == null || prop.objectReferenceValue != null) return;
            var guids = AssetDatabase.FindAssets("t:PostProcessData");
            PostProcessData chosen = null;
            // The first candidate whose path starts with the Packages/com.unity. prefix wins;
            // otherwise the last loadable one does, so for Assets/A, that prefix plus /B, then
            // Assets/C, B is picked.
            foreach (var guid in guids)
            {
                var path = AssetDatabase.GUIDToAssetPath(guid);
                var data = AssetDatabase.LoadAssetAtPath<PostProcessData>(path);
                if (data == null) continue;
                chosen = data;
                if (path.StartsWith("Packages/com.unity."))
                {
                    break;
                }
            }
            if (chosen == null)
            {
                Debug.LogWarning("No PostProcessData found in project");
                return;
            }
            prop.objectReferenceValue = chosen;
            so.ApplyModifiedPropertiesWithoutUndo();
            EditorUtility.SetDirty(renderer);
            report.Add("[RalroNor] Assigned PostProcessData to Renderer");
        }

        private static void AssignRenderer(UniversalRenderPipelineAsset pipeline, UniversalRendererData renderer, string pipelinePath, List<string> report)
        {
            if (pipeline == null || renderer == null) return;
            var so = new SerializedObject(pipeline);
            var m_RendererDataList = so.FindProperty("m_RendererDataList");
            var m_DefaultRendererIndex = so.FindProperty("m_DefaultRendererIndex");
            // Already one entry, equal to this renderer, with default index 0 means nothing to
            // change.
            if (m_RendererDataList != null && m_RendererDataList.arraySize == 1 && m_RendererDataList.GetArrayElementAtIndex(0).objectReferenceValue == renderer && m_DefaultRendererIndex != null && m_DefaultRendererIndex.intValue == 0) return;
            // Any extra renderer entries are dropped here.
            m_RendererDataList.arraySize = 1;
            m_RendererDataList.GetArrayElementAtIndex(0).objectReferenceValue = renderer;
            m_DefaultRendererIndex.intValue = 0;
            so.ApplyModifiedPropertiesWithoutUndo();
            EditorUtility.SetDirty(pipeline);
            // A fresh SerializedObject re-reads the applied data to check that the reference
            // actually stuck.
            var so2 = new SerializedObject(pipeline);
            if (so2.FindProperty("m_RendererDataList").GetArrayElementAtIndex(0).objectReferenceValue == null)
            {
                Debug.LogError($"Failed to assign renderer to {pipelinePath} — check console for errors.");
                return;
            }
            report.Add($"[RalroNor] Assigned UniversalRendererData to {pipelinePath}");
        }

        private static T Resolve<T>(string expectedPath, List<string> report) where T : ScriptableObject
        {
            var existing = AssetDatabase.LoadAssetAtPath<T>(expectedPath);
            // Fast path: the asset is already where it is expected.
            if (existing != null) return existing;
            var assetName = System.IO.Path.GetFileNameWithoutExtension(expectedPath);
            // The search covers only the Assets folder and matches by type name.
            var guids = AssetDatabase.FindAssets($"t:{typeof(T).Name}", new[] { "Assets" });
            foreach (var guid in guids)
            {
                var path = AssetDatabase.GUIDToAssetPath(guid);
                // These three paths are never moved, including the renderer's own expected path.
                if (path == "Assets/FakeLit/OptimizedFakeLitRendererData.asset") continue;
                if (path == "Assets/FakeLit/OptimizedFakeLitPipelineAsset.asset") continue;
                if (path == UnitySettingsDefinition.RendererAssetPath) continue;
                // Only the file name must match, so for an expected path ending Foo.asset,
                // Assets/Other/Foo.asset qualifies.
                if (System.IO.Path.GetFileNameWithoutExtension(path) != assetName) continue;
                // MoveAsset returns an empty string on success; on failure the loop tries the next
                // candidate.
                if (string.IsNullOrEmpty(AssetDatabase.MoveAsset(path, expectedPath)))
                {
                    report.Add($"[RalroNor] Using {path} as {expectedPath}");
                    return AssetDatabase.LoadAssetAtPath<T>(expectedPath);
                }
            }
            return null;
        }

        private static void CreateAsset(UnityEngine.ScriptableObject asset, string path, List<string> report)
        {
            var dir = System.IO.Path.GetDirectoryName(path);
            // A folder unknown to the AssetDatabase is created directly on disk before the asset
            // is written into it.
            if (!string.IsNullOrEmpty(dir) && !AssetDatabase.IsValidFolder(dir))
                System.IO.Directory.CreateDirectory(dir);
            AssetDatabase.CreateAsset(asset, path);
            // Synchronous import makes the new asset loadable right after this call.
            AssetDatabase.ImportAsset(path, ImportAssetOptions.ForceSynchronousImport);
            report.Add($"[RalroNor] Created {path}");
        }
    }
}
