/*
 * Converts a Unity Mesh into a CompactMeshDefinition made of flat float, int and byte arrays, and
 * rebuilds a new Mesh from one. ToPayload reads positions, optional normals and tangents, colors,
 * up to eight UV channels, submeshes, bind poses, bone weights and blend shapes, writing each
 * vector's components one after another. ToMesh reads the same fields back with matching layouts:
 * three floats per Vector3, four per tangent or color, sixteen per bind pose, and Dimension floats
 * per UV vertex. Optional data is marked by a null array, a ColorKind of None, or a UV Dimension
 * outside 2 to 4, and ToMesh skips those parts.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace RaldaVio.AvatarTransfer.Contract
{
    internal class MeshPayloadConverter
    {
        private const int Vector3Components = 3;
        private const int Vector4Components = 4;
        /// <summary>
        /// Each bind pose is stored as 16 floats in the order of Matrix4x4's single-index indexer.
        /// Writing and reading use the same indexer, so every element returns to its own place.
        /// </summary>
        private const int MatrixComponents = 16;
        private const int Vector2Components = 2;
        private const int ColorComponents = 4;

        public CompactMeshDefinition ToPayload(Mesh avatarMeshComponent)
        {
            var vertexCount = avatarMeshComponent.vertexCount;

            // The vectors list holds positions and then normals. The tangents list is later passed
            // to TransferUVChannels as its scratch buffer. Each Get call replaces the list's
            // contents, so no values from an earlier call remain.
            var vectors = new System.Collections.Generic.List<Vector3>(vertexCount);
            var tangents = new System.Collections.Generic.List<Vector4>(vertexCount);

            // Any index format other than UInt16 is recorded as UInt32. The bounds are stored as
            // center and extents, which are half sizes; ToMesh doubles the extents to rebuild
            // them.
            var data = new CompactMeshDefinition
            {
                Name = avatarMeshComponent.name,
                VertexCount = vertexCount,
                IndexFormat = avatarMeshComponent.indexFormat == IndexFormat.UInt16 ? IndexFormatType.UInt16 : IndexFormatType.UInt32,
                BoundsCenter = VectorToFloatArray(avatarMeshComponent.bounds.center),
                BoundsExtents = VectorToFloatArray(avatarMeshComponent.bounds.extents),
            };

            avatarMeshComponent.GetVertices(vectors);
            data.Positions = ListVector3ToFloatArray(vectors);

            // Normals and tangents are read only when the mesh has them. Otherwise the payload
            // fields stay null, and ToMesh uses that null to skip them.
            if (avatarMeshComponent.HasVertexAttribute(VertexAttribute.Normal))
            {
                avatarMeshComponent.GetNormals(vectors);
                data.Normals = ListVector3ToFloatArray(vectors);
            }

            if (avatarMeshComponent.HasVertexAttribute(VertexAttribute.Tangent))
            {
                avatarMeshComponent.GetTangents(tangents);
                data.Tangents = ListVector4ToFloatArray(tangents, 4);
            }

            // Reusing tangents as the UV buffer is only harmless because the tangent values were
            // already copied into data.Tangents above.
            WriteColors(avatarMeshComponent, data);
            TransferUVChannels(avatarMeshComponent, data, tangents);
            SubMeshes(avatarMeshComponent, data);
            BoneWeights(avatarMeshComponent, data);
            BlendShapes(avatarMeshComponent, data);

            return data;
        }

        public Mesh ToMesh(CompactMeshDefinition data)
        {
            // The index format is set in the initializer, before ApplySubMeshes assigns any
            // indices. This lets 32-bit indices above 65535 fit.
            var mesh = new Mesh
            {
                name = data.Name,
                indexFormat = data.IndexFormat == IndexFormatType.UInt32 ? IndexFormat.UInt32 : IndexFormat.UInt16,
            };

            mesh.SetVertices(FloatArrayToListVector3(data.Positions));

            if (data.Normals != null)
            {
                mesh.SetNormals(FloatArrayToListVector3(data.Normals));
            }

            if (data.Tangents != null)
            {
                mesh.SetTangents(FloatArrayToListVector4(data.Tangents));
            }

            ApplyColors(mesh, data);
            TransferUVChannels(mesh, data);
            ApplySubMeshes(mesh, data);
            ApplyBoneWeights(mesh, data);
            ApplyBlendShapes(mesh, data);

            // Bounds takes a full size, so the stored extents are doubled. For example, center
            // (0,1,0) with extents (0.5,1,0.5) gives size (1,2,1). The bounds are assigned after
            // all geometry, so the stored values are the ones left on the mesh.
            mesh.bounds = new Bounds(FloatArrayToVector3(data.BoundsCenter, 0), FloatArrayToVector3(data.BoundsExtents, 0) * 2f);
            return mesh;
        }

        private System.Collections.Generic.List<Vector3> FloatArrayToListVector3(float[] array)
        {
            return new System.Collections.Generic.List<Vector3>(ToVector3Array(array));
        }

        private Vector3[] ToVector3Array(float[] array)
        {
            // Integer division drops any trailing partial vector. For example, 7 floats give 2
            // vectors from indices 0–5, and index 6 is ignored.
            var result = new Vector3[array.Length / 3];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = FloatArrayToVector3(array, i * 3);
            }
            return result;
        }

        /// <summary>
        /// This is the inverse of ToVector3Array: vector i fills indices 3i, 3i+1 and 3i+2, so two
        /// vectors make a 6-float array. The parameter is IReadOnlyList, so BlendShapes can pass
        /// its Vector3 arrays directly.
        /// </summary>
        private float[] ListVector3ToFloatArray(System.Collections.Generic.IReadOnlyList<Vector3> list)
        {
            var array = new float[list.Count * 3];
            for (int i = 0; i < list.Count; i++)
            {
                array[i * 3] = list[i].x;
                array[i * 3 + 1] = list[i].y;
                array[i * 3 + 2] = list[i].z;
            }
            return array;
        }

        private Vector3 FloatArrayToVector3(float[] array, int i)
        {
            return new Vector3(array[i], array[i + 1], array[i + 2]);
        }

        private float[] VectorToFloatArray(Vector3 vector)
        {
            return new float[] { vector.x, vector.y, vector.z };
        }

        /// <summary>
        /// Keeps only the first dimension components of each Vector4, read through its component
        /// indexer. For example, with dimension 2, (0.5, 0.25, 0, 0) becomes 0.5, 0.25. Callers
        /// pass 4 for tangents and 2 to 4 for UVs.
        /// </summary>
        private float[] ListVector4ToFloatArray(System.Collections.Generic.List<Vector4> list, int dimension)
        {
            var array = new float[list.Count * dimension];
            for (int i = 0; i < list.Count; i++)
            {
                for (int c = 0; c < dimension; c++)
                {
                    array[i * dimension + c] = list[i][c];
                }
            }
            return array;
        }

        /// <summary>
        /// Reads four floats per vector, matching the layout used when tangents and 4-component UVs
        /// are written.
        /// </summary>
        private System.Collections.Generic.List<Vector4> FloatArrayToListVector4(float[] array)
        {
            var list = new System.Collections.Generic.List<Vector4>(array.Length / 4);
            for (int i = 0; i < array.Length; i += 4)
            {
                list.Add(new Vector4(array[i], array[i + 1], array[i + 2], array[i + 3]));
            }
            return list;
        }

        /// <summary>
        /// Colors stored in the 8-bit UNorm format are kept as Color32 bytes. Any other color
        /// format is read as float Color values. ColorKind records which array was filled, so
        /// ApplyColors reads the matching one.
        /// </summary>
        private static void WriteColors(Mesh source, CompactMeshDefinition target)
        {
            if (!source.HasVertexAttribute(VertexAttribute.Color))
            {
                target.ColorKind = VertexColorType.None;
                return;
            }

            if (source.GetVertexAttributeFormat(VertexAttribute.Color) == VertexAttributeFormat.UNorm8)
            {
                var colors32 = new System.Collections.Generic.List<Color32>(source.vertexCount);
                source.GetColors(colors32);
                target.ColorKind = VertexColorType.Color32;
                target.Colors32 = new byte[colors32.Count * 4];
                for (var i = 0; i < colors32.Count; i++)
                {
                    target.Colors32[i * 4] = colors32[i].r;
                    target.Colors32[i * 4 + 1] = colors32[i].g;
                    target.Colors32[i * 4 + 2] = colors32[i].b;
                    target.Colors32[i * 4 + 3] = colors32[i].a;
                }
                return;
            }

            var colors = new System.Collections.Generic.List<Color>(source.vertexCount);
            source.GetColors(colors);
            target.ColorKind = VertexColorType.Color;
            target.Colors = new float[colors.Count * 4];
            for (var i = 0; i < colors.Count; i++)
            {
                target.Colors[i * 4] = colors[i].r;
                target.Colors[i * 4 + 1] = colors[i].g;
                target.Colors[i * 4 + 2] = colors[i].b;
                target.Colors[i * 4 + 3] = colors[i].a;
            }
        }

        /// <summary>
        /// Indices are read with applyBaseVertex false, so they stay relative and BaseVertex is
        /// stored beside them. ApplySubMeshes passes both back the same way. Topology is stored as
        /// the int value of MeshTopology.
        /// </summary>
        private static void SubMeshes(Mesh source, CompactMeshDefinition target)
        {
            for (var i = 0; i < source.subMeshCount; i++)
            {
                target.SubMeshes.Add(new CompactSubMeshDefinition
                {
                    Topology = (int)source.GetTopology(i),
                    BaseVertex = (int)source.GetBaseVertex(i),
                    Indices = source.GetIndices(i, false),
                });
            }
        }

        private static void ApplySubMeshes(Mesh mesh, CompactMeshDefinition data)
        {
            // subMeshCount is set first so that every index i passed to SetIndices refers to an
            // existing submesh. calculateBounds is false because ToMesh assigns the bounds at its
            // end.
            mesh.subMeshCount = data.SubMeshes.Count;
            for (var i = 0; i < data.SubMeshes.Count; i++)
            {
                var sub = data.SubMeshes[i];
                mesh.SetIndices(sub.Indices, (MeshTopology)sub.Topology, i, false, sub.BaseVertex);
            }
        }

        private static void BoneWeights(Mesh source, CompactMeshDefinition target)
        {
            // Bind poses are written even when the mesh has no per-vertex weights.
            var poses = source.bindposes;
            target.BindPoses = new float[poses.Length * MatrixComponents];
            for (var i = 0; i < poses.Length; i++)
            {
                for (var j = 0; j < MatrixComponents; j++)
                {
                    target.BindPoses[i * MatrixComponents + j] = poses[i][j];
                }
            }

            // An empty bones-per-vertex array leaves the payload's bone weight arrays unset.
            // Otherwise BonesPerVertex holds one count per vertex, and the weights are flat in
            // vertex order. For example, counts 2 and 1 give three weights: the first two for
            // vertex 0 and the third for vertex 1. Bone indices and weights go into two parallel
            // arrays of the same length.
            var bonesPerVertex = source.GetBonesPerVertex();
            if (bonesPerVertex.Length == 0)
            {
                return;
            }

            var boneWeights = source.GetAllBoneWeights();
            target.BonesPerVertex = bonesPerVertex.ToArray();
            target.BoneWeightIndices = new int[boneWeights.Length];
            target.BoneWeightValues = new float[boneWeights.Length];
            for (var i = 0; i < boneWeights.Length; i++)
            {
                target.BoneWeightIndices[i] = boneWeights[i].boneIndex;
                target.BoneWeightValues[i] = boneWeights[i].weight;
            }
        }

        private void ApplyBoneWeights(Mesh mesh, CompactMeshDefinition data)
        {
            var bindPoses = new Matrix4x4[data.BindPoseCount];
            for (var i = 0; i < bindPoses.Length; i++)
            {
                var matrix = new Matrix4x4();
                for (var j = 0; j < MatrixComponents; j++)
                {
                    matrix[j] = data.BindPoses[i * MatrixComponents + j];
                }
                bindPoses[i] = matrix;
            }
            mesh.bindposes = bindPoses;

            // Bind poses are assigned before this check, so a mesh with poses but no weights still
            // gets its poses back.
            if (!data.HasBoneWeights)
            {
                return;
            }

            var boneWeights = new BoneWeight1[data.BoneWeightIndices.Length];
            for (var i = 0; i < boneWeights.Length; i++)
            {
                boneWeights[i] = new BoneWeight1 { boneIndex = data.BoneWeightIndices[i], weight = data.BoneWeightValues[i] };
            }

            // SetBoneWeights takes NativeArrays. These use Temp allocations, and the using blocks
            // dispose them right after the call.
            using (var bonesPerVertex = new Unity.Collections.NativeArray<byte>(data.BonesPerVertex, Unity.Collections.Allocator.Temp))
            using (var weights = new Unity.Collections.NativeArray<BoneWeight1>(boneWeights, Unity.Collections.Allocator.Temp))
            {
                mesh.SetBoneWeights(bonesPerVertex, weights);
            }
        }

        /// <summary>
        /// Checks TexCoord0 through TexCoord7 by offsetting the enum value. A channel the mesh
        /// lacks leaves target.UvChannels[i] as it was. The dimension is clamped to 2–4, so a
        /// 1-component channel is stored with 2 floats per vertex.
        /// </summary>
        private void TransferUVChannels(Mesh source, CompactMeshDefinition target, System.Collections.Generic.List<Vector4> uv)
        {
            for (var i = 0; i < 8; i++)
            {
                var attribute = VertexAttribute.TexCoord0 + i;
                if (!source.HasVertexAttribute(attribute))
                {
                    continue;
                }

                var dim = Mathf.Clamp(source.GetVertexAttributeDimension(attribute), 2, 4);
                source.GetUVs(i, uv);
                target.UvChannels[i].Dimension = dim;
                target.UvChannels[i].Values = ListVector4ToFloatArray(uv, dim);
            }
        }

        /// <summary>
        /// Adds each frame under its shape's name in stored order. Normal and tangent deltas that
        /// ToPayload found all zero arrive as null and are passed to AddBlendShapeFrame as null.
        /// </summary>
        private void ApplyBlendShapes(Mesh mesh, CompactMeshDefinition data)
        {
            foreach (var shape in data.BlendShapes)
            {
                foreach (var frame in shape.Frames)
                {
                    mesh.AddBlendShapeFrame(shape.Name, frame.Weight, ToVector3Array(frame.DeltaVertices), frame.DeltaNormals != null ? ToVector3Array(frame.DeltaNormals) : null, frame.DeltaTangents != null ? ToVector3Array(frame.DeltaTangents) : null);
                }
            }
        }

        /// <summary>
        /// Reads exactly VertexCount colors of four components each. The stored array must
        /// therefore hold at least VertexCount * 4 entries.
        /// </summary>
        private void ApplyColors(Mesh target, CompactMeshDefinition source)
        {
            if (source.ColorKind == VertexColorType.None)
            {
                return;
            }

            if (source.ColorKind == VertexColorType.Color32)
            {
                var colors32 = new System.Collections.Generic.List<Color32>(source.VertexCount);
                for (var i = 0; i < source.VertexCount; i++)
                {
                    colors32.Add(new Color32(source.Colors32[i * 4], source.Colors32[i * 4 + 1], source.Colors32[i * 4 + 2], source.Colors32[i * 4 + 3]));
                }
                target.SetColors(colors32);
                return;
            }

            var colors = new System.Collections.Generic.List<Color>(source.VertexCount);
            for (var i = 0; i < source.VertexCount; i++)
            {
                colors.Add(new Color(source.Colors[i * 4], source.Colors[i * 4 + 1], source.Colors[i * 4 + 2], source.Colors[i * 4 + 3]));
            }
            target.SetColors(colors);
        }

        private void TransferUVChannels(Mesh target, CompactMeshDefinition source)
        {
            for (var i = 0; i < 8; i++)
            {
                var channel = source.UvChannels[i];
                var dim = channel.Dimension;

                // Any Dimension other than 2, 3 or 4, such as that of a channel ToPayload never
                // filled, matches no case, so that channel is not set. The 2-component case builds
                // VertexCount vectors inline. The 3- and 4-component cases take their count from
                // the array length instead.
                switch (dim)
                {
                    case 2:
                        var uv2 = new System.Collections.Generic.List<Vector2>(source.VertexCount);
                        for (var v = 0; v < source.VertexCount; v++)
                        {
                            uv2.Add(new Vector2(channel.Values[v * 2], channel.Values[v * 2 + 1]));
                        }
                        target.SetUVs(i, uv2);
                        break;
                    case 3:
                        target.SetUVs(i, FloatArrayToListVector3(channel.Values));
                        break;
                    case 4:
                        target.SetUVs(i, FloatArrayToListVector4(channel.Values));
                        break;
                }
            }
        }

        /// <summary>
        /// The three delta buffers are allocated once, with vertexCount entries each, and reused
        /// for every frame. GetBlendShapeFrameVertices overwrites them, and each one is copied into
        /// a new float array before the next frame is read.
        /// </summary>
        private void BlendShapes(Mesh source, CompactMeshDefinition target)
        {
            var vertexCount = source.vertexCount;
            var deltaVertices = new Vector3[vertexCount];
            var deltaNormals = new Vector3[vertexCount];
            var deltaTangents = new Vector3[vertexCount];

            for (var i = 0; i < source.blendShapeCount; i++)
            {
                var shape = new CompactBlendShapeDefinition { Name = source.GetBlendShapeName(i) };
                for (var j = 0; j < source.GetBlendShapeFrameCount(i); j++)
                {
                    source.GetBlendShapeFrameVertices(i, j, deltaVertices, deltaNormals, deltaTangents);
                    // Vertex deltas are always stored. Normal and tangent deltas that are zero for
                    // every vertex are stored as null instead.
                    shape.Frames.Add(new CompactBlendShapeFrame
                    {
                        Weight = source.GetBlendShapeFrameWeight(i, j),
                        DeltaVertices = ListVector3ToFloatArray(deltaVertices),
                        DeltaNormals = IsAllZero(deltaNormals) ? null : ListVector3ToFloatArray(deltaNormals),
                        DeltaTangents = IsAllZero(deltaTangents) ? null : ListVector3ToFloatArray(deltaTangents),
                    });
                }
                target.BlendShapes.Add(shape);
            }
        }

        /// <summary>
        /// Returns true for an empty array, so a mesh with no vertices stores null normal and
        /// tangent deltas.
        /// </summary>
        private bool IsAllZero(Vector3[] vector3s)
        {
            foreach (var v in vector3s)
            {
                if (v.x != 0 || v.y != 0 || v.z != 0)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
