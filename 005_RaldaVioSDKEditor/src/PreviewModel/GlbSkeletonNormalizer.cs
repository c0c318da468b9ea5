/*
 * Resets every transform under an export copy's root to identity local rotation and unit local
 * scale, keeping world positions, without changing how skinned meshes look. Process keeps only the
 * renderers the filter exports. It stops early when any of them is not skinned or has no bones.
 * Otherwise it saves each renderer's skin matrices, resets the transforms, and then rebuilds the
 * bind poses so the saved matrices still hold. The outcome is stored in Result.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal class GlbSkeletonNormalizer : IExportCopyProcessor
    {
        public GlbSkeletonNormalizeResult Result { get; private set; } = new GlbSkeletonNormalizeResult();
        readonly GlbRendererFilter _rendererFilter = new GlbRendererFilter();
        public void Process(GameObject exportCopy, ICollection<UnityEngine.Object> createdObjects)
        {
            var root = exportCopy.transform;
            // Result is replaced on every call. The root keeps its own scale, which is recorded
            // here, because NormalizeTransforms skips the root.
            Result = new GlbSkeletonNormalizeResult
            {
                RootScale = root.localScale
            };
            var renderersToExport = exportCopy.GetComponentsInChildren<Renderer>(false)
                .Where(renderer => _rendererFilter.IsExported(renderer, root))
                .ToList();

            if (renderersToExport.Any(renderer =>
                !(renderer is SkinnedMeshRenderer skinnedRenderer) || skinnedRenderer.bones.Length == 0))
            {
                // With no exported renderers at all, this check passes and normalization still
                // runs.
                Result.SkipReason = "노멀라이즈 건너뜀: 스킨 본이 없습니다.";
                return;
            }

            var skinnedRenderers = renderersToExport
                .Cast<SkinnedMeshRenderer>()
                .ToList();

            // These must be captured before NormalizeTransforms runs, since resetting transforms
            // changes each bone's localToWorldMatrix.
            var skinMatricesByRenderer = skinnedRenderers.ToDictionary(
                renderer => renderer,
                GetSkinMatrices);

            Result.NormalizedTransformCount = NormalizeTransforms(root);

            foreach (var skinnedRenderer in skinnedRenderers)
            {
                RebuildBindPoses(skinnedRenderer, skinMatricesByRenderer[skinnedRenderer], createdObjects);
            }

            Result.IsApplied = true;
        }

        Matrix4x4[] GetSkinMatrices(SkinnedMeshRenderer skinnedRenderer)
        {
            var bones = skinnedRenderer.bones;
            var bindposes = skinnedRenderer.sharedMesh.bindposes;
            var skinMatrices = new Matrix4x4[bones.Length];
            // The loop is bounded by the shorter array. Null bones and missing bind poses leave a
            // zero matrix.
            for (var index = 0; index < bones.Length && index < bindposes.Length; index++)
            {
                if (bones[index] == null)
                {
                    continue;
                }

                skinMatrices[index] = bones[index].localToWorldMatrix * bindposes[index];
            }

            return skinMatrices;
        }

        int NormalizeTransforms(Transform root)
        {
            var transforms = root.GetComponentsInChildren<Transform>(true)
                .Where(transform => transform != root)
                .ToList();
            // World positions are saved first because resetting a parent's rotation or scale moves
            // its children. Restoring each saved position afterwards puts every transform back in
            // place.
            var worldPositions = transforms.ToDictionary(transform => transform, transform => transform.position);

            foreach (var transform in transforms)
            {
                transform.localRotation = Quaternion.identity;
                transform.localScale = Vector3.one;
                transform.position = worldPositions[transform];
            }

            return transforms.Count;
        }

        void RebuildBindPoses(
            SkinnedMeshRenderer skinnedRenderer,
            Matrix4x4[] skinMatrices,
            ICollection<UnityEngine.Object> createdObjects)
        {
            var sharedMesh = skinnedRenderer.sharedMesh;
            // A mesh not yet in createdObjects is cloned and tracked, so edits never touch the
            // source mesh. A source mesh shared by two renderers is cloned once for each renderer.
            if (!createdObjects.Contains(sharedMesh))
            {
                sharedMesh = UnityEngine.Object.Instantiate(sharedMesh);
                createdObjects.Add(sharedMesh);
                skinnedRenderer.sharedMesh = sharedMesh;
            }

            var bones = skinnedRenderer.bones;
            var bindposes = sharedMesh.bindposes;
            for (var index = 0; index < bindposes.Length && index < bones.Length; index++)
            {
                if (bones[index] == null)
                {
                    continue;
                }

                // The new bind pose is the new worldToLocal matrix times the saved skin matrix, so
                // the bone's new localToWorld matrix times this bind pose gives the old skin
                // matrix. For example, a bone whose world scale drops from 2 to 1 has that factor
                // of 2 moved into its bind pose.
                bindposes[index] = bones[index].worldToLocalMatrix * skinMatrices[index];
            }

            // The edited array is assigned back so the mesh uses the new bind poses.
            sharedMesh.bindposes = bindposes;
        }
    }
}
