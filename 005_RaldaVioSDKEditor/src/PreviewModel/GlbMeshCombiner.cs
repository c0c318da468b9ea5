/*
 * Merges the export copy's exported renderers into one skinned mesh under the copy's root. Process
 * first disables LOD renderers beyond LOD0 and removes LOD groups, then collects the renderers.
 * Each renderer is fed through AppendRenderer into a CombinedMeshData accumulator, which shares
 * bones across renderers and groups triangles into one submesh per material. A new
 * SkinnedMeshRenderer on a child object then uses the accumulated bones and materials, and the
 * originals are disabled. Every mesh created here is added to createdObjects, and the counts are
 * written to Result, which each call replaces.
 */
using System.Collections.Generic;
using System.Linq;
using RaldaVio.SDK.Editor.Helpers;
using UnityEngine;
using UnityEngine.Rendering;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal class GlbMeshCombiner : IExportCopyProcessor
    {
        /// <summary>
        /// Used as the new child's name and as a suffix for the mesh name, so a copy named "Avatar"
        /// yields a mesh named "AvatarCombinedMesh".
        /// </summary>
        private const string COMBINED_OBJECT_NAME = "CombinedMesh";
    
        // Unity's UInt16 index buffer limit.
        private const int MAX_UINT16_VERTEX_COUNT = 65535;
        /// <summary>
        /// A texture in any of these properties counts as a normal map, whatever keywords are set.
        /// </summary>
        private readonly string[] _otherNormalMapPropertyNames =
        {
            "_BumpMap",      // BIRP / Standard
            "_BumpBaseMap",  // Poiyomi
            "_BumpAltMap"    // Poiyomi
        };

        public GlbMeshCombineResult Result { get; private set; } = new GlbMeshCombineResult();

        private readonly GlbRendererFilter _rendererFilter = new GlbRendererFilter();

        public void Process(GameObject exportCopy, ICollection<Object> createdObjects)
        {
            // A fresh result is needed because BakedBlendShapeCount is added to with +=, so
            // reusing the old one would add counts from an earlier call.
            Result = new GlbMeshCombineResult();
            Transform root = exportCopy.transform;
            Result.DisabledLodRendererCount = DisableExtraLodRenderers(exportCopy);

            List<Renderer> renderers = CollectExportedRenderers(exportCopy);
            // With nothing to merge, no mesh or object is created and Result holds only the
            // disabled LOD count.
            if (renderers.Count == 0)
            {
                return;
            }

            CombinedMeshData meshData = new CombinedMeshData();
            foreach (Renderer renderer in renderers)
            {
                AppendRenderer(renderer, root, meshData, createdObjects);
            }

            // Tangents are written only when some merged material uses a normal map; otherwise
            // they are dropped and reported as removed.
            bool hasTangents = meshData.Materials.Any(UsesNormalMap);
            Mesh combinedMesh = meshData.CreateMesh(exportCopy.name + COMBINED_OBJECT_NAME, root, hasTangents);
            createdObjects.Add(combinedMesh);

            GameObject combinedObject = new GameObject(COMBINED_OBJECT_NAME);
            // Passing false leaves the child at identity relative to root, which matches the
            // root-space vertices and the root-based bindposes.
            combinedObject.transform.SetParent(root, false);

            SkinnedMeshRenderer skinnedRenderer = combinedObject.AddComponent<SkinnedMeshRenderer>();
            skinnedRenderer.sharedMesh = combinedMesh;
            skinnedRenderer.bones = meshData.Bones.ToArray();
            skinnedRenderer.rootBone = root;
            skinnedRenderer.sharedMaterials = meshData.Materials.ToArray();
            skinnedRenderer.updateWhenOffscreen = true;

            // The source renderers are disabled but not destroyed, so only the merged renderer
            // draws.
            foreach (Renderer renderer in renderers)
            {
                renderer.enabled = false;
            }

            Result.CombinedRendererCount = renderers.Count;
            Result.SubMeshCount = meshData.Materials.Count;
            Result.BoneCount = meshData.Bones.Count;
            Result.VertexCount = combinedMesh.vertexCount;
            Result.TriangleCount = meshData.TriangleCount;
            Result.AreTangentsRemoved = !hasTangents;
        }
    
        /// <summary>
        /// For each LOD group, enabled renderers that appear only in LOD1 or later are disabled; a
        /// renderer also listed in LOD0 is kept. Example: LOD0 {A}, LOD1 {A, B}, LOD2 {B} disables
        /// B once and returns 1, because on B's second entry it is already disabled and is skipped.
        /// </summary>
        private int DisableExtraLodRenderers(GameObject exportCopy)
        {
            int disabledRendererCount = 0;
            LODGroup[] lodGroups = exportCopy.GetComponentsInChildren<LODGroup>(true);
            foreach (LODGroup lodGroup in lodGroups)
            {
                LOD[] lods = lodGroup.GetLODs();
                HashSet<Renderer> firstLodRenderers = new HashSet<Renderer>(
                    lods.Length > 0
                        ? lods[0].renderers.Where(renderer => renderer != null)
                        : System.Array.Empty<Renderer>());

                IEnumerable<Renderer> extraLodRenderers = lods
                    .Skip(1)
                    .SelectMany(lod => lod.renderers);

                foreach (Renderer renderer in extraLodRenderers)
                {
                    if (renderer == null || !renderer.enabled || firstLodRenderers.Contains(renderer))
                    {
                        continue;
                    }

                    renderer.enabled = false;
                    disabledRendererCount++;
                }

                // LODGroup should no longer play any role after LOD0 is merged into one mesh.
                // This also removes visibility groups that would hide the merged renderer at distance.
                Object.DestroyImmediate(lodGroup);
            }

            return disabledRendererCount;
        }

        private List<Renderer> CollectExportedRenderers(GameObject exportCopy)
        {
            // Passing false leaves out renderers on inactive objects; the filter then decides
            // which of the rest count as exported relative to the root.
            return exportCopy
                .GetComponentsInChildren<Renderer>(false)
                .Where(renderer => _rendererFilter.IsExported(renderer, exportCopy.transform))
                .ToList();
        }

        private void AppendRenderer(Renderer renderer, Transform root, CombinedMeshData meshData, ICollection<Object> createdObjects)
        {
            Mesh sourceMesh;
            // The bool result is ignored and sourceMesh is used directly below.
            AvatarFallbackRendererHelper.TryGetSourceMesh(renderer, out sourceMesh);

            Mesh geometryMesh = sourceMesh;
            SkinnedMeshRenderer skinnedRenderer = renderer as SkinnedMeshRenderer;
            if (skinnedRenderer != null)
            {
                // Baking freezes the current pose and blend shape weights into a new mesh, so the
                // blend shapes are counted as baked rather than kept.
                geometryMesh = new Mesh();
                skinnedRenderer.BakeMesh(geometryMesh, true);
                createdObjects.Add(geometryMesh);
                Result.BakedBlendShapeCount += sourceMesh.blendShapeCount;
            }

            // One weight is made per source-mesh vertex, and AppendVertices indexes these by the
            // geometry mesh's vertex index.
            BoneWeight[] boneWeights = skinnedRenderer == null
                ? GetRigidBoneWeights(renderer.transform, sourceMesh.vertexCount, meshData)
                : GetSkinnedBoneWeights(skinnedRenderer, sourceMesh, meshData);

            // Vertex colors are not carried into the merged mesh; this only counts renderers that
            // had them.
            if (sourceMesh.colors32.Length > 0)
            {
                Result.RemovedVertexColorRendererCount++;
            }

            // Maps renderer-local points into root-local space. For example, a child placed at
            // (0,1,0) under an unrotated, unscaled root moves vertex (0,0,0) to (0,1,0).
            Matrix4x4 meshToRoot = root.worldToLocalMatrix * renderer.transform.localToWorldMatrix;
            int vertexOffset = meshData.AppendVertices(geometryMesh, sourceMesh.uv, meshToRoot, boneWeights);
            // A negative determinant means an odd number of axis flips, which reverses winding, so
            // AppendTriangles swaps vertex order to keep faces pointing out.
            bool isMirrored = meshToRoot.determinant < 0;
            Material[] materials = renderer.sharedMaterials;
            // Non-triangle submeshes, submeshes without a material slot and null materials add no
            // triangles, but their vertices are still appended.
            for (int subMeshIndex = 0; subMeshIndex < sourceMesh.subMeshCount; subMeshIndex++)
            {
                if (sourceMesh.GetTopology(subMeshIndex) != MeshTopology.Triangles)
                {
                    continue;
                }

                Material material = subMeshIndex < materials.Length ? materials[subMeshIndex] : null;
                if (material == null)
                {
                    continue;
                }

                meshData.AppendTriangles(material, sourceMesh.GetTriangles(subMeshIndex), vertexOffset, isMirrored);
            }
        }

        /// <summary>
        /// Falls back to rigid weights on the renderer's transform when the renderer has no bones
        /// or the weight count does not match the vertex count.
        /// </summary>
        private BoneWeight[] GetSkinnedBoneWeights(SkinnedMeshRenderer skinnedRenderer, Mesh sourceMesh, CombinedMeshData meshData)
        {
            Transform[] rendererBones = skinnedRenderer.bones;
            if (rendererBones.Length == 0)
            {
                return GetRigidBoneWeights(skinnedRenderer.transform, sourceMesh.vertexCount, meshData);
            }

            BoneWeight[] sourceWeights = sourceMesh.boneWeights;
            if (sourceWeights.Length != sourceMesh.vertexCount)
            {
                return GetRigidBoneWeights(skinnedRenderer.transform, sourceMesh.vertexCount, meshData);
            }

            Transform fallbackBone = skinnedRenderer.rootBone != null ? skinnedRenderer.rootBone : skinnedRenderer.transform;
            // Entry i is the shared index of the renderer's bone i; null bones map to the root
            // bone or the renderer itself. For example, bones [Hips, Spine] with Spine already at
            // shared index 0 give [1, 0].
            int[] boneRemap = rendererBones.Select(bone => meshData.GetBoneIndex(bone != null ? bone : fallbackBone)).ToArray();
            BoneWeight[] remappedWeights = new BoneWeight[sourceWeights.Length];
            for (int i = 0; i < sourceWeights.Length; i++)
            {
                BoneWeight original = sourceWeights[i];
                remappedWeights[i] = new BoneWeight
                {
                    boneIndex0 = RemapBoneIndex(original.boneIndex0, boneRemap),
                    boneIndex1 = RemapBoneIndex(original.boneIndex1, boneRemap),
                    boneIndex2 = RemapBoneIndex(original.boneIndex2, boneRemap),
                    boneIndex3 = RemapBoneIndex(original.boneIndex3, boneRemap),
                    weight0 = original.weight0,
                    weight1 = original.weight1,
                    weight2 = original.weight2,
                    weight3 = original.weight3
                };
            }

            return remappedWeights;
        }

        /// <summary>
        /// Every vertex is fully weighted to the given transform, so the geometry follows that one
        /// object.
        /// </summary>
        private BoneWeight[] GetRigidBoneWeights(Transform bone, int vertexCount, CombinedMeshData meshData)
        {
            BoneWeight boneWeight = new BoneWeight
            {
                boneIndex0 = meshData.GetBoneIndex(bone),
                weight0 = 1f
            };
            return Enumerable.Repeat(boneWeight, vertexCount).ToArray();
        }

        /// <summary>
        /// Out-of-range indices fall back to the first remapped bone; boneRemap is never empty
        /// here, because the caller returns early when there are no bones.
        /// </summary>
        private int RemapBoneIndex(int boneIndex, int[] boneRemap)
        {
            if (boneIndex < 0 || boneIndex >= boneRemap.Length)
            {
                return boneRemap[0];
            }

            return boneRemap[boneIndex];
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is true either when the main normal map
        /// property has a texture and one of the two keywords is enabled, or when any listed
        /// property has a texture.
        /// </summary>
        private bool UsesNormalMap(Material material)
        {
            return material.HasProperty(GlbConstants.NORMAL_MAP_PROPERTY)
                   && material.GetTexture(GlbConstants.NORMAL_MAP_PROPERTY) != null
                   && (material.IsKeywordEnabled(GlbConstants.NORMAL_MAP_KEYWORD)
                       || material.IsKeywordEnabled(GlbConstants.SECONDARY_NORMAL_MAP_KEYWORD))
                   || _otherNormalMapPropertyNames.Any(name => material.HasProperty(name) && material.GetTexture(name) != null);
        }

        /// <summary>
        /// Holds per-vertex lists that stay parallel, one entry each per appended vertex, plus the
        /// shared bones and the triangles per material.
        /// </summary>
        private class CombinedMeshData
        {
            public List<Transform> Bones { get; } = new List<Transform>();
            public List<Material> Materials { get; } = new List<Material>();
            public int TriangleCount { get; private set; }

            private readonly List<Vector3> _vertices = new List<Vector3>();
            private readonly List<Vector3> _normals = new List<Vector3>();
            private readonly List<Vector4> _tangents = new List<Vector4>();
            private readonly List<Vector2> _uvs = new List<Vector2>();
            private readonly List<BoneWeight> _boneWeights = new List<BoneWeight>();
            private readonly Dictionary<Transform, int> _boneIndices = new Dictionary<Transform, int>();
            private readonly Dictionary<Material, List<int>> _trianglesByMaterial = new Dictionary<Material, List<int>>();

            /// <summary>
            /// Indices are handed out in first-seen order, so a bone's index always equals its
            /// position in Bones.
            /// </summary>
            public int GetBoneIndex(Transform bone)
            {
                if (_boneIndices.TryGetValue(bone, out int boneIndex))
                {
                    return boneIndex;
                }

                boneIndex = Bones.Count;
                Bones.Add(bone);
                _boneIndices.Add(bone, boneIndex);
                return boneIndex;
            }

            /// <summary>
            /// Returns the vertex count before this append. If the first renderer adds 100
            /// vertices, the first call returns 0 and the next returns 100.
            /// </summary>
            public int AppendVertices(Mesh geometry, Vector2[] uvs, Matrix4x4 meshToRoot, BoneWeight[] boneWeights)
            {
                int vertexOffset = _vertices.Count;
                Vector3[] vertices = geometry.vertices;
                Vector3[] normals = geometry.normals;
                Vector4[] tangents = geometry.tangents;
                // The inverse-transpose keeps normals perpendicular to the surface under
                // non-uniform scale, where the plain matrix would tilt them.
                Matrix4x4 inverseTransposedMatrix = meshToRoot.inverse.transpose;
                // Mirroring flips tangent space, so the handedness sign in w is negated to keep
                // bitangents correct.
                float tangentHandednessScale = meshToRoot.determinant < 0 ? -1f : 1f;

                for (int vertexIndex = 0; vertexIndex < vertices.Length; vertexIndex++)
                {
                    _vertices.Add(meshToRoot.MultiplyPoint3x4(vertices[vertexIndex]));
                    _normals.Add(vertexIndex < normals.Length
                        ? inverseTransposedMatrix.MultiplyVector(normals[vertexIndex]).normalized
                        : Vector3.up);
                    if (vertexIndex < tangents.Length)
                    {
                        Vector3 tangentVector = meshToRoot.MultiplyVector(tangents[vertexIndex]);
                        Vector3 transformedTangent = tangentVector.normalized;
                        _tangents.Add(new Vector4(
                            transformedTangent.x,
                            transformedTangent.y,
                            transformedTangent.z,
                            tangents[vertexIndex].w * tangentHandednessScale));
                    }
                    else
                    {
                        // A placeholder tangent keeps the tangent list the same length as the
                        // vertices when the source has none.
                        _tangents.Add(new Vector4(1f, 0f, 0f, 1f));
                    }

                    _uvs.Add(vertexIndex < uvs.Length ? uvs[vertexIndex] : Vector2.zero);
                    // boneWeights must have at least as many entries as the geometry has vertices,
                    // or this indexing throws.
                    _boneWeights.Add(boneWeights[vertexIndex]);
                }

                return vertexOffset;
            }

            public void AppendTriangles(Material material, int[] triangles, int vertexOffset, bool isMirrored)
            {
                // The first time a material is seen it gets a new submesh, whose index is its
                // position in Materials.
                if (!_trianglesByMaterial.TryGetValue(material, out List<int> trianglesForMaterial))
                {
                    trianglesForMaterial = new List<int>();
                    _trianglesByMaterial.Add(material, trianglesForMaterial);
                    Materials.Add(material);
                }

                // Only whole triangles are read, so a list of 7 indices yields 2 triangles,
                // matching the integer division below.
                for (int triangleIndex = 0; triangleIndex + 2 < triangles.Length; triangleIndex += 3)
                {
                    trianglesForMaterial.Add(triangles[triangleIndex] + vertexOffset);
                    // When mirrored, the second and third indices are swapped, so triangle (a,b,c)
                    // is stored as (a,c,b).
                    trianglesForMaterial.Add(triangles[isMirrored ? triangleIndex + 2 : triangleIndex + 1] + vertexOffset);
                    trianglesForMaterial.Add(triangles[isMirrored ? triangleIndex + 1 : triangleIndex + 2] + vertexOffset);
                }

                TriangleCount += triangles.Length / 3;
            }

            public Mesh CreateMesh(string name, Transform root, bool hasTangents)
            {
                // 16-bit indices reach only 65535, so larger vertex counts switch to 32-bit.
                Mesh mesh = new Mesh
                {
                    name = name,
                    indexFormat = _vertices.Count > MAX_UINT16_VERTEX_COUNT
                        ? IndexFormat.UInt32
                        : IndexFormat.UInt16
                };

                mesh.SetVertices(_vertices);
                mesh.SetNormals(_normals);
                if (hasTangents)
                {
                    mesh.SetTangents(_tangents);
                }

                mesh.SetUVs(0, _uvs);
                mesh.boneWeights = _boneWeights.ToArray();
                // Each bindpose maps a root-space vertex into its bone's local space in the
                // current pose, which matches the child object sitting at identity under root.
                mesh.bindposes = Bones.Select(bone => bone.worldToLocalMatrix * root.localToWorldMatrix).ToArray();
                // The submesh count must be set before SetTriangles addresses each submesh index.
                mesh.subMeshCount = Materials.Count;

                for (int subMeshIndex = 0; subMeshIndex < Materials.Count; subMeshIndex++)
                {
                    mesh.SetTriangles(_trianglesByMaterial[Materials[subMeshIndex]], subMeshIndex);
                }

                // Bounds are rebuilt from the merged root-space vertices.
                mesh.RecalculateBounds();
                return mesh;
            }
        }
    }
    
}
