/*
 * Builds a simplified fallback version of an avatar and saves it as a prefab in a freshly
 * recreated output folder. GenerateFallbackMesh gathers the avatar's renderers, packs their
 * materials into an albedo atlas (plus emission, either painted into it or as its own atlas),
 * merges the meshes and reduces the triangle count. The preview path applies the result to a
 * stripped copy of the avatar; the upload path attaches it to the avatar itself behind an LOD
 * group. Both export an FBX from a throwaway clone and swap the renderer onto the mesh that export
 * returns before saving the prefab.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Helpers
{
    public class AvatarFallbackHelper
    {
        /// <summary>
        /// Side length in pixels of the albedo atlas. The same value is passed to the emission
        /// builders as the size of the albedo layout the rects refer to.
        /// </summary>
        const int ATLAS_RESOLUTION = 1024;
        /// <summary>
        /// Side length of the separate emission atlas used when emission is not baked into the
        /// albedo.
        /// </summary>
        const int EMISSION_ATLAS_RESOLUTION = 512;
        const float EMISSION_INTENSITY = 1f;
        /// <summary>
        /// Screen-relative LOD thresholds passed to SetupFallbackLODGroup by both upload paths.
        /// </summary>
        const float LOD_FALLBACK_VALUE = 0.4f;
        const float LOD_CULLED_VALUE = 0.01f;
        /// <summary>
        /// Upper bound on removal passes in StripPreviewAvatar, so a chain of dependencies is
        /// peeled apart for at most this many rounds.
        /// </summary>
        const int STRIP_COMPONENT_ITERATIONS = 10;

        /// <summary>
        /// Unlit fallbacks get emission painted straight into the albedo atlas. Every other shader
        /// type keeps a separate emission map, so this method never returns EmissionMode.None.
        /// </summary>
        static AvatarFallbackMaterialsHelper.EmissionMode GetEmissionMode(FallbackShaderType material)
        {
            return material == FallbackShaderType.Unlit
                ? AvatarFallbackMaterialsHelper.EmissionMode.BakedIntoAlbedo
                : AvatarFallbackMaterialsHelper.EmissionMode.SeparateMap;
        }

        /// <summary>
        /// Only the Unlit fallback animates LOD cross-fading in CreateAvatarWithFallback.
        /// CreateAvatarWithCustomFallback passes true regardless.
        /// </summary>
        static bool ShouldAnimateCrossFading(FallbackShaderType material)
        {
            return material == FallbackShaderType.Unlit;
        }

        /// <summary>
        /// A null attribute slot never matches. A subclass of the required type also counts, so a
        /// component that derives from a required type is kept too.
        /// </summary>
        static bool IsRequiredType(System.Type requiredType, System.Type candidateType)
        {
            return requiredType != null
                && (requiredType == candidateType || candidateType.IsSubclassOf(requiredType));
        }

        /// <summary>
        /// Keeps a component when another surviving component on the same GameObject declares it in
        /// a RequireComponent attribute, including inherited attributes. Components destroyed
        /// earlier in the pass compare equal to null under Unity's equality and are skipped, so
        /// they no longer protect their dependencies.
        /// </summary>
        static bool IsRequiredByRemainingComponents(Component candidate, List<Component> remainingComponents)
        {
            if (candidate == null)
                return false;

            var candidateType = candidate.GetType();

            foreach (var remainingComponent in remainingComponents)
            {
                if (remainingComponent == null || remainingComponent == candidate || remainingComponent.gameObject != candidate.gameObject)
                    continue;

                var requireComponents = remainingComponent.GetType()
                    .GetCustomAttributes(typeof(RequireComponent), true)
                    .Cast<RequireComponent>();

                foreach (var requireComponent in requireComponents)
                {
                    if (IsRequiredType(requireComponent.m_Type0, candidateType)
                        || IsRequiredType(requireComponent.m_Type1, candidateType)
                        || IsRequiredType(requireComponent.m_Type2, candidateType))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the saved prefab path, or an empty string when the root is missing or mesh
        /// generation fails. All changes are made on an instantiated copy, and the avatarRoot
        /// argument is only read here.
        /// </summary>
        public static string GenerateFallbackPreview(GameObject avatarRoot, FallbackShaderType material, int triangles = AvatarFallbackValidationHelper.FALLBACK_TRIANGLES, bool preserveSurfaceCurvature = false, bool useBarycentricCoordinateInterpolation = false)
        {
            if (avatarRoot == null)
            {
                Debug.LogError("Missing Win Avatar!");
                return string.Empty;
            }

            var outputName = avatarRoot.name + "_FallbackPreview";
            var meshiaSettings = new AvatarFallbackMeshiaHelper.MeshiaSettings
            {
                TargetTriangles = triangles,
                PreserveSurfaceCurvature = preserveSurfaceCurvature,
                UseBarycentricCoordinateInterpolation = useBarycentricCoordinateInterpolation
            };
            var generated = GenerateFallbackMesh(avatarRoot, outputName, material, meshiaSettings);
            if (generated == null)
                return string.Empty;

            var fallbackMesh = generated.Mesh;
            var bonePaths = generated.BonePaths;

            // Runs only after generation succeeded, so a failed generation leaves any existing
            // preview folder alone.
            var exportFolder = AvatarFallbackAssetHelper.RecreateOutputFolder(AvatarFallbackOutputType.Preview, outputName);
            var previewRoot = Object.Instantiate(avatarRoot);
            previewRoot.name = outputName;
            // Stripping must happen before the fallback renderer is added, otherwise the new
            // SkinnedMeshRenderer would itself be removed as an unneeded component.
            StripPreviewAvatar(previewRoot);

            var previewTransform = previewRoot.transform;
            // Bone paths recorded against the original root are resolved on the copy so the
            // renderer binds to the copy's own transforms.
            var resolvedBones = AvatarFallbackRendererHelper.ResolveFallbackBones(previewTransform, bonePaths);
            // The root bone is the first resolved bone that sits directly under the root. For
            // example, with bones [Hips, Spine] and Hips parented to the root, Hips is chosen; if
            // none qualifies, the root itself is used.
            var resolvedRootBone = resolvedBones.FirstOrDefault(b => b != null && b.parent == previewTransform) ?? previewTransform;

            var fallbackRendererObject = GetPreviewRendererObject(previewRoot);
            var fallbackRenderer = fallbackRendererObject.AddComponent<SkinnedMeshRenderer>();
            fallbackRenderer.sharedMesh = fallbackMesh;
            fallbackRenderer.bones = resolvedBones;
            fallbackRenderer.rootBone = resolvedRootBone;
            // Keeps skinned bounds updated even when the original bounds would put the mesh
            // off-screen.
            fallbackRenderer.updateWhenOffscreen = true;
            // The original avatar's transform and source renderer list are passed along with the
            // new renderer so the copy's leftover source objects can be matched and removed.
            AvatarFallbackRendererHelper.RemoveEmptySourceRendererObjects(previewRoot, avatarRoot.transform, generated.SourceRenderers, fallbackRenderer);

            // Export FBX
            GameObject temp = Object.Instantiate(previewRoot);
            // Export works on a second clone so preparing it for FBX does not change the preview
            // object that becomes the prefab.
            AvatarFallbackRendererHelper.PrepareFallbackForFbxExport(temp, fallbackRendererObject.name);
            var export = AvatarFallbackFbxExporterHelper.ExportAndResolveFallbackMesh(fallbackMesh, temp, fallbackRendererObject.name, exportFolder, outputName);
            var finalMesh = export.FinalMesh;
            Object.DestroyImmediate(temp);
            // Once the clone is gone, the renderer is pointed at whatever mesh the export settled
            // on.
            fallbackRenderer.sharedMesh = finalMesh;
            // Picks the log label: an FBX-backed mesh, a successful export that did not yield an
            // FBX mesh, or the in-memory mesh when export failed.
            var exportMethodMessage = export.UsingFbxMesh ? "FBX mesh asset" : export.ExportSucceeded ? "Fallback UV Unwrap" : "orphan mesh";

            // The atlas exists only when the source renderers had at least one non-null material.
            // Otherwise the renderer is saved without a created material.
            if (generated.AlbedoAtlas != null)
            {
                AvatarFallbackMaterialsHelper.CreateAndSaveFallbackMaterial(fallbackRenderer, generated.AlbedoAtlas, generated.EmissionAtlas, exportFolder, outputName, material, generated.EmissionMode, EMISSION_INTENSITY);
            }

            string prefabPath = exportFolder + "/" + outputName + ".prefab";
            // The prefab is saved before the copy is destroyed and before the temporary export
            // mesh is cleaned up.
            PrefabUtility.SaveAsPrefabAsset(previewRoot, prefabPath);
            Object.DestroyImmediate(previewRoot);
            AvatarFallbackFbxExporterHelper.CleanupTemporaryMesh(export);
            AssetDatabase.SaveAssets();
            AssetDatabase.Refresh();

            Debug.Log("Fallback preview (embedded, " + exportMethodMessage + ") saved to: " + prefabPath);
            return prefabPath;
        }

        /// <summary>
        /// Removes every component except Animators and Transforms, in passes. A component needed
        /// by another survivor waits until that dependent is gone. For example, if B is listed
        /// before A and A requires B, pass one keeps B and destroys A, and pass two destroys B. The
        /// loop ends when a pass removes nothing or after STRIP_COMPONENT_ITERATIONS passes.
        /// </summary>
        static void StripPreviewAvatar(GameObject previewRoot)
        {
            bool changed;
            var iterations = 0;

            do
            {
                changed = false;
                iterations++;

                var candidates = previewRoot.GetComponentsInChildren<Component>(true)
                    .Where(component => component != null)
                    .Where(component => !(component is Animator))
                    .Where(component => !(component is Transform))
                    .ToList();

                foreach (var component in candidates)
                {
                    // The null check also skips entries already destroyed earlier in this pass.
                    if (component == null || IsRequiredByRemainingComponents(component, candidates))
                        continue;

                    Object.DestroyImmediate(component);
                    changed = true;
                }
            } while (changed && iterations < STRIP_COMPONENT_ITERATIONS);

            foreach (var animator in previewRoot.GetComponentsInChildren<Animator>(true))
            {
                // Animators stay so the rig keeps its avatar, but their controllers are cleared so
                // the preview does not play the source animation logic.
                animator.runtimeAnimatorController = null;
            }

            foreach (var transform in previewRoot.GetComponentsInChildren<Transform>(true))
            {
                var go = transform.gameObject;
                // Components with missing scripts are filtered out as null above, so they are
                // removed separately here for every object in the hierarchy.
                if (GameObjectUtility.GetMonoBehavioursWithMissingScriptCount(go) > 0)
                {
                    GameObjectUtility.RemoveMonoBehavioursWithMissingScript(go);
                }
            }
        }

        /// <summary>
        /// Returns the first transform named Armature in hierarchy order, ignoring case and
        /// including the root. If there is none, a new empty child with that name is created under
        /// the root.
        /// </summary>
        static GameObject GetPreviewRendererObject(GameObject previewRoot)
        {
            var armature = previewRoot.GetComponentsInChildren<Transform>(true)
                .FirstOrDefault(t => string.Equals(t.name, "Armature", System.StringComparison.OrdinalIgnoreCase));

            if (armature != null)
                return armature.gameObject;

            var fallback = new GameObject("Armature");
            fallback.transform.SetParent(previewRoot.transform, false);
            return fallback;
        }

        /// <summary>
        /// Unlike the preview path, this changes avatarRoot in place. It adds a fallback child and
        /// an LOD group, then saves the avatar itself as the prefab. Returns an empty string when
        /// the root is missing or generation fails.
        /// </summary>
        public static string CreateAvatarWithFallback(GameObject avatarRoot, FallbackShaderType material, int triangles = AvatarFallbackValidationHelper.FALLBACK_TRIANGLES)
        {
            if (avatarRoot == null)
            {
                Debug.LogError("Missing Win Avatar!");
                return string.Empty;
            }

            var outputName = avatarRoot.name;
            var meshiaSettings = new AvatarFallbackMeshiaHelper.MeshiaSettings { TargetTriangles = triangles };
            var generated = GenerateFallbackMesh(avatarRoot, outputName, material, meshiaSettings);
            if (generated == null)
                return string.Empty;

            var fallbackMesh = generated.Mesh;
            var bonePaths = generated.BonePaths;

            var instRoot = avatarRoot.transform;
            var resolvedBones = AvatarFallbackRendererHelper.ResolveFallbackBones(instRoot, bonePaths);
            var resolvedRootBone = resolvedBones.FirstOrDefault(b => b != null && b.parent == instRoot) ?? instRoot;

            var fallbackGO = new GameObject(outputName + "_Fallback");
            // The child is created with local transform values, so the fallback mesh stays aligned
            // with the avatar's root.
            fallbackGO.transform.SetParent(instRoot, false);
            var fallbackRenderer = fallbackGO.AddComponent<SkinnedMeshRenderer>();
            fallbackRenderer.sharedMesh = fallbackMesh;
            fallbackRenderer.bones = resolvedBones;
            fallbackRenderer.rootBone = resolvedRootBone;
            fallbackRenderer.updateWhenOffscreen = true;

            var exportFolder = AvatarFallbackAssetHelper.RecreateOutputFolder(AvatarFallbackOutputType.Upload, outputName);

            if (generated.AlbedoAtlas != null)
            {
                AvatarFallbackMaterialsHelper.CreateAndSaveFallbackMaterial(fallbackRenderer, generated.AlbedoAtlas, generated.EmissionAtlas, exportFolder, outputName, material, generated.EmissionMode, EMISSION_INTENSITY);
            }
            // The LOD group is set up before the export clone is made, so the clone already
            // contains the fallback child and the LOD setup.
            AvatarFallbackLodHelper.SetupFallbackLODGroup(avatarRoot, fallbackRenderer, LOD_FALLBACK_VALUE, LOD_CULLED_VALUE, ShouldAnimateCrossFading(material));

            // Export FBX before converting to prefab
            GameObject temp = Object.Instantiate(avatarRoot);
            AvatarFallbackRendererHelper.PrepareFallbackForFbxExport(temp, fallbackGO.name);
            // The fallback object is found in the clone by the name given to fallbackGO, so that
            // name must stay unique under the avatar.
            var export = AvatarFallbackFbxExporterHelper.ExportAndResolveFallbackMesh(fallbackMesh, temp, fallbackGO.name, exportFolder, outputName);
            var finalMesh = export.FinalMesh;
            Object.DestroyImmediate(temp);
            fallbackRenderer.sharedMesh = finalMesh;
            var exportMethodMessage = export.UsingFbxMesh ? "FBX mesh asset" : export.ExportSucceeded ? "Fallback UV Unwrap" : "orphan mesh";

            string prefabPath = exportFolder + "/" + outputName + ".prefab";
            PrefabUtility.SaveAsPrefabAsset(avatarRoot, prefabPath);
            AvatarFallbackFbxExporterHelper.CleanupTemporaryMesh(export);
            AssetDatabase.SaveAssets();
            AssetDatabase.Refresh();

            Debug.Log("Fallback-embedded avatar (" + exportMethodMessage + ") saved.");
            return prefabPath;
        }

        /// <summary>
        /// Returns an empty string when either argument is missing, validation fails, or attaching
        /// fails. A passing validation that still carries a message is logged as a warning rather
        /// than stopping the build.
        /// </summary>
        public static string CreateAvatarWithCustomFallback(GameObject avatarRoot, GameObject customFallbackPrefab)
        {
            if (avatarRoot == null)
            {
                Debug.LogError("Missing Win Avatar!");
                return string.Empty;
            }

            if (customFallbackPrefab == null)
            {
                Debug.LogError("Missing custom fallback prefab!");
                return string.Empty;
            }

            var outputName = avatarRoot.name;
            var validation = AvatarFallbackValidationHelper.ValidateCustomFallbackAvatar(avatarRoot, customFallbackPrefab, false);
            if (!validation.result)
            {
                Debug.LogError(validation.message);
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(validation.message))
            {
                Debug.LogWarning(validation.message);
            }

            // The output folder is recreated before the custom prefab is attached, so a failed
            // attach returns after the folder has already been replaced.
            var exportFolder = AvatarFallbackAssetHelper.RecreateOutputFolder(AvatarFallbackOutputType.Upload, outputName);

            var fallbackRenderer = AvatarFallbackRendererHelper.AttachCustomFallback(avatarRoot, customFallbackPrefab, outputName + "_Fallback");
            if (fallbackRenderer == null)
            {
                Debug.LogError("Failed to attach custom fallback prefab!");
                return string.Empty;
            }

            AvatarFallbackLodHelper.SetupFallbackLODGroup(avatarRoot, fallbackRenderer, LOD_FALLBACK_VALUE, LOD_CULLED_VALUE, true);

            string prefabPath = exportFolder + "/" + outputName + ".prefab";
            PrefabUtility.SaveAsPrefabAsset(avatarRoot, prefabPath);
            AssetDatabase.SaveAssets();
            AssetDatabase.Refresh();

            Debug.Log("Custom fallback avatar saved to: " + prefabPath);
            return prefabPath;
        }

        public static System.Type GetModelExporterType()
        {
            return AvatarFallbackFbxExporterHelper.GetModelExporterType();
        }

        /// <summary>
        /// Returns null when the avatar has no usable source renderers or when combining fails.
        /// </summary>
        static AvatarFallbackHelper.GeneratedFallbackMesh GenerateFallbackMesh(GameObject avatarRoot, string outputName, FallbackShaderType material, AvatarFallbackMeshiaHelper.MeshiaSettings meshiaSettings)
        {
            var sources = AvatarFallbackRendererHelper.GetFallbackSourceRenderers(avatarRoot, false);
            if (sources.Length == 0)
            {
                Debug.LogError("SkinnedMeshRenderer or MeshRenderer is missing!");
                return null;
            }

            var materialListForAtlas = new List<Material>();
            // Both names refer to the same list, so the combiner sees materials in exactly the
            // order the atlas rects were built from.
            var materialListForMeshCombine = materialListForAtlas;

            foreach (var rend in sources)
            {
                foreach (var mat in rend.sharedMaterials)
                {
                    // Materials are deduplicated in first-seen order across renderers and their
                    // slots, and null slots are skipped. For example, renderers with [A, B] and
                    // [B, null, C] give [A, B, C].
                    if (mat != null && !materialListForAtlas.Contains(mat))
                    {
                        materialListForAtlas.Add(mat);
                    }
                }
            }

            var rects = (Rect[])null;
            var avatarTexture2D = (Texture2D)null;
            var emissionAtlas = (Texture2D)null;
            var emissionMode = GetEmissionMode(material);
            // With no materials, rects and both atlases stay null and are passed to the combiner
            // as they are.
            if (materialListForAtlas.Count > 0)
            {
                var atlas = AvatarFallbackAtlasHelper.BuildAtlas(materialListForAtlas, "_MainTex", Color.white,
                    ATLAS_RESOLUTION);
                avatarTexture2D = atlas.Item1;
                rects = atlas.Item2;

                if (emissionMode == AvatarFallbackMaterialsHelper.EmissionMode.BakedIntoAlbedo)
                {
                    AvatarFallbackAtlasHelper.PaintEmissionIntoAtlas(avatarTexture2D, materialListForAtlas, rects,
                        ATLAS_RESOLUTION, EMISSION_INTENSITY);
                }
                else if (emissionMode != AvatarFallbackMaterialsHelper.EmissionMode.None)
                {
                    emissionAtlas = AvatarFallbackAtlasHelper.BuildEmissionAtlasFromRects(materialListForAtlas, rects,
                        ATLAS_RESOLUTION, EMISSION_ATLAS_RESOLUTION, EMISSION_INTENSITY);
                }
            }

            var meshCombineResult = AvatarFallbackMeshCombinerHelper.Combine(sources, avatarRoot.transform, materialListForMeshCombine, rects,
                outputName);
            if (meshCombineResult == null)
                return null;

            var fallbackMesh = AvatarFallbackMeshiaHelper.SimplifyMesh(meshCombineResult.Mesh, outputName, meshCombineResult.Bindposes, meshiaSettings);
            // Bounds are recomputed after simplification because removing vertices can change the
            // mesh extent.
            fallbackMesh.RecalculateBounds();
            return new GeneratedFallbackMesh
            {
                Mesh = fallbackMesh,
                BonePaths = meshCombineResult.BonePaths,
                SourceRenderers = sources,
                AlbedoAtlas = avatarTexture2D,
                EmissionAtlas = emissionAtlas,
                EmissionMode = emissionMode
            };
        }

        /// <summary>
        /// Results passed from GenerateFallbackMesh to both callers. Bones are kept as paths rather
        /// than transforms, so each caller can resolve them against its own root (the preview copy
        /// or the original avatar).
        /// </summary>
        class GeneratedFallbackMesh
        {
            public Mesh Mesh;
            public List<string> BonePaths;
            public Renderer[] SourceRenderers;
            public Texture2D AlbedoAtlas;
            public Texture2D EmissionAtlas;
            public AvatarFallbackMaterialsHelper.EmissionMode EmissionMode;
        }
    }
}
