/*
 * Builds and trims a single SkinnedMeshRenderer that serves as an avatar fallback in Unity editor
 * code. Renderers under a root are filtered to those that actually carry a mesh. A custom fallback
 * prefab is instantiated briefly, and its first skinned renderer is copied onto a new child of the
 * avatar root. That renderer's bones are then rebound by slash-separated paths relative to each
 * root, with one reserved name that creates a bare child bone on demand. For export, all other
 * non-required components are destroyed, animator controllers are cleared and the fallback's
 * materials are emptied. For previews, renderer objects left holding only Transforms are deleted
 * unless they contain a bone the fallback still uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Helpers
{
    public static class AvatarFallbackRendererHelper
    {
        /// <summary>
        /// Reserved bone path. Wherever it appears as a relative path, the resolvers below return a
        /// direct child of the root with this exact name, creating an empty one if none exists.
        /// </summary>
        public const string GENERATED_ROOT_BONE_NAME = "__FallbackRootBone";

        /// <summary>
        /// Returns an empty array for a null root. Otherwise it keeps only renderers for which
        /// TryGetSourceMesh finds a mesh. OrderBy sorts SkinnedMeshRenderers (key 0) ahead of
        /// MeshRenderers (key 1); because the sort is stable, each group keeps hierarchy order.
        /// </summary>
        public static Renderer[] CollectFallbackSourceRenderers(GameObject root, bool includeInactive = false)
        {
            if (root == null) return new Renderer[0];
            return root.GetComponentsInChildren<Renderer>(includeInactive)
                       .Where(renderer => TryGetSourceMesh(renderer, out _))
                       .OrderBy(renderer => renderer is MeshRenderer ? 1 : 0)
                       .ToArray();
        }

        /// <summary>
        /// Returns false for any renderer type other than these two, and also when the mesh slot is
        /// empty.
        /// </summary>
        public static bool TryGetSourceMesh(Renderer renderer, out Mesh mesh)
        {
            mesh = null;
            // A skinned renderer holds its mesh directly in sharedMesh.
            if (renderer is SkinnedMeshRenderer smr) { mesh = smr.sharedMesh; return mesh != null; }
            // A MeshRenderer only counts if a MeshFilter sits on the same GameObject; the mesh
            // comes from that filter.
            if (renderer is MeshRenderer mr && mr.TryGetComponent(out MeshFilter mf)) { mesh = mf.sharedMesh; return mesh != null; }
            return false;
        }

        /// <summary>
        /// Reduces exportRoot to the named fallback renderer plus Transforms, Animators and
        /// whatever components are still needed by a RequireComponent on the same object. It then
        /// empties the fallback's material list. If no match is found, it logs an error and changes
        /// nothing.
        /// </summary>
        public static void StripFallbackForExport(GameObject exportRoot, string fallbackRendererName)
        {
            if (exportRoot == null) return;
            // Matches on the GameObject name, searching inactive objects too. With duplicate
            // names, the first match in hierarchy order wins.
            var fallbackRenderer = exportRoot.GetComponentsInChildren<SkinnedMeshRenderer>(true)
                                        .FirstOrDefault(renderer => renderer.gameObject.name == fallbackRendererName);
            if (fallbackRenderer == null) { Debug.LogError("Fallback renderer not found: " + fallbackRendererName); return; }
            // Animators survive the removal passes below, but their controllers are cleared.
            foreach (var animator in exportRoot.GetComponentsInChildren<Animator>(true)) animator.runtimeAnimatorController = null;
            int passCount = 0;
            bool removedComponent;
            // The list is rebuilt on each pass. A component kept only because something required
            // it is freed once the requirer has been destroyed. For example, if B is listed before
            // A and A requires B: pass 1 keeps B and destroys A, pass 2 destroys B, and pass 3
            // removes nothing and ends the loop. Ten passes is the upper bound.
            do
            {
                removedComponent = false; passCount++;
                // The fallback renderer, Animators and Transforms are never candidates. Null
                // entries, such as missing script slots, are filtered out.
                var components = exportRoot.GetComponentsInChildren<Component>(true)
                                           .Where(component => component != null && component != fallbackRenderer && !(component is Animator) && !(component is Transform))
                                           .ToList();
                foreach (var component in components)
                {
                    if (component == null) continue;
                    // Only components on the same GameObject can protect a candidate. A component
                    // already destroyed earlier in this pass compares equal to null and no longer
                    // protects anything.
                    if (IsRequiredByRemainingComponent(component, components)) continue;
                    // The flag is set after every DestroyImmediate call, so the pass cap is what
                    // bounds the loop if a component keeps reappearing in the list.
                    UnityEngine.Object.DestroyImmediate(component); removedComponent = true;
                }
            } while (removedComponent && passCount < 10);
            // Runs after the component passes, leaving the fallback with mesh and bones but no
            // materials.
            fallbackRenderer.sharedMaterials = new Material[0];
        }

        /// <summary>
        /// Builds a Transform array parallel to bonePaths. The generated-root name yields that
        /// child, created if needed. A null or empty path yields root itself. Any other path goes
        /// through root.Find, so unresolved entries stay null. For example, ["", "Hips/Spine",
        /// "__FallbackRootBone"] gives [root, root.Find("Hips/Spine"), generated child].
        /// </summary>
        public static Transform[] ResolveFallbackBones(Transform root, List<string> bonePaths)
        {
            var resolved = new Transform[bonePaths.Count];
            for (int i = 0; i < bonePaths.Count; i++)
            {
                string path = bonePaths[i];
                // The reserved name is tested before the empty check. Only an exact match creates
                // the generated bone.
                resolved[i] = path == GENERATED_ROOT_BONE_NAME
                        ? GetOrCreateGeneratedRootBone(root)
                        : (string.IsNullOrEmpty(path) ? root : root.Find(path));
            }
            return resolved;
        }

        /// <summary>
        /// The search covers target itself as well as every descendant, including inactive ones.
        /// </summary>
        private static bool HasProtectedTransformInSubtree(Transform target, HashSet<Transform> protectedTransforms)
        {
            foreach (var child in target.GetComponentsInChildren<Transform>(true))
                if (protectedTransforms.Contains(child)) return true;
            return false;
        }

        /// <summary>
        /// Find with a plain name searches only root's direct children, so repeated calls return
        /// the same child rather than creating duplicates.
        /// </summary>
        private static Transform GetOrCreateGeneratedRootBone(Transform root)
        {
            var existing = root.Find(GENERATED_ROOT_BONE_NAME);
            if (existing != null) return existing;
            var generated = new GameObject(GENERATED_ROOT_BONE_NAME).transform;
            // With worldPositionStays set to false, the new bone keeps an identity local transform
            // and sits at root's origin.
            generated.SetParent(root, false);
            return generated;
        }

        /// <summary>
        /// True when another component on the candidate's own GameObject declares RequireComponent,
        /// inherited declarations included, for the candidate's type or one of its base classes.
        /// Each attribute's three type slots are checked through IsRequiredType.
        /// </summary>
        private static bool IsRequiredByOtherComponent(Component candidate, List<Component> remainingComponents)
        {
            var candidateType = candidate.GetType();
            foreach (var other in remainingComponents)
            {
                // Skips null entries, the candidate itself, and components on other GameObjects.
                if (other == null || other == candidate || other.gameObject != candidate.gameObject) continue;
                foreach (RequireComponent requirement in Attribute.GetCustomAttributes(other.GetType(), typeof(RequireComponent), true).Cast<RequireComponent>())
                    if (IsRequiredType(requirement.m_Type0, candidateType) || IsRequiredType(requirement.m_Type1, candidateType) || IsRequiredType(requirement.m_Type2, candidateType))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Same steps as StripFallbackForExport: find the named fallback, clear animator
        /// controllers, run up to ten component-removal passes, then empty the fallback's
        /// materials.
        /// </summary>
        public static void PrepareFallbackForFbxExport(GameObject exportRoot, string fallbackRendererName)
        {
            if (exportRoot == null) return;
            var fallbackRenderer = exportRoot.GetComponentsInChildren<SkinnedMeshRenderer>(true).FirstOrDefault(renderer => renderer.gameObject.name == fallbackRendererName);
            if (fallbackRenderer == null) { Debug.LogError("Fallback renderer not found: " + fallbackRendererName); return; }
            foreach (var animator in exportRoot.GetComponentsInChildren<Animator>(true)) animator.runtimeAnimatorController = null;
            int passCount = 0; bool removedComponent;
            do
            {
                removedComponent = false; passCount++;
                var components = exportRoot.GetComponentsInChildren<Component>(true)
                                           .Where(component => component != null && component != fallbackRenderer && !(component is Animator) && !(component is Transform))
                                           .ToList();
                foreach (var component in components)
                {
                    if (component == null || IsRequiredByRemainingComponent(component, components)) continue;
                    UnityEngine.Object.DestroyImmediate(component); removedComponent = true;
                }
            } while (removedComponent && passCount < 10);
            fallbackRenderer.sharedMaterials = new Material[0];
        }

        /// <summary>
        /// Builds target's path below root by walking parents upward. For Root/Armature/Hips under
        /// Root, the result is "Armature/Hips". The result is empty when target is root.
        /// </summary>
        private static string BuildRelativePath(Transform target, Transform root)
        {
            if (target == root) return string.Empty;
            var parts = new List<string>();
            Transform cursor = target;
            // Each name is inserted at the front, so the parts end up ordered from root downward.
            while (cursor != null && cursor != root)
            {
                parts.Insert(0, cursor.name);
                cursor = cursor.parent;
            }
            // If the walk ran past the top without meeting root, root is not an ancestor, and only
            // target's own name is returned.
            return cursor == root ? string.Join("/", parts) : target.name;
        }

        /// <summary>
        /// True if target or any descendant, inactive ones included, is in the protected set.
        /// </summary>
        private static bool ContainsProtectedTransform(Transform target, HashSet<Transform> protectedTransforms)
        {
            foreach (var child in target.GetComponentsInChildren<Transform>(true))
                if (protectedTransforms.Contains(child)) return true;
            return false;
        }

        /// <summary>
        /// A null type slot never matches. Otherwise the candidate type must equal the required
        /// type or derive from it.
        /// </summary>
        private static bool MatchesRequiredType(Type requiredType, Type candidateType)
        {
            if (requiredType != null)
            {
                if (requiredType == candidateType) return true;
                return candidateType.IsSubclassOf(requiredType);
            }
            return false;
        }

        /// <summary>
        /// Gives target a bones array parallel to source.bones by mapping each bone's path under
        /// sourceRoot to the same path under targetRoot. Index i is kept, so the mesh's bone
        /// weights still point at the matching slots. Unmapped slots stay null and are reported in
        /// a single warning.
        /// </summary>
        public static void RebindBonesByRelativePath(SkinnedMeshRenderer source, Transform sourceRoot, SkinnedMeshRenderer target, Transform targetRoot)
        {
            // Sized to the source array so indexes line up. Any slot left untouched remains null.
            var newBones = new Transform[source.bones.Length];
            var missing = new List<string>();
            for (int i = 0; i < source.bones.Length; i++)
            {
                var originalBone = source.bones[i];
                string path;
                // Empty source slots are recorded as "<null>" in the warning list.
                if (originalBone == null) { missing.Add("<null>"); continue; }
                // A bone equal to sourceRoot gives an empty path, which resolves to targetRoot. A
                // bone outside sourceRoot gives just its name, which is looked up among
                // targetRoot's direct children.
                path = GetRelativePath(originalBone, sourceRoot);
                var targetBone = ResolveTargetBone(targetRoot, path);
                if (targetBone == null) { missing.Add(path); continue; }
                newBones[i] = targetBone;
            }
            // Assigned as a whole array, so slots that failed to resolve are written as null.
            target.bones = newBones;
            // If the source has no root bone, target.rootBone is left as it was before this call.
            if (source.rootBone != null)
                target.rootBone = ResolveTargetBone(targetRoot, GetRelativePath(source.rootBone, sourceRoot));
            // Fallback when the root bone is still unset: the first mapped bone that is a direct
            // child of targetRoot, or else targetRoot itself.
            if (target.rootBone == null)
                target.rootBone = newBones.FirstOrDefault(bone => bone != null && bone.parent == targetRoot) ?? targetRoot;
            // Distinct collapses repeated paths, including multiple "<null>" entries, into one
            // mention each.
            if (missing.Count > 0) Debug.LogWarning("Missing mapping for bone: " + string.Join(", ", missing.Distinct()));
        }

        /// <summary>
        /// Returns the first SkinnedMeshRenderer in hierarchy order, inactive ones included, or
        /// null if there is none.
        /// </summary>
        public static SkinnedMeshRenderer FindFirstSkinnedRenderer(GameObject root) => root.GetComponentsInChildren<SkinnedMeshRenderer>(true).FirstOrDefault();

        /// <summary>
        /// Same mapping as RebindBonesByRelativePath: parallel bones array, root bone fallback to a
        /// direct child or targetRoot, and one warning listing unmapped paths.
        /// </summary>
        public static void RemapBonesByRelativePath(SkinnedMeshRenderer source, Transform sourceRoot, SkinnedMeshRenderer target, Transform targetRoot)
        {
            var newBones = new Transform[source.bones.Length];
            var missing = new List<string>();
            for (int i = 0; i < source.bones.Length; i++)
            {
                var bone = source.bones[i];
                if (bone == null) { missing.Add("<null>"); continue; }
                var path = GetRelativePath(bone, sourceRoot);
                var mapped = ResolveTargetBone(targetRoot, path);
                if (mapped == null) { missing.Add(path); continue; }
                newBones[i] = mapped;
            }
            target.bones = newBones;
            if (source.rootBone != null)
                target.rootBone = ResolveTargetBone(targetRoot, GetRelativePath(source.rootBone, sourceRoot));
            if (target.rootBone == null)
                target.rootBone = newBones.FirstOrDefault(bone => bone != null && bone.parent == targetRoot) ?? targetRoot;
            if (missing.Count > 0) Debug.LogWarning("Missing mapping for bone: " + string.Join(", ", missing.Distinct()));
        }

        /// <summary>
        /// An empty path maps to targetRoot, the reserved name maps to the generated child (created
        /// on demand), and anything else goes through Find, which may return null.
        /// </summary>
        static Transform ResolveTargetBone(Transform targetRoot, string path)
        {
            if (string.IsNullOrEmpty(path)) return targetRoot;
            if (path == GENERATED_ROOT_BONE_NAME) return GetOrCreateGeneratedRootBone(targetRoot);
            return targetRoot.Find(path);
        }

        /// <summary>
        /// Returns the direct child with the reserved name, or creates one at root's origin.
        /// </summary>
        static Transform FindOrCreateGeneratedRootBone(Transform root)
        {
            var generated = root.Find(GENERATED_ROOT_BONE_NAME);
            if (generated != null) return generated;
            var go = new GameObject(GENERATED_ROOT_BONE_NAME);
            var t = go.transform;
            t.SetParent(root, false);
            return t;
        }

        /// <summary>
        /// A null slot is false. Otherwise the result is true for an exact type match or a
        /// subclass.
        /// </summary>
        static bool IsRequiredTypeMatch(Type requiredType, Type candidateType)
        {
            if (requiredType != null)
            {
                if (requiredType == candidateType) return true;
                return candidateType.IsSubclassOf(requiredType);
            }
            return false;
        }

        /// <summary>
        /// True only when target and every descendant, inactive ones included, carry nothing but
        /// Transform components.
        /// </summary>
        static bool IsTransformOnlySubtree(Transform target)
        {
            var children = target.GetComponentsInChildren<Transform>(true);
            for (int childIndex = 0; childIndex < children.Length; childIndex++)
            {
                // Components that compare equal to null, such as missing scripts, are not counted
                // as forbidden.
                bool hasForbiddenComponent = children[childIndex].GetComponents<Component>()
                    .Any(component => component != null && !(component is Transform));
                if (hasForbiddenComponent) return false;
            }
            return true;
        }

        /// <summary>
        /// Same checks as TryGetSourceMesh. A skinned renderer uses its sharedMesh; a MeshRenderer
        /// uses a MeshFilter on the same GameObject.
        /// </summary>
        public static bool TryGetRendererMesh(Renderer renderer, out Mesh mesh)
        {
            mesh = null;
            if (renderer is SkinnedMeshRenderer smr)
            {
                mesh = smr.sharedMesh;
                return mesh != null;
            }
            if (renderer is MeshRenderer mr && mr.TryGetComponent(out MeshFilter mf))
            {
                mesh = mf.sharedMesh;
                return mesh != null;
            }
            return false;
        }

        /// <summary>
        /// Slash-joined names from just below root down to target. The result is empty for root
        /// itself, and only target's name when root is not an ancestor. ResolveTargetBone reads
        /// paths in this form.
        /// </summary>
        static string GetRelativePath(Transform target, Transform root)
        {
            if (target == root) return string.Empty;
            var parts = new List<string>();
            Transform cursor = target;
            while (cursor != null && cursor != root)
            {
                parts.Insert(0, cursor.name);
                cursor = cursor.parent;
            }
            return cursor == root ? string.Join("/", parts) : target.name;
        }

        /// <summary>
        /// Finds or creates the direct child with the reserved bone name under root.
        /// </summary>
        static Transform EnsureGeneratedRootBone(Transform root)
        {
            var generated = root.Find(GENERATED_ROOT_BONE_NAME);
            if (generated != null) return generated;
            var go = new GameObject(GENERATED_ROOT_BONE_NAME);
            var t = go.transform;
            t.SetParent(root, false);
            return t;
        }

        /// <summary>
        /// For each source renderer, looks up the object at the same relative path under
        /// previewRoot. It destroys that object when its whole subtree holds only Transforms and
        /// contains no protected Transform. Returns without effect if previewRoot, sourceRoot or
        /// sourceRenderers is null.
        /// </summary>
        public static void RemoveEmptySourceRendererObjects(GameObject previewRoot, Transform sourceRoot, Renderer[] sourceRenderers, SkinnedMeshRenderer fallbackRenderer)
        {
            if (previewRoot == null || sourceRoot == null || sourceRenderers == null) return;

            // Protected: the preview root, the fallback renderer's object, its root bone and every
            // non-null bone. Deleting any of these would break the fallback.
            var protectedTransforms = new HashSet<Transform>
            {
                previewRoot.transform
            };
            if (fallbackRenderer != null)
            {
                protectedTransforms.Add(fallbackRenderer.transform);
                if (fallbackRenderer.rootBone != null) protectedTransforms.Add(fallbackRenderer.rootBone);
                if (fallbackRenderer.bones != null)
                    foreach (var bone in fallbackRenderer.bones)
                        if (bone != null) protectedTransforms.Add(bone);
            }

            // Paths are computed against sourceRoot and de-duplicated, so a path shared by several
            // renderers is tried once.
            var sourceRendererPaths = sourceRenderers
                .Where(renderer => renderer != null)
                .Select(renderer => GetRelativePath(renderer.transform, sourceRoot))
                .Distinct()
                .ToArray();

            for (int i = 0; i < sourceRendererPaths.Length; i++)
            {
                string relativePath = sourceRendererPaths[i];
                // A renderer on sourceRoot itself gives an empty path; it is skipped so the
                // preview root is never a candidate.
                if (string.IsNullOrEmpty(relativePath)) continue;
                // If an earlier iteration destroyed an ancestor, Find returns null here and the
                // entry is skipped.
                var candidate = previewRoot.transform.Find(relativePath);
                // Keeps objects that still carry any non-Transform component anywhere in their
                // subtree, or that contain a protected Transform.
                if (!CanRemoveEmptyRendererObject(candidate, protectedTransforms)) continue;
                UnityEngine.Object.DestroyImmediate(candidate.gameObject);
            }
        }

        /// <summary>
        /// Delegates to CollectFallbackSourceRenderers with the same arguments.
        /// </summary>
        public static Renderer[] GetFallbackSourceRenderers(GameObject root, bool includeInactive = false)
        {
            return CollectFallbackSourceRenderers(root, includeInactive);
        }

        /// <summary>
        /// Same resolution as ResolveFallbackBones: the reserved name becomes a generated child,
        /// null or empty becomes root, and any other path goes through Find, which may give null.
        /// </summary>
        public static Transform[] MapFallbackBones(Transform root, List<string> bonePaths)
        {
            var resolved = new Transform[bonePaths.Count];
            for (int i = 0; i < bonePaths.Count; i++)
            {
                string path = bonePaths[i];
                resolved[i] = path == GENERATED_ROOT_BONE_NAME
                    ? GetOrCreateGeneratedRootBone(root)
                    : (string.IsNullOrEmpty(path) ? root : root.Find(path));
            }
            return resolved;
        }

        /// <summary>
        /// Returns null if either GameObject is null or the prefab has no SkinnedMeshRenderer.
        /// Otherwise it returns a new renderer on a child of avatarRoot named rendererName. That
        /// renderer copies the prefab renderer's settings, and its bones are resolved against
        /// avatarRoot's hierarchy.
        /// </summary>
        public static SkinnedMeshRenderer AttachCustomFallbackRenderer(GameObject avatarRoot, GameObject customFallbackPrefab, string rendererName)
        {
            if (avatarRoot == null || customFallbackPrefab == null) return null;

            // This temporary copy only supplies source data; the finally block destroys it on
            // every exit path.
            GameObject instance = UnityEngine.Object.Instantiate(customFallbackPrefab);
            try
            {
                // The first SkinnedMeshRenderer in hierarchy order is used; any others in the
                // prefab are ignored.
                SkinnedMeshRenderer sourceRenderer = GetSingleSkinnedRenderer(instance);
                if (sourceRenderer == null) return null;

                // Parented without keeping world position, so the object sits at avatarRoot's
                // local origin.
                var rendererObject = new GameObject(rendererName);
                rendererObject.transform.SetParent(avatarRoot.transform, false);
                SkinnedMeshRenderer targetRenderer = rendererObject.AddComponent<SkinnedMeshRenderer>();
                CopyRendererSettings(sourceRenderer, targetRenderer);
                // Bone paths are measured from the instance's root, so the prefab's bone hierarchy
                // must mirror avatarRoot's for bones to resolve. A reserved-name bone is created
                // under avatarRoot.
                RebindBonesByRelativePath(sourceRenderer, instance.transform, targetRenderer, avatarRoot.transform);
                return targetRenderer;
            }
            finally
            {
                // Runs on both null and normal returns. The returned renderer's bones point into
                // avatarRoot, not into this instance.
                if (instance != null) UnityEngine.Object.DestroyImmediate(instance);
            }
        }

        /// <summary>
        /// Same path building as GetRelativePath.
        /// </summary>
        static string GetTransformPath(Transform target, Transform root)
        {
            if (target == root) return string.Empty;
            var parts = new List<string>();
            Transform cursor = target;
            while (cursor != null && cursor != root)
            {
                parts.Insert(0, cursor.name);
                cursor = cursor.parent;
            }
            return cursor == root ? string.Join("/", parts) : target.name;
        }

        /// <summary>
        /// A null target is not removable. Otherwise the subtree must contain no protected
        /// Transform and hold only Transforms.
        /// </summary>
        static bool IsRemovableRendererObject(Transform target, HashSet<Transform> protectedTransforms)
        {
            if (target == null) return false;
            return !ContainsProtectedTransform(target, protectedTransforms) && IsTransformOnlySubtree(target);
        }

        /// <summary>
        /// Copies the mesh, materials, local bounds and rendering and probe options. Bones and
        /// rootBone are not copied; the rebind methods set those.
        /// </summary>
        public static void CopyRendererSettings(SkinnedMeshRenderer source, SkinnedMeshRenderer target)
        {
            target.sharedMesh = source.sharedMesh;
            target.sharedMaterials = source.sharedMaterials;
            target.localBounds = source.localBounds;
            target.quality = source.quality;
            target.updateWhenOffscreen = source.updateWhenOffscreen;
            target.skinnedMotionVectors = source.skinnedMotionVectors;
            target.receiveShadows = source.receiveShadows;
            target.shadowCastingMode = source.shadowCastingMode;
            target.motionVectorGenerationMode = source.motionVectorGenerationMode;
            target.lightProbeUsage = source.lightProbeUsage;
            target.reflectionProbeUsage = source.reflectionProbeUsage;
            target.allowOcclusionWhenDynamic = source.allowOcclusionWhenDynamic;
        }

        /// <summary>
        /// Same steps as AttachCustomFallbackRenderer. It instantiates the prefab temporarily,
        /// copies its first skinned renderer onto a new child of avatarRoot, rebinds bones by
        /// relative path, and destroys the instance in finally.
        /// </summary>
        public static SkinnedMeshRenderer AttachCustomFallback(GameObject avatarRoot, GameObject customFallbackPrefab, string rendererName)
        {
            if (avatarRoot == null || customFallbackPrefab == null) return null;

            GameObject instance = UnityEngine.Object.Instantiate(customFallbackPrefab);
            try
            {
                SkinnedMeshRenderer sourceRenderer = GetSingleSkinnedRenderer(instance);
                if (sourceRenderer == null) return null;

                var rendererObject = new GameObject(rendererName);
                rendererObject.transform.SetParent(avatarRoot.transform, false);
                SkinnedMeshRenderer targetRenderer = rendererObject.AddComponent<SkinnedMeshRenderer>();
                CopyRendererSettings(sourceRenderer, targetRenderer);
                RebindBonesByRelativePath(sourceRenderer, instance.transform, targetRenderer, avatarRoot.transform);
                return targetRenderer;
            }
            finally
            {
                if (instance != null) UnityEngine.Object.DestroyImmediate(instance);
            }
        }

        /// <summary>
        /// False for null. Otherwise true only if the subtree has no protected Transform and
        /// contains only Transforms.
        /// </summary>
        static bool CanDeleteEmptyRendererObject(Transform target, HashSet<Transform> protectedTransforms)
        {
            if (target == null) return false;
            return !ContainsProtectedTransform(target, protectedTransforms) && IsTransformOnlySubtree(target);
        }

        /// <summary>
        /// Exact type or subclass match; a null slot never matches.
        /// </summary>
        static bool SatisfiesRequiredType(Type requiredType, Type candidateType)
        {
            if (requiredType != null)
            {
                if (requiredType == candidateType) return true;
                return candidateType.IsSubclassOf(requiredType);
            }
            return false;
        }

        /// <summary>
        /// Returns the first SkinnedMeshRenderer under root, inactive ones included, or null.
        /// </summary>
        public static SkinnedMeshRenderer GetFirstSkinnedRenderer(GameObject root) => root.GetComponentsInChildren<SkinnedMeshRenderer>(true).FirstOrDefault();

        /// <summary>
        /// Same bone mapping as RebindBonesByRelativePath, with the same null slots, root bone
        /// fallback and warning.
        /// </summary>
        public static void RebindBonesByPath(SkinnedMeshRenderer source, Transform sourceRoot, SkinnedMeshRenderer target, Transform targetRoot)
        {
            var newBones = new Transform[source.bones.Length];
            var missing = new List<string>();
            for (int i = 0; i < source.bones.Length; i++)
            {
                var bone = source.bones[i];
                if (bone == null) { missing.Add("<null>"); continue; }
                var path = GetRelativePath(bone, sourceRoot);
                var mapped = ResolveTargetBone(targetRoot, path);
                if (mapped == null) { missing.Add(path); continue; }
                newBones[i] = mapped;
            }
            target.bones = newBones;
            if (source.rootBone != null)
                target.rootBone = ResolveTargetBone(targetRoot, GetRelativePath(source.rootBone, sourceRoot));
            if (target.rootBone == null)
                target.rootBone = newBones.FirstOrDefault(bone => bone != null && bone.parent == targetRoot) ?? targetRoot;
            if (missing.Count > 0) Debug.LogWarning("Missing mapping for bone: " + string.Join(", ", missing.Distinct()));
        }

        /// <summary>
        /// True if target or any descendant is in the protected set.
        /// </summary>
        static bool SubtreeHasProtectedTransform(Transform target, HashSet<Transform> protectedTransforms)
        {
            foreach (var child in target.GetComponentsInChildren<Transform>(true))
                if (protectedTransforms.Contains(child)) return true;
            return false;
        }

        /// <summary>
        /// Find-or-create of the reserved-name child directly under root.
        /// </summary>
        static Transform GetGeneratedRootBone(Transform root)
        {
            var generated = root.Find(GENERATED_ROOT_BONE_NAME);
            if (generated != null) return generated;
            var go = new GameObject(GENERATED_ROOT_BONE_NAME);
            var t = go.transform;
            t.SetParent(root, false);
            return t;
        }

        /// <summary>
        /// Same relative path rules as GetRelativePath: empty for root, the name only when root is
        /// not an ancestor.
        /// </summary>
        static string ComputeRelativePath(Transform target, Transform root)
        {
            if (target == root) return string.Empty;
            var parts = new List<string>();
            Transform cursor = target;
            while (cursor != null && cursor != root)
            {
                parts.Insert(0, cursor.name);
                cursor = cursor.parent;
            }
            return cursor == root ? string.Join("/", parts) : target.name;
        }

        /// <summary>
        /// Used by IsRequiredByRemainingComponent for each RequireComponent type slot. Null is
        /// false; otherwise equal or derived types match.
        /// </summary>
        static bool IsRequiredType(Type requiredType, Type candidateType)
        {
            if (requiredType != null)
            {
                if (requiredType == candidateType) return true;
                return candidateType.IsSubclassOf(requiredType);
            }
            return false;
        }

        /// <summary>
        /// Same resolution as ResolveTargetBone.
        /// </summary>
        static Transform FindTargetBone(Transform targetRoot, string path)
        {
            if (string.IsNullOrEmpty(path)) return targetRoot;
            if (path == GENERATED_ROOT_BONE_NAME) return GetOrCreateGeneratedRootBone(targetRoot);
            return targetRoot.Find(path);
        }

        /// <summary>
        /// First SkinnedMeshRenderer in hierarchy order, inactive ones included, or null.
        /// </summary>
        public static SkinnedMeshRenderer FindSkinnedRenderer(GameObject root) => root.GetComponentsInChildren<SkinnedMeshRenderer>(true).FirstOrDefault();

        /// <summary>
        /// Same bone mapping as RebindBonesByRelativePath.
        /// </summary>
        public static void RetargetBonesByRelativePath(SkinnedMeshRenderer source, Transform sourceRoot, SkinnedMeshRenderer target, Transform targetRoot)
        {
            var newBones = new Transform[source.bones.Length];
            var missing = new List<string>();
            for (int i = 0; i < source.bones.Length; i++)
            {
                var bone = source.bones[i];
                if (bone == null) { missing.Add("<null>"); continue; }
                var path = GetRelativePath(bone, sourceRoot);
                var mapped = ResolveTargetBone(targetRoot, path);
                if (mapped == null) { missing.Add(path); continue; }
                newBones[i] = mapped;
            }
            target.bones = newBones;
            if (source.rootBone != null)
                target.rootBone = ResolveTargetBone(targetRoot, GetRelativePath(source.rootBone, sourceRoot));
            if (target.rootBone == null)
                target.rootBone = newBones.FirstOrDefault(bone => bone != null && bone.parent == targetRoot) ?? targetRoot;
            if (missing.Count > 0) Debug.LogWarning("Missing mapping for bone: " + string.Join(", ", missing.Distinct()));
        }

        /// <summary>
        /// Used by both export routines. remainingComponents is the current pass's snapshot, so
        /// entries destroyed earlier in the pass compare equal to null and are skipped. Only
        /// components on the candidate's own GameObject count.
        /// </summary>
        static bool IsRequiredByRemainingComponent(Component candidate, List<Component> remainingComponents)
        {
            var candidateType = candidate.GetType();
            foreach (var other in remainingComponents)
            {
                if (other == null || other == candidate || other.gameObject != candidate.gameObject) continue;
                foreach (RequireComponent requirement in Attribute.GetCustomAttributes(other.GetType(), typeof(RequireComponent), true).Cast<RequireComponent>())
                    if (IsRequiredType(requirement.m_Type0, candidateType) || IsRequiredType(requirement.m_Type1, candidateType) || IsRequiredType(requirement.m_Type2, candidateType))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// True if target or any descendant is in the protected set.
        /// </summary>
        static bool AnyProtectedTransformInSubtree(Transform target, HashSet<Transform> protectedTransforms)
        {
            foreach (var child in target.GetComponentsInChildren<Transform>(true))
                if (protectedTransforms.Contains(child)) return true;
            return false;
        }

        /// <summary>
        /// Returns the first SkinnedMeshRenderer under root, inactive ones included, or null.
        /// Further renderers are not examined.
        /// </summary>
        public static SkinnedMeshRenderer GetSingleSkinnedRenderer(GameObject root)
        {
            return root.GetComponentsInChildren<SkinnedMeshRenderer>(true).FirstOrDefault();
        }

        /// <summary>
        /// Same test as CanRemoveEmptyRendererObject.
        /// </summary>
        static bool IsEmptyRendererObjectRemovable(Transform target, HashSet<Transform> protectedTransforms)
        {
            if (target == null) return false;
            return !ContainsProtectedTransform(target, protectedTransforms) && IsTransformOnlySubtree(target);
        }

        /// <summary>
        /// True when any Transform in target's subtree, target included, is protected.
        /// </summary>
        static bool ContainsAnyProtectedTransform(Transform target, HashSet<Transform> protectedTransforms)
        {
            foreach (var child in target.GetComponentsInChildren<Transform>(true))
                if (protectedTransforms.Contains(child)) return true;
            return false;
        }

        /// <summary>
        /// Same checks as TryGetSourceMesh.
        /// </summary>
        public static bool TryFindSourceMesh(Renderer renderer, out Mesh mesh)
        {
            mesh = null;
            if (renderer is SkinnedMeshRenderer smr)
            {
                mesh = smr.sharedMesh;
                return mesh != null;
            }
            if (renderer is MeshRenderer mr && mr.TryGetComponent(out MeshFilter mf))
            {
                mesh = mf.sharedMesh;
                return mesh != null;
            }
            return false;
        }

        /// <summary>
        /// Find-or-create of the reserved-name child directly under root.
        /// </summary>
        static Transform ObtainGeneratedRootBone(Transform root)
        {
            var generated = root.Find(GENERATED_ROOT_BONE_NAME);
            if (generated != null) return generated;
            var go = new GameObject(GENERATED_ROOT_BONE_NAME);
            var t = go.transform;
            t.SetParent(root, false);
            return t;
        }

        /// <summary>
        /// Used by RemoveEmptySourceRendererObjects. A null target, such as a path missing from the
        /// preview, is kept. Otherwise the object qualifies only with no protected Transform and
        /// nothing but Transforms in its subtree.
        /// </summary>
        static bool CanRemoveEmptyRendererObject(Transform target, HashSet<Transform> protectedTransforms)
        {
            if (target == null) return false;
            return !ContainsProtectedTransform(target, protectedTransforms) && IsTransformOnlySubtree(target);
        }

        /// <summary>
        /// Same relative path rules as GetRelativePath.
        /// </summary>
        static string GetPathFromRoot(Transform target, Transform root)
        {
            if (target == root) return string.Empty;
            var parts = new List<string>();
            Transform cursor = target;
            while (cursor != null && cursor != root)
            {
                parts.Insert(0, cursor.name);
                cursor = cursor.parent;
            }
            return cursor == root ? string.Join("/", parts) : target.name;
        }

        /// <summary>
        /// Same test as CanRemoveEmptyRendererObject.
        /// </summary>
        static bool CanRemoveRendererObject(Transform target, HashSet<Transform> protectedTransforms)
        {
            if (target == null) return false;
            return !ContainsProtectedTransform(target, protectedTransforms) && IsTransformOnlySubtree(target);
        }
    }
}
