/*
 * For each renderer entry in the package, finds the target transform by path and the imported mesh
 * by id, and throws ImportException if either is missing. It then adds either a MeshFilter with a
 * MeshRenderer or a SkinnedMeshRenderer. Materials, enabled state, shadow settings and probe
 * anchor are copied onto the new component. Skinned renderers also get bones, root bone, bounds,
 * quality and blend shape weights, all resolved through the same path-to-transform map. Null bone
 * slots that still carry mesh weight are counted per renderer and gathered into one warning at the
 * end.
 */
using System;
using System.Collections.Generic;
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Creates MeshRenderer / SkinnedMeshRenderer components, attaches shared
    /// meshes, materials, shared BlendShape weights and bone references.
    /// </summary>
    internal class RendererAttachStep : IImportStep
    {
        /// <summary>
        /// Caps how many affected renderers the missing-bone warning names; any beyond this are
        /// summarized as a count.
        /// </summary>
        private const int MAX_LISTED_RENDERERS = 5;

        public string ProgressText => "Attaching renderers.";

        public void Execute(ImportContext context)
        {
            List<string> renderersWithMissingBones = new List<string>();

            foreach (RendererData rendererData in context.Package.Renderers.Renderers)
            {
                Transform target = GetTransform(context.Transforms, rendererData.Path, "Renderer path");
                // A null MeshId is looked up as an empty string because Dictionary throws on a
                // null key.
                if (!context.Meshes.TryGetValue(rendererData.MeshId ?? string.Empty, out Mesh mesh))
                {
                    throw new ImportException("Renderer '" + rendererData.Path +
                                              "' uses mesh '" + rendererData.MeshId + "' which was not imported.");
                }

                // Any kind other than SkinnedMesh gets the static pair. Missing skinning data
                // becomes a fresh SkinningData, and a null bone path list then gives an empty
                // bones array.
                Renderer renderer = rendererData.Kind == RendererKind.SkinnedMesh
                    ? AttachSkinnedRenderer(target, mesh, rendererData.Skinning ?? new SkinningData(), context.Transforms)
                    : AttachStaticRenderer(target, mesh);

                renderer.sharedMaterials = GetMaterials(rendererData, context.Materials);
                renderer.enabled = rendererData.Enabled;
                // Plain numeric cast, so the contract's shadow values must match the numbering of
                // Unity's ShadowCastingMode.
                renderer.shadowCastingMode = (UnityEngine.Rendering.ShadowCastingMode)rendererData.CastShadows;
                renderer.receiveShadows = rendererData.ReceiveShadows;
                // A null or empty path leaves the anchor unset, but a non-empty path that is not
                // found throws.
                renderer.probeAnchor = GetOptionalTransform(context.Transforms, rendererData.ProbeAnchorPath,
                    "Renderer probe anchor");

                // Track which skinned renderers ended up with unbound bone slots.
                if (renderer is SkinnedMeshRenderer smr)
                {
                    int missingBones = CountMissingBones(smr);
                    if (missingBones > 0)
                    {
                        renderersWithMissingBones.Add($"{target.name} ({missingBones} missing)");
                    }
                }
            }

            // The count covers every renderer entry, static and skinned alike.
            context.Report.AddLine("Attached " + context.Package.Renderers.Renderers.Count + " renderers.");
            ReportMissingBones(renderersWithMissingBones, context.Report);
        }

        private Material[] GetMaterials(RendererData rendererData, Dictionary<string, Material> materials)
        {
            List<string> materialIds = rendererData.MaterialIds ?? new List<string>();
            Material[] result = new Material[materialIds.Count];
            for (int i = 0; i < result.Length; i++)
            {
                // An unknown or null id leaves a null slot at that index, so the array length
                // still equals the id count and slot order is kept.
                materials.TryGetValue(materialIds[i] ?? string.Empty, out result[i]);
            }

            return result;
        }

        private Renderer AttachStaticRenderer(Transform target, Mesh mesh)
        {
            target.gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
            return target.gameObject.AddComponent<MeshRenderer>();
        }

        private Renderer AttachSkinnedRenderer(Transform target, Mesh mesh, SkinningData skinning,
            Dictionary<string, Transform> transforms)
        {
            SkinnedMeshRenderer renderer = target.gameObject.AddComponent<SkinnedMeshRenderer>();
            List<string> bonePaths = skinning.BonePaths ?? new List<string>();
            // One slot per bone path in package order, so the mesh's bone indices address this
            // array directly.
            Transform[] bones = new Transform[bonePaths.Count];
            for (int i = 0; i < bones.Length; i++)
            {
                // Unresolved bone references stay null instead of falling back.
                bones[i] = GetOptionalTransform(transforms, bonePaths[i], "Skinned bone");
            }

            renderer.sharedMesh = mesh;
            renderer.bones = bones;
            // An empty root bone path leaves rootBone null.
            renderer.rootBone = GetOptionalTransform(transforms, skinning.RootBonePath, "Skinned root bone");
            renderer.localBounds = ContractConverter.ToBounds(skinning.LocalBounds);
            renderer.updateWhenOffscreen = skinning.UpdateWhenOffscreen;
            renderer.quality = (SkinQuality)skinning.Quality;
            // Runs after sharedMesh is assigned, so blend shape indices taken from the mesh line
            // up with the renderer's mesh.
            ApplyBlendShapeWeights(renderer, mesh, skinning.BlendShapeWeights);
            return renderer;
        }

        private void ApplyBlendShapeWeights(SkinnedMeshRenderer renderer, Mesh mesh,
            List<BlendShapeWeightData> weights)
        {
            if (weights == null)
            {
                return;
            }

            foreach (BlendShapeWeightData weightData in weights)
            {
                // A null entry, or a name the mesh does not have, yields -1, and the weight is
                // skipped.
                int index = weightData == null ? -1 : mesh.GetBlendShapeIndex(weightData.Name);
                if (index >= 0)
                {
                    renderer.SetBlendShapeWeight(index, weightData.Weight);
                }
                // Unresolved BlendShape weights are skipped, not fatal.
            }
        }

        private Transform GetTransform(Dictionary<string, Transform> transforms, string path, string description)
        {
            // A null path is rejected before the lookup, since Dictionary throws on a null key;
            // the message then shows empty quotes.
            if (path == null || !transforms.TryGetValue(path, out Transform transform))
            {
                throw new ImportException(description + " '" + path + "' was not found.");
            }

            return transform;
        }

        private Transform GetOptionalTransform(Dictionary<string, Transform> transforms, string path,
            string description)
        {
            // Treats an empty path as absent; only a path that is present but unknown is an error.
            return string.IsNullOrEmpty(path) ? null : GetTransform(transforms, path, description);
        }

        /// <summary>
        /// Counts null bone slots that some vertex weights above zero; null slots with no weight
        /// are ignored. Example: bones [A, null, null] with weight only on index 1 gives 1.
        /// </summary>
        private int CountMissingBones(SkinnedMeshRenderer renderer)
        {
            Transform[] bones = renderer.bones;
            bool[] referenced = new bool[bones.Length];
            foreach (BoneWeight1 weight in renderer.sharedMesh.GetAllBoneWeights())
            {
                // Bone indices past the array are skipped, e.g. a weight on bone 5 when only 3
                // bone paths exist, to avoid an out-of-range write.
                if (weight.weight > 0f && weight.boneIndex < bones.Length)
                {
                    referenced[weight.boneIndex] = true;
                }
            }

            int missing = 0;
            for (int i = 0; i < bones.Length; i++)
            {
                if (bones[i] == null && referenced[i])
                {
                    missing++;
                }
            }

            return missing;
        }

        private void ReportMissingBones(List<string> renderersWithMissingBones, ImportReport report)
        {
            if (renderersWithMissingBones.Count == 0)
            {
                return;
            }

            // Example: 7 affected renderers list the first 5 by name, followed by " and 2 more".
            string names = string.Join(", ", renderersWithMissingBones.GetRange(0,
                Mathf.Min(renderersWithMissingBones.Count, MAX_LISTED_RENDERERS)));
            string more = renderersWithMissingBones.Count > MAX_LISTED_RENDERERS
                ? " and " + (renderersWithMissingBones.Count - MAX_LISTED_RENDERERS) + " more"
                : string.Empty;
            report.AddWarning(renderersWithMissingBones.Count +
                              " renderer(s) have unbound bone references after attaching (" + names + more +
                              "). The VRC SDK rejects renderers with null bone slots, fix the source model or rebind the bones.");
        }
    }
}
