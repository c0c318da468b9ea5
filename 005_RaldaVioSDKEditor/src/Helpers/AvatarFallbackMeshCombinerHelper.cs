/*
 * Merges the meshes of several renderers into one skinned mesh whose geometry lives in the space
 * of a given root transform, with every vertex weighted against one shared bone list. Combine
 * walks the renderers in order: it registers each renderer's bones by their path relative to the
 * root, brings vertices, normals and tangents into root space, squeezes UVs into per-material
 * atlas rectangles, and rewrites bone weights against the shared list. Bone paths and bindposes
 * are appended together only through GetOrAddBone, so index i in one matches index i in the other
 * and the bone indices stored in the mesh. Vertices left without a usable weight are bound to the
 * nearest already-registered ancestor bone, or to the root itself.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Helpers
{
    public static class AvatarFallbackMeshCombinerHelper
    {
        /// <summary>
        /// Sentinel in remap tables and in the lazily computed fallback index, meaning the bone has
        /// no slot in the combined list.
        /// </summary>
        private const int MISSING_BONE_INDEX = -1;
        /// <summary>
        /// Matches the four index/weight slots of Unity's BoneWeight.
        /// </summary>
        private const int MAX_BONE_INFLUENCES = 4;
        /// <summary>
        /// Bones whose world matrix has an absolute determinant at or below this (for example a
        /// zero scale) are treated as unusable.
        /// </summary>
        private const float MIN_BONE_MATRIX_DETERMINANT = 1e-12f;

        /// <summary>
        /// BonePaths[i] is a path relative to the root, with "" meaning the root itself, and
        /// Bindposes[i] is its bindpose; bone index i in the mesh's weights refers to both.
        /// </summary>
        public class CombinedMeshResult
        {
            public Mesh Mesh;
            public List<string> BonePaths;
            public Matrix4x4[] Bindposes;
        }

        public static CombinedMeshResult Combine(
            Renderer[] sourceRenderers,
            Transform srcRoot,
            List<Material> allMaterials,
            Rect[] uvRects,
            string outputName
        )
        {
            var bonePaths = new List<string>();
            var bindposes = new List<Matrix4x4>();

            var mPos = new List<Vector3>();
            var mNormal = new List<Vector3>();
            var mUV = new List<Vector2>();
            var mTangent = new List<Vector4>();
            var mBoneWeights = new List<BoneWeight>();
            var mIndices = new List<int>();

            foreach (var renderer in sourceRenderers)
            {
                var fallbackBoneIndex = MISSING_BONE_INDEX;
                Transform fallbackAnchor = null;

                // Resolved at most once per renderer and only when a vertex actually needs it, so
                // renderers whose weights all map cleanly add no extra bone. It reads
                // fallbackAnchor through the closure, so it must not run before that is assigned
                // below.
                int GetFallbackBoneIndex()
                {
                    if (fallbackBoneIndex == MISSING_BONE_INDEX)
                    {
                        fallbackBoneIndex = RegisterFallbackBone(
                            fallbackAnchor,
                            srcRoot,
                            bonePaths,
                            bindposes
                        );
                    }

                    return fallbackBoneIndex;
                }

                if (!AvatarFallbackRendererHelper.TryGetSourceMesh(renderer, out var sourceMesh)) continue;

                var skinnedRenderer = renderer as SkinnedMeshRenderer;
                var bones = skinnedRenderer != null ? skinnedRenderer.bones : null;
                var hasBones = bones != null && bones.Length != 0;
                // boneRemap stays null only when hasBones is false, and then boneWeights is empty,
                // so RemapBoneWeight is never called with a null table.
                var boneRemap = hasBones
                    ? RegisterSkinnedBones(bones, srcRoot, bonePaths, bindposes)
                    : null;

                // Skinned renderers fall back to their root bone, others to their parent; a null
                // anchor ends up on the root bone "".
                fallbackAnchor = skinnedRenderer != null && skinnedRenderer.rootBone != null
                    ? skinnedRenderer.rootBone
                    : renderer.transform.parent;
                fallbackBoneIndex = MISSING_BONE_INDEX;
                // The first combined index of this renderer's vertices, added later to every
                // triangle index so it points into the merged arrays.
                var vertexOffset = mPos.Count;

                GetRootSpaceGeometry(
                    renderer,
                    sourceMesh,
                    srcRoot,
                    out var vertices,
                    out var normals,
                    out var tangents
                );
                var uvs = sourceMesh.uv;
                var boneWeights = hasBones ? sourceMesh.boneWeights : Array.Empty<BoneWeight>();

                // Maps each submesh to its material's atlas rectangle; null materials, materials
                // not in allMaterials, or indices past uvRects get the full (0,0,1,1) rect, which
                // only wraps the UV.
                var subMeshRects = new Rect[sourceMesh.subMeshCount];
                for (var subMesh = 0; subMesh < sourceMesh.subMeshCount; subMesh++)
                {
                    var material = subMesh < renderer.sharedMaterials.Length
                        ? renderer.sharedMaterials[subMesh]
                        : null;
                    var materialIndex = material != null ? allMaterials.IndexOf(material) : -1;
                    subMeshRects[subMesh] = uvRects != null && materialIndex >= 0 && materialIndex < uvRects.Length
                        ? uvRects[materialIndex]
                        : new Rect(0f, 0f, 1f, 1f);
                }

                // A vertex used by several submeshes takes the highest-numbered one, since later
                // submeshes overwrite; a vertex in no triangle stays at submesh 0.
                var vertexSubMesh = new int[vertices.Length];
                for (var subMesh = 0; subMesh < sourceMesh.subMeshCount; subMesh++)
                {
                    var triangles = sourceMesh.GetTriangles(subMesh);
                    for (var t = 0; t < triangles.Length; t++)
                    {
                        vertexSubMesh[triangles[t]] = subMesh;
                    }
                }

                for (var v = 0; v < vertices.Length; v++)
                {
                    mPos.Add(vertices[v]);
                    // Missing normals default to up and missing tangents to +X with handedness 1,
                    // keeping every attribute array the same length as the positions.
                    mNormal.Add(normals.Length > v ? normals[v] : Vector3.up);
                    mTangent.Add(tangents.Length > v ? tangents[v] : new Vector4(1f, 0f, 0f, 1f));

                    var uv = uvs.Length > v ? uvs[v] : Vector2.zero;
                    // Example: rect (0.5, 0, 0.25, 0.5) and UV (0.5, 1.0) give x = 0.5 + 0.5 *
                    // 0.25 = 0.625 and y = 0 + 1 * 0.5 = 0.5. Without uvRects the UV is kept
                    // unwrapped.
                    if (uvRects != null)
                    {
                        var rect = subMeshRects[vertexSubMesh[v]];
                        uv = new Vector2(
                            rect.x + WrapUV(uv.x) * rect.width,
                            rect.y + WrapUV(uv.y) * rect.height
                        );
                    }

                    mUV.Add(uv);

                    // A skinned renderer whose mesh has no weights, and every non-skinned
                    // renderer, binds each vertex fully to the fallback bone.
                    if (boneWeights.Length > v)
                    {
                        mBoneWeights.Add(RemapBoneWeight(boneWeights[v], boneRemap, GetFallbackBoneIndex));
                    }
                    else
                    {
                        mBoneWeights.Add(new BoneWeight
                        {
                            boneIndex0 = GetFallbackBoneIndex(),
                            weight0 = 1f
                        });
                    }
                }

                // All submeshes are appended into one index list, so the result has a single
                // submesh and per-material splitting is carried only by the atlas UVs.
                for (var subMesh = 0; subMesh < sourceMesh.subMeshCount; subMesh++)
                {
                    var triangles = sourceMesh.GetTriangles(subMesh);
                    for (var t = 0; t < triangles.Length; t++)
                    {
                        mIndices.Add(triangles[t] + vertexOffset);
                    }
                }
            }

            if (mPos.Count == 0)
            {
                Debug.LogError("[Combiner] MESH BAKE FAILED — ABORTING COMBINE!");
                return null;
            }

            var combinedMesh = new Mesh();
            combinedMesh.name = outputName + "_COMPRESSED";
            // 16-bit indices reach only vertex 65535, so larger merges switch to 32-bit.
            combinedMesh.indexFormat = mPos.Count > 65535
                ? UnityEngine.Rendering.IndexFormat.UInt32
                : UnityEngine.Rendering.IndexFormat.UInt16;
            combinedMesh.SetVertices(mPos);
            combinedMesh.SetNormals(mNormal);
            combinedMesh.SetUVs(0, mUV);
            combinedMesh.SetTangents(mTangent);
            combinedMesh.boneWeights = mBoneWeights.ToArray();
            combinedMesh.SetTriangles(mIndices, 0);
            combinedMesh.bindposes = bindposes.ToArray();

            // ToArray builds a separate array, so the result's Bindposes is not the same instance
            // as the mesh's.
            return new CombinedMeshResult
            {
                Mesh = combinedMesh,
                BonePaths = bonePaths,
                Bindposes = bindposes.ToArray(),
            };
        }

        /// <summary>
        /// Returns a table from the renderer's bone slot to the combined bone index. Null bones,
        /// bones outside srcRoot and bones with a degenerate matrix map to MISSING_BONE_INDEX.
        /// Bones are deduplicated by relative path, so a path seen in an earlier renderer keeps its
        /// first bindpose.
        /// </summary>
        private static int[] RegisterSkinnedBones(
            Transform[] bones,
            Transform srcRoot,
            List<string> bonePaths,
            List<Matrix4x4> bindposes
        )
        {
            var remap = new int[bones.Length];
            for (var i = 0; i < bones.Length; i++)
            {
                var bone = bones[i];
                if (bone == null)
                {
                    remap[i] = MISSING_BONE_INDEX;
                    continue;
                }

                // Transform.IsChildOf also returns true for srcRoot itself, which the next branch
                // handles.
                if (!bone.IsChildOf(srcRoot) || !HasInvertibleMatrix(bone))
                {
                    remap[i] = MISSING_BONE_INDEX;
                    continue;
                }

                if (bone == srcRoot)
                {
                    remap[i] = GetOrAddBone("", Matrix4x4.identity, bonePaths, bindposes);
                }
                else
                {
                    var path = GetRelativePath(bone, srcRoot);
                    remap[i] = GetOrAddBone(path, GetCurrentBindpose(bone, srcRoot), bonePaths, bindposes);
                }
            }

            return remap;
        }

        /// <summary>
        /// Outputs geometry expressed in srcRoot's local space. Mesh arrays read from Unity are new
        /// arrays, so they are edited in place without touching the source mesh.
        /// </summary>
        private static void GetRootSpaceGeometry(
            Renderer renderer,
            Mesh sourceMesh,
            Transform srcRoot,
            out Vector3[] vertices,
            out Vector3[] normals,
            out Vector4[] tangents
        )
        {
            var skinnedRenderer = renderer as SkinnedMeshRenderer;
            Matrix4x4 toRoot;

            if (skinnedRenderer != null)
            {
                var bakedMesh = new Mesh();
                // With useScale false the baked vertices exclude the renderer's scale, which is
                // why toRoot below rebuilds the renderer pose with a unit scale instead of using
                // its full matrix.
                skinnedRenderer.BakeMesh(bakedMesh, false);
                vertices = bakedMesh.vertices;
                normals = bakedMesh.normals;
                tangents = bakedMesh.tangents;
                // The baked mesh is only a temporary container, destroyed right after its arrays
                // are read.
                Object.DestroyImmediate(bakedMesh);

                var rendererTransform = renderer.transform;
                toRoot = srcRoot.worldToLocalMatrix
                         * Matrix4x4.TRS(rendererTransform.position, rendererTransform.rotation, Vector3.one);
            }
            else
            {
                vertices = sourceMesh.vertices;
                normals = sourceMesh.normals;
                tangents = sourceMesh.tangents;
                toRoot = srcRoot.worldToLocalMatrix * renderer.transform.localToWorldMatrix;
            }

            var inverse = toRoot.inverse;
            // Normals use the inverse transpose so they stay perpendicular to surfaces under
            // non-uniform scale; tangents lie in the surface and use toRoot directly.
            var normalMatrix = inverse.transpose;

            for (var i = 0; i < vertices.Length; i++)
                vertices[i] = toRoot.MultiplyPoint3x4(vertices[i]);

            for (var i = 0; i < normals.Length; i++)
            {
                normals[i] = normalMatrix.MultiplyVector(normals[i]).normalized;
            }

            for (var i = 0; i < tangents.Length; i++)
            {
                var tangent = toRoot.MultiplyVector(new Vector3(tangents[i].x, tangents[i].y, tangents[i].z)).normalized;
                // The w component is the handedness sign and is carried over unchanged.
                tangents[i] = new Vector4(tangent.x, tangent.y, tangent.z, tangents[i].w);
            }
        }

        /// <summary>
        /// Maps root-space positions into the bone's local space, matching vertices already
        /// expressed in root space; for srcRoot itself it yields identity.
        /// </summary>
        private static Matrix4x4 GetCurrentBindpose(Transform bone, Transform srcRoot)
        {
            return bone.worldToLocalMatrix * srcRoot.localToWorldMatrix;
        }

        /// <summary>
        /// Appends the path and its bindpose together, so both lists always have the same count; a
        /// duplicate path returns the existing index and ignores the new bindpose.
        /// </summary>
        private static int GetOrAddBone(string path, Matrix4x4 bindpose, List<string> bonePaths, List<Matrix4x4> bindposes)
        {
            var index = bonePaths.IndexOf(path);
            if (index >= 0) return index;

            bonePaths.Add(path);
            bindposes.Add(bindpose);
            return bonePaths.Count - 1;
        }

        /// <summary>
        /// Uses the nearest ancestor of the anchor whose path is already registered, otherwise
        /// registers or reuses the root entry "" with an identity bindpose.
        /// </summary>
        private static int RegisterFallbackBone(
            Transform anchor,
            Transform srcRoot,
            List<string> bonePaths,
            List<Matrix4x4> bindposes
        )
        {
            var existingBone = FindNearestExistingBone(anchor, srcRoot, bonePaths);
            if (existingBone == null)
            {
                return GetOrAddBone(
                    "",
                    Matrix4x4.identity,
                    bonePaths,
                    bindposes
                );
            }

            // FindNearestExistingBone only returns a transform whose path is in bonePaths, so this
            // lookup finds an index.
            return bonePaths.IndexOf(GetRelativePath(existingBone, srcRoot));
        }

        private static Transform FindNearestExistingBone(
            Transform candidate,
            Transform root,
            List<string> bonePaths
        )
        {
            // Stops at root without testing it, so the root is reached only through the ""
            // fallback.
            while (candidate != null)
            {
                if (candidate == root)
                    break;

                var path = GetRelativePath(candidate, root);
                if (bonePaths.Contains(path))
                    return candidate;

                candidate = candidate.parent;
            }

            return null;
        }

        /// <summary>
        /// Mathf.Repeat maps into [0, 1), so positive whole numbers would drop to 0; they are kept
        /// at 1 to leave edge UVs at the far side of the rect. Example: 1.0 gives 1, 1.25 gives
        /// 0.25, -0.25 gives 0.75, 0 gives 0.
        /// </summary>
        private static float WrapUV(float value)
        {
            var wrapped = Mathf.Repeat(value, 1f);
            return wrapped == 0f && value > 0f ? 1f : wrapped;
        }

        private static bool HasInvertibleMatrix(Transform bone)
        {
            return Mathf.Abs(bone.localToWorldMatrix.determinant) > MIN_BONE_MATRIX_DETERMINANT;
        }

        /// <summary>
        /// Joins names from just below root down to bone with "/". If root is never met while
        /// walking up, the path covers every ancestor up to the top of the hierarchy.
        /// </summary>
        private static string GetRelativePath(Transform bone, Transform root)
        {
            if (bone == root) return "";
            var path = new List<string>();
            var current = bone;
            while (current != null)
            {
                if (current == root)
                    break;
                path.Insert(0, current.name);
                current = current.parent;
            }
            return string.Join("/", path);
        }

        /// <summary>
        /// Drops influences whose bone did not map, whose index is out of range or whose weight is
        /// not positive, then rescales the rest to sum to 1. Example: weights 0.5, 0.3, 0.2, 0 with
        /// the second bone missing leave 0.5 and 0.2, total 0.7, giving about 0.714, 0, 0.286, 0.
        /// </summary>
        private static BoneWeight RemapBoneWeight(
            BoneWeight source,
            int[] boneRemap,
            Func<int> getFallbackBoneIndex
        )
        {
            Span<int> boneIndices = stackalloc int[MAX_BONE_INFLUENCES]
            {
                source.boneIndex0,
                source.boneIndex1,
                source.boneIndex2,
                source.boneIndex3
            };
            Span<float> weights = stackalloc float[MAX_BONE_INFLUENCES]
            {
                source.weight0,
                source.weight1,
                source.weight2,
                source.weight3
            };

            var totalWeight = 0f;
            for (var i = 0; i < MAX_BONE_INFLUENCES; i++)
            {
                var mappedIndex = boneIndices[i] >= 0 && boneIndices[i] < boneRemap.Length
                    ? boneRemap[boneIndices[i]]
                    : MISSING_BONE_INDEX;

                if (mappedIndex == MISSING_BONE_INDEX || weights[i] <= 0f)
                {
                    // Dropped slots point at bone 0 with zero weight, so they are valid indices
                    // that contribute nothing.
                    boneIndices[i] = 0;
                    weights[i] = 0f;
                    continue;
                }

                boneIndices[i] = mappedIndex;
                totalWeight += weights[i];
            }

            // When every influence was dropped the vertex is bound entirely to the fallback bone,
            // which may register that bone at this point.
            if (totalWeight <= 0f)
            {
                return new BoneWeight
                {
                    boneIndex0 = getFallbackBoneIndex(),
                    weight0 = 1f
                };
            }

            return new BoneWeight
            {
                boneIndex0 = boneIndices[0],
                boneIndex1 = boneIndices[1],
                boneIndex2 = boneIndices[2],
                boneIndex3 = boneIndices[3],
                weight0 = weights[0] / totalWeight,
                weight1 = weights[1] / totalWeight,
                weight2 = weights[2] / totalWeight,
                weight3 = weights[3] / totalWeight
            };
        }
    }
}
