/*
 * Decides whether an avatar needs a generated fallback and validates a custom fallback asset
 * against fixed limits. IsFallbackRequired looks at the renderers that
 * AvatarFallbackRendererHelper returns and says no fallback is needed only when there is one
 * renderer with one material slot and at most the triangle limit. ValidateCustomFallbackAvatar
 * gathers the target's skinned renderers, their materials and textures, and stores metrics on the
 * result. It then runs its checks in a fixed order, and the first failure returns through Fail.
 * The last step maps each fallback bone by relative path onto the avatar hierarchy; a missing bone
 * is fatal only when strictBones is set.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEditor;
using UnityEngine;
using RaldaVio.Bundles;
using RaldaVio.Helpers;

namespace RaldaVio.SDK.Editor.Helpers
{
    public static class AvatarFallbackValidationHelper
    {
        /// <summary>
        /// Triangle limit shared by both public checks. Both compare with &gt;, so a mesh with
        /// exactly 20000 triangles passes.
        /// </summary>
        public const int FALLBACK_TRIANGLES = 20000;
        
        /// <summary>
        /// Compared with &gt; against the megabyte figure that TexturesHelper computes for all
        /// fallback textures together.
        /// </summary>
        public const int FALLBACK_TEXTURE_MEMORY_MB = 5;
        /// <summary>
        /// Applied to each dimension separately: 2048x1024 passes, while 4096x512 fails on its
        /// width.
        /// </summary>
        public const int FALLBACK_MAX_TEXTURE_SIZE = 2048;
        
        /// <summary>
        /// Maximum size of the combined mesh bounds, tested with MeshBoundsHelper.IsBoundsFit.
        /// </summary>
        public static readonly Vector3 FALLBACK_MAX_BOUNDS = new Vector3(5f, 6f, 5f);
        
        public static bool IsFallbackRequired(GameObject target)
        {
            // A null target counts as not needing a fallback.
            if (target == null)
            {
                return false;
            }

            var fallbackSourceRenderers = AvatarFallbackRendererHelper.GetFallbackSourceRenderers(target, true);
            // Any renderer count other than one, including zero, means a fallback is required.
            if (fallbackSourceRenderers.Length != 1)
            {
                return true;
            }

            var renderer = fallbackSourceRenderers[0];
            if (renderer.sharedMaterials.Length != 1)
            {
                return true;
            }

            // If the renderer is neither a skinned renderer with a mesh nor a MeshRenderer whose
            // MeshFilter has a mesh, the count stays 0 and no fallback is reported.
            int triangleCount = 0;

            var skinned = renderer as SkinnedMeshRenderer;
            if (skinned != null && skinned.sharedMesh != null)
            {
                triangleCount = GetTriangleCount(skinned.sharedMesh);
            }
            else
            {
                var meshRenderer = renderer as MeshRenderer;
                if (meshRenderer != null)
                {
                    var meshFilter = meshRenderer.GetComponent<MeshFilter>();
                    if (meshFilter != null && meshFilter.sharedMesh != null)
                    {
                        triangleCount = GetTriangleCount(meshFilter.sharedMesh);
                    }
                }
            }

            return triangleCount > FALLBACK_TRIANGLES;
        }

        public static AvatarFallbackValidationResult ValidateCustomFallbackAvatar(GameObject avatarRoot, GameObject target, bool strictBones = false)
        {
            var result = new AvatarFallbackValidationResult();

            if (target == null)
            {
                return Fail(result, "Target object is null or not active.");
            }

            if (avatarRoot == null)
            {
                return Fail(result, "Avatar root is null or not active.");
            }

            // The target must resolve to an asset path; an object that exists only in the scene
            // has none and is rejected.
            if (string.IsNullOrEmpty(AssetDatabase.GetAssetPath(target)))
            {
                return Fail(result, "Fallback choices must be added from assets.");
            }

            var skinnedRenderers = target.GetComponentsInChildren<SkinnedMeshRenderer>(true);

            var materials = GetFallbackMaterials(skinnedRenderers);
            var textures = AvatarFallbackMaterialsHelper.GetTexturesFromMaterials(materials);

            // Metrics are stored before the structural checks, so every failure from here on still
            // returns counts, triangles and texture memory on the result.
            PopulateFallbackMetrics(result, skinnedRenderers, materials, textures);
            
            if (skinnedRenderers.Length != 1)
            {
                return Fail(result, "Fallback must contain one skinned renderer.");
            }

            // Any renderer that is not skinned, such as a MeshRenderer, fails even though there is
            // exactly one skinned renderer, and its type name goes into the message.
            var invalidRenderer = target.GetComponentsInChildren<Renderer>(true)
                .FirstOrDefault(renderer => !(renderer is SkinnedMeshRenderer));

            if (invalidRenderer != null)
            {
                return Fail(result, "Fallback must contain one skinned renderer. Remove " + invalidRenderer.GetType().Name + ".");
            }

            var fallbackRenderer = skinnedRenderers[0];

            // The search includes the target's own components, so the root object may also hold
            // only Transform, Animator or SkinnedMeshRenderer. The first other component ends
            // validation.
            var components = target.GetComponentsInChildren<Component>(true);
            for (int componentIndex = 0; componentIndex < components.Length; componentIndex++)
            {
                var component = components[componentIndex];
                if (component is Transform || component is Animator || component is SkinnedMeshRenderer)
                {
                    continue;
                }

                return Fail(result, "Fallback contains unsupported components.");
            }

            // Both the slot count and the slot contents are checked, so a single empty material
            // slot also fails.
            if (fallbackRenderer.sharedMaterials.Length != 1)
            {
                return Fail(result, "Fallback must contain one material.");
            }

            if (fallbackRenderer.sharedMaterial == null)
            {
                return Fail(result, "Fallback must contain one material.");
            }

            if (result.TextureMemoryUsageMB > FALLBACK_TEXTURE_MEMORY_MB)
            {
                return Fail(result, string.Format("Fallback textures are too big ({0}MB). Required max 5MB.", result.TextureMemoryUsageMB, FALLBACK_TEXTURE_MEMORY_MB));
            }

            // Null texture entries are skipped. Only the first texture over the limit is reported.
            var exceedingTexture = textures.FirstOrDefault(texture =>
                texture != null && (texture.width > FALLBACK_MAX_TEXTURE_SIZE || texture.height > FALLBACK_MAX_TEXTURE_SIZE));

            if (exceedingTexture != null)
            {
                return Fail(result,
                    string.Format(
                        "Fallback texture '{0}' ({1}x{2}) exceeds maximum {3}x{3}. Required max resolution is {4}x{4}.",
                        exceedingTexture.name,
                        exceedingTexture.width,
                        exceedingTexture.height,
                        FALLBACK_MAX_TEXTURE_SIZE,
                        FALLBACK_MAX_TEXTURE_SIZE));
            }

            if (fallbackRenderer.sharedMesh == null)
            {
                return Fail(result, "Fallback renderer must have a mesh.");
            }

            // Bounds are combined over the whole target, not taken from the fallback renderer
            // alone.
            var rendererBounds = MeshBoundsHelper.GetCombinedMeshBounds(target);

            if (!MeshBoundsHelper.IsBoundsFit(rendererBounds.size, FALLBACK_MAX_BOUNDS))
            {
                return Fail(result, string.Format("Fallback bounds {0} exceed maximum {1}. Please reduce your fallback renderer size.", rendererBounds.size, FALLBACK_MAX_BOUNDS));
            }

            // TriangleCount sums every skinned renderer, but only one can remain at this point.
            if (result.TriangleCount > FALLBACK_TRIANGLES)
            {
                return Fail(result, string.Format("Fallback has too much triangles ({0}). Required max 20k.", result.TriangleCount));
            }

            if (fallbackRenderer.bones == null)
            {
                return Fail(result, "Fallback must have bones.");
            }

            if (fallbackRenderer.bones.Length == 0)
            {
                return Fail(result, "Fallback must have bones.");
            }

            // An empty return means every bone was found under the avatar root.
            var fallbackBonePath = GetFirstMissingFallbackBonePath(avatarRoot.transform, target.transform, fallbackRenderer);

            if (string.IsNullOrEmpty(fallbackBonePath))
            {
                result.result = true;
                return result;
            }

            // Without strictBones, a missing bone still gives a passing result, and the message
            // carries the path as a warning.
            result.result = !strictBones;
            result.message = "Fallback bone missing from avatar: " + fallbackBonePath + ".";

            return result;
        }

        /// <summary>
        /// Walks the bones in array order and returns the first one that cannot be found. A null
        /// bone yields "&lt;null&gt;". A bone that is the fallback root maps to the avatar root
        /// itself, and a bone whose path is "Armature" is skipped. Other paths are resolved with
        /// Transform.Find, which follows slash-separated descendant paths.
        /// </summary>
        private static string GetFirstMissingFallbackBonePath(Transform avatarRoot, Transform fallbackRoot, SkinnedMeshRenderer fallbackRenderer)
        {
            var bones = fallbackRenderer.bones;
            for (int i = 0; i < bones.Length; i++)
            {
                var bone = bones[i];
                if (bone == null)
                {
                    return "<null>";
                }

                var path = GetRelativeTransformPath(bone, fallbackRoot);
                if (path == "Armature")
                {
                    continue;
                }

                var avatarBone = string.IsNullOrEmpty(path) ? avatarRoot : avatarRoot.Find(path);
                if (avatarBone == null)
                {
                    return path;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Climbs parents from target up to root and prepends each name. For example, Hips under
        /// Armature under root gives "Armature/Hips". If root is not an ancestor, the loop runs out
        /// at null and only target.name is returned.
        /// </summary>
        private static string GetRelativeTransformPath(Transform target, Transform root)
        {
            if (target == root)
            {
                return string.Empty;
            }

            var names = new List<string>();
            Transform current = target;

            while (current != null && current != root)
            {
                names.Insert(0, current.name);
                current = current.parent;
            }

            if (current != root)
            {
                return target.name;
            }

            return string.Join(PathSeparator, names);
        }

        /// <summary>
        /// Flattens every material slot of every renderer. Null slots and duplicates are kept, so
        /// the count equals the total number of slots.
        /// </summary>
        private static Material[] GetFallbackMaterials(SkinnedMeshRenderer[] skinnedRenderers)
        {
            var materials = new List<Material>();

            for (int rendererIndex = 0; rendererIndex < skinnedRenderers.Length; rendererIndex++)
            {
                var renderer = skinnedRenderers[rendererIndex];

                if (renderer.sharedMaterials == null)
                {
                    continue;
                }

                for (int materialIndex = 0; materialIndex < renderer.sharedMaterials.Length; materialIndex++)
                {
                    var material = renderer.sharedMaterials[materialIndex];
                    materials.Add(material);
                }
            }

            return materials.ToArray();
        }

        private static void PopulateFallbackMetrics(AvatarFallbackValidationResult result, SkinnedMeshRenderer[] skinnedRenderers, Material[] materials, List<Texture> textures)
        {
            result.SkinnedMeshRendererCount = skinnedRenderers.Length;
            result.MaterialCount = materials.Length;
            // Renderers without a mesh add 0 triangles.
            result.TriangleCount = skinnedRenderers.Sum(smr => smr.sharedMesh != null ? GetTriangleCount(smr.sharedMesh) : 0);
            result.TextureMemoryUsageMB = TexturesHelper.CalculateTexturesMemoryUsageMB(textures);
        }

        /// <summary>
        /// Mutates and returns the same instance, so each check can end with a single return
        /// statement.
        /// </summary>
        private static AvatarFallbackValidationResult Fail(AvatarFallbackValidationResult result, string message)
        {
            result.result = false;
            result.message = message;
            return result;
        }

        /// <summary>
        /// Adds the index counts of all submeshes and divides by three. For example, submeshes with
        /// 300 and 600 indices give 900 / 3 = 300. The uint counts are cast to int before they are
        /// added.
        /// </summary>
        public static int GetTriangleCount(Mesh mesh)
        {
            int indexCount = 0;

            for (int subMeshIndex = 0; subMeshIndex < mesh.subMeshCount; subMeshIndex++)
            {
                indexCount += (int)mesh.GetIndexCount(subMeshIndex);
            }

            return indexCount / 3;
        }

        private static string PathSeparator => "/";
    }
}
