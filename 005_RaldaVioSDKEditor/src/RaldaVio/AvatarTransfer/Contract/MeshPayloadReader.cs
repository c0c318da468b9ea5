/*
 * Decodes one binary mesh payload from a seekable stream into a CompactMeshDefinition and rejects
 * malformed data with VersionValidationException. Read checks the header magic and version, then
 * reads the sections in one fixed order: name, vertex count, index format, bounds, positions,
 * normals, tangents, colors, UV channels, sub-meshes, skin and blend shapes. It then expects the
 * footer magic and fails if any bytes remain. Every section goes through the same small readers:
 * counts are non-negative int32 values, flags are a byte of 0 or 1, and EnsureAvailable compares
 * each claimed size with the bytes left before anything is allocated or read. The vertex count
 * read early sizes most later arrays and bounds every index.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace RaldaVio.AvatarTransfer.Contract
{
    internal class MeshPayloadReader
    {
        /// <summary>
        /// Limit on a string's encoded length in bytes, not characters.
        /// </summary>
        private const int MaxStringLength = 0x1000;
        /// <summary>
        /// Exclusive upper bound for bone indices when the mesh has no bind poses to bound them.
        /// </summary>
        private const int MaxBoneIndexWithoutBindPoses = 65536;

        public CompactMeshDefinition Read(Stream stream)
        {
            // Float arrays are filled by copying raw stream bytes over their memory, which yields
            // the right values only on a little-endian machine.
            if (!BitConverter.IsLittleEndian)
            {
                throw new PlatformNotSupportedException(aa.ý.Ξ());
            }

            // EnsureAvailable and the trailing-bytes check both use Length and Position, which
            // only a seekable stream provides.
            if (!stream.CanSeek)
            {
                throw new ArgumentException(aa.ý.一(), aa.ý.业());
            }

            // leaveOpen is true, so disposing the reader leaves the stream open for the caller.
            using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                var mesh = new CompactMeshDefinition();

                ExpectMagic(reader, ArchiveFormat.HEADER_MAGIC, aa.ý.Ο());

                // One check covers both ushorts. Major version 0 or 1 is accepted, minor only 0;
                // these two checks are the only ones that pass true to VersionValidationException.
                EnsureAvailable(reader, 4, aa.ý.他());
                ushort majorVersion = reader.ReadUInt16();
                if (majorVersion > 1)
                {
                    throw new VersionValidationException(string.Format(aa.ý.自(), majorVersion, (ushort)1), true);
                }

                ushort minorVersion = reader.ReadUInt16();
                if (minorVersion != 0)
                {
                    throw new VersionValidationException(string.Format(aa.ý.ò(), minorVersion), true);
                }

                mesh.Name = ReadString(reader);
                mesh.VertexCount = ReadCount(reader, aa.ý.ê());
                mesh.IndexFormat = ReadIndexFormat(reader);
                mesh.BoundsCenter = ReadFloats(reader, 3, aa.ý.ц());
                mesh.BoundsExtents = ReadFloats(reader, 3, aa.ý.x());

                int vertexCount = mesh.VertexCount;

                // Positions are mandatory, so their flag must be 1, unlike the optional normals
                // and tangents that follow.
                if (!ReadFlag(reader, aa.ý.Ç()))
                {
                    throw new VersionValidationException(aa.ý.Η(), false);
                }

                // Counts are multiplied as long, so a vertex count near int.MaxValue cannot
                // overflow before EnsureAvailable rejects it. Example: 1000 vertices need 3000
                // floats, that is 12000 bytes.
                mesh.Positions = ReadFloats(reader, vertexCount * 3L, aa.ý.Ç());
                mesh.Normals = ReadOptionalFloats(reader, vertexCount * 3L, aa.ý.此());
                mesh.Tangents = ReadOptionalFloats(reader, vertexCount * 4L, aa.ý.G());

                // These calls follow the file layout; reordering them would misread every section
                // after the change.
                ReadColors(reader, mesh, vertexCount);
                ReadUvChannels(reader, mesh, vertexCount);
                ReadSubMeshes(reader, mesh, vertexCount);
                ReadSkin(reader, mesh, vertexCount);
                ReadBlendShapes(reader, mesh, vertexCount);

                ExpectMagic(reader, ArchiveFormat.FOOTER_MAGIC, aa.ý.D());

                // Bytes left after the footer magic are rejected, so a payload carrying extra data
                // does not pass.
                if (stream.Position != stream.Length)
                {
                    throw new VersionValidationException(aa.ý.Ι(), false);
                }

                return mesh;
            }
        }

        private void ReadColors(BinaryReader reader, CompactMeshDefinition mesh, int vertexCount)
        {
            // Only None, Color32 and Color are accepted; any other byte is rejected. Color32 takes
            // 4 bytes per vertex, Color takes 4 floats.
            byte kind = ReadByte(reader, aa.ý.γ());
            switch ((VertexColorType)kind)
            {
                case VertexColorType.None:
                    mesh.ColorKind = VertexColorType.None;
                    return;
                case VertexColorType.Color32:
                    mesh.ColorKind = VertexColorType.Color32;
                    mesh.Colors32 = ReadBytes(reader, vertexCount * 4L, aa.ý.K());
                    return;
                case VertexColorType.Color:
                    mesh.ColorKind = VertexColorType.Color;
                    mesh.Colors = ReadFloats(reader, vertexCount * 4L, aa.ý.K());
                    return;
                default:
                    throw new VersionValidationException(string.Format(aa.ý.さ(), kind), false);
            }
        }

        private void ReadUvChannels(BinaryReader reader, CompactMeshDefinition mesh, int vertexCount)
        {
            for (int channel = 0; channel < 8; channel++)
            {
                // A dimension of 0 skips the channel and leaves it untouched; 2 to 4 are read,
                // while 1 or anything above 4 is rejected. Example: dimension 2 with 100 vertices
                // reads 200 floats.
                int dimension = ReadByte(reader, string.Format(aa.ý.あ(), channel));
                if (dimension == 0)
                {
                    continue;
                }

                if (dimension < 2 || dimension > 4)
                {
                    throw new VersionValidationException(string.Format(aa.ý.ξ(), channel, dimension), false);
                }

                mesh.UvChannels[channel].Dimension = dimension;
                mesh.UvChannels[channel].Values = ReadFloats(reader, (long)vertexCount * dimension, string.Format(aa.ý.C(), channel));
            }
        }

        private void ReadSubMeshes(BinaryReader reader, CompactMeshDefinition mesh, int vertexCount)
        {
            int subMeshCount = ReadCount(reader, aa.ý.И());
            // Index width follows the header's index format: 2 bytes for UInt16, 4 otherwise.
            int indexSize = mesh.IndexFormat == IndexFormatType.UInt16 ? 2 : 4;
            for (int subMeshIndex = 0; subMeshIndex < subMeshCount; subMeshIndex++)
            {
                var subMesh = new CompactSubMeshDefinition();

                int topology = ReadByte(reader, aa.ý.ニ());
                // Accepts topology codes 0, 2, 3, 4 and 5; 1 and anything above 5 are rejected.
                if (topology > 5 || topology == 1)
                {
                    throw new VersionValidationException(string.Format(aa.ý.中(), subMeshIndex, topology), false);
                }

                subMesh.Topology = topology;

                EnsureAvailable(reader, 4, aa.ý.样());
                subMesh.BaseVertex = reader.ReadInt32();

                int indexCount = ReadCount(reader, aa.ý.ë());
                int indicesPerPrimitive = IndicesPerPrimitive(topology);
                // The index count must fill whole primitives. Example: topology 0 takes 3 per
                // primitive, so 7 indices are rejected because 7 % 3 = 1.
                if (indexCount % indicesPerPrimitive != 0)
                {
                    throw new VersionValidationException(string.Format(aa.ý.í(), subMeshIndex, indexCount, indicesPerPrimitive), false);
                }

                // One bounds check covers the whole index block, which lets the raw ReadUInt16 and
                // ReadInt32 calls below skip their own checks.
                EnsureAvailable(reader, (long)indexCount * indexSize, aa.ý.从());
                subMesh.Indices = new int[indexCount];
                for (int i = 0; i < indexCount; i++)
                {
                    int index = mesh.IndexFormat == IndexFormatType.UInt16 ? reader.ReadUInt16() : reader.ReadInt32();
                    // The sum is taken in long so index plus BaseVertex cannot overflow. Example:
                    // BaseVertex 10, index 5 and 12 vertices give 15, which is out of range. The
                    // stored index stays without BaseVertex.
                    long vertex = (long)index + subMesh.BaseVertex;
                    if (index < 0 || vertex < 0 || vertex >= vertexCount)
                    {
                        throw new VersionValidationException(string.Format(aa.ý.É(), subMeshIndex, vertex, vertexCount), false);
                    }

                    subMesh.Indices[i] = index;
                }

                mesh.SubMeshes.Add(subMesh);
            }
        }

        private void ReadSkin(BinaryReader reader, CompactMeshDefinition mesh, int vertexCount)
        {
            int bindPoseCount = ReadCount(reader, aa.ý.ウ());
            // Each bind pose is 16 floats; a count of 0 gives an empty array.
            mesh.BindPoses = ReadFloats(reader, bindPoseCount * 16L, aa.ý.т());
            // Without the weights flag the method returns before setting the bones-per-vertex and
            // weight arrays.
            if (!ReadFlag(reader, aa.ý.在()))
            {
                return;
            }

            mesh.BonesPerVertex = ReadBytes(reader, vertexCount, aa.ý.Ж());
            int weightCount = ReadCount(reader, aa.ý.ö());

            long totalBones = 0;
            byte[] bonesPerVertex = mesh.BonesPerVertex;
            for (int i = 0; i < bonesPerVertex.Length; i++)
            {
                totalBones += bonesPerVertex[i];
            }

            // The per-vertex bone counts must add up to the declared weight count. Example: counts
            // [2, 1, 3] need exactly 6 weights.
            if (totalBones != weightCount)
            {
                throw new VersionValidationException(string.Format(aa.ý.方(), weightCount, totalBones), false);
            }

            // Each weight is an int32 bone index plus a float, 8 bytes; checking the whole block
            // once lets the loop read without further checks.
            EnsureAvailable(reader, weightCount * 8L, aa.ý.在());
            mesh.BoneWeightIndices = new int[weightCount];
            mesh.BoneWeightValues = new float[weightCount];

            // With bind poses, bone indices must be below their count; without them, below 65536.
            int boneLimit = bindPoseCount > 0 ? bindPoseCount : MaxBoneIndexWithoutBindPoses;
            int weightIndex = 0;
            for (int vertex = 0; vertex < vertexCount; vertex++)
            {
                // Reset for each vertex, so the weights within one vertex must not increase: 0.7
                // then 0.3 passes, while 0.3 then 0.7 is rejected.
                float previousWeight = float.MaxValue;
                for (int bone = 0; bone < mesh.BonesPerVertex[vertex]; bone++)
                {
                    int boneIndex = reader.ReadInt32();
                    float weight = reader.ReadSingle();
                    if (boneIndex < 0 || boneIndex >= boneLimit)
                    {
                        throw new VersionValidationException(string.Format(aa.ý.的(), boneIndex, bindPoseCount), false);
                    }

                    // NaN, infinite and negative weights are rejected as well; nothing here
                    // requires a vertex's weights to sum to 1.
                    if (float.IsNaN(weight) || float.IsInfinity(weight) || weight < 0f || weight > previousWeight)
                    {
                        throw new VersionValidationException(string.Format(aa.ý.d(), vertex), false);
                    }

                    previousWeight = weight;
                    mesh.BoneWeightIndices[weightIndex] = boneIndex;
                    mesh.BoneWeightValues[weightIndex] = weight;
                    weightIndex++;
                }
            }
        }

        private void ReadBlendShapes(BinaryReader reader, CompactMeshDefinition mesh, int vertexCount)
        {
            int shapeCount = ReadCount(reader, aa.ý.Ü());
            for (int shapeIndex = 0; shapeIndex < shapeCount; shapeIndex++)
            {
                var shape = new CompactBlendShapeDefinition { Name = ReadString(reader) };

                int frameCount = ReadCount(reader, aa.ý.Р());
                // A blend shape must have at least one frame.
                if (frameCount == 0)
                {
                    throw new VersionValidationException(aa.ý.Ф() + shape.Name + aa.ý.去(), false);
                }

                // Frame weights must be finite and strictly increasing; starting from negative
                // infinity lets any finite first weight pass. Example: 0, 50, 100 passes, while 50
                // then 50 is rejected.
                float previousWeight = float.NegativeInfinity;
                for (int frameIndex = 0; frameIndex < frameCount; frameIndex++)
                {
                    EnsureAvailable(reader, 4, aa.ý.民());
                    float weight = reader.ReadSingle();
                    if (float.IsNaN(weight) || float.IsInfinity(weight) || weight <= previousWeight)
                    {
                        throw new VersionValidationException(aa.ý.Ф() + shape.Name + aa.ý.n(), false);
                    }

                    previousWeight = weight;
                    // Each frame holds position deltas of 3 floats per vertex, then optional
                    // normal and tangent deltas, each behind its own flag and sized at 3 floats
                    // per vertex.
                    shape.Frames.Add(new CompactBlendShapeFrame
                    {
                        Weight = weight,
                        DeltaVertices = ReadFloats(reader, vertexCount * 3L, aa.ý.Í() + shape.Name + aa.ý.化()),
                        DeltaNormals = ReadOptionalFloats(reader, vertexCount * 3L, aa.ý.Í() + shape.Name + aa.ý.平()),
                        DeltaTangents = ReadOptionalFloats(reader, vertexCount * 3L, aa.ý.Í() + shape.Name + aa.ý.ζ()),
                    });
                }

                mesh.BlendShapes.Add(shape);
            }
        }

        /// <summary>
        /// Indices per primitive by topology: 0 gives 3, 2 gives 4 and 3 gives 2; every other code,
        /// including 4 and 5, gives 1, so any count divides evenly.
        /// </summary>
        private int IndicesPerPrimitive(int topology)
        {
            switch (topology)
            {
                case 0:
                    return 3;
                case 1:
                    return 1;
                case 2:
                    return 4;
                case 3:
                    return 2;
            }

            return 1;
        }

        private IndexFormatType ReadIndexFormat(BinaryReader reader)
        {
            byte value = ReadByte(reader, aa.ý.с());
            // Only 0 and 1 pass; the byte is then cast directly to IndexFormatType.
            if (value > 1)
            {
                throw new VersionValidationException(string.Format(aa.ý.Ò(), value), false);
            }

            return (IndexFormatType)value;
        }

        private void ExpectMagic(BinaryReader reader, string magic, string name)
        {
            // Reads as many bytes as the magic has characters and compares them as ASCII text.
            byte[] bytes = ReadBytes(reader, magic.Length, name);
            if (Encoding.ASCII.GetString(bytes) != magic)
            {
                throw new VersionValidationException(aa.ý.아() + name + aa.ý.了(), false);
            }
        }

        private string ReadString(BinaryReader reader)
        {
            int length = ReadCount(reader, aa.ý.ち());
            // The length counts UTF-8 bytes and is checked before they are read; a length of 0
            // gives an empty string.
            if (length > MaxStringLength)
            {
                throw new VersionValidationException(string.Format(aa.ý.我(), MaxStringLength), false);
            }

            return Encoding.UTF8.GetString(ReadBytes(reader, length, aa.ý.些()));
        }

        private bool ReadFlag(BinaryReader reader, string name)
        {
            byte value = ReadByte(reader, name + aa.ý.其());
            // Any byte other than 0 or 1 is rejected rather than read as true.
            if (value > 1)
            {
                throw new VersionValidationException(string.Format(aa.ý.多(), name, value), false);
            }

            return value == 1;
        }

        private byte ReadByte(BinaryReader reader, string name)
        {
            EnsureAvailable(reader, 1, name);
            return reader.ReadByte();
        }

        private int ReadCount(BinaryReader reader, string name)
        {
            EnsureAvailable(reader, 4, name);
            int count = reader.ReadInt32();
            // Counts are int32 in the file; negatives are rejected here so callers can size arrays
            // and loops with them.
            if (count < 0)
            {
                throw new VersionValidationException(string.Format(aa.ý.φ(), name, count), false);
            }

            return count;
        }

        private float[] ReadOptionalFloats(BinaryReader reader, long count, string name)
        {
            return ReadFlag(reader, name) ? ReadFloats(reader, count, name) : null;
        }

        private float[] ReadFloats(BinaryReader reader, long count, string name)
        {
            // count * 4 is computed in long, and EnsureAvailable rejects it if it exceeds the
            // bytes left or int.MaxValue, before the array is allocated.
            EnsureAvailable(reader, count * 4, name);

            var values = new float[count];
            // Reads straight into the float array's memory, reinterpreted as bytes, with no
            // per-value conversion.
            ReadExactly(reader.BaseStream, MemoryMarshal.AsBytes(values.AsSpan()), name);
            return values;
        }

        private byte[] ReadBytes(BinaryReader reader, long count, string name)
        {
            EnsureAvailable(reader, count, name);

            var bytes = new byte[count];
            ReadExactly(reader.BaseStream, bytes.AsSpan(), name);
            return bytes;
        }

        private void EnsureAvailable(BinaryReader reader, long count, string name)
        {
            long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
            // A negative count, one larger than the bytes remaining, or one above int.MaxValue
            // fails here, so a bad size cannot lead to a huge allocation.
            if (count < 0 || count > remaining || count > int.MaxValue)
            {
                throw new VersionValidationException(aa.ý.Ν() + name + aa.ý.ч(), false);
            }
        }

        private void ReadExactly(Stream stream, Span<byte> buffer, string name)
        {
            while (buffer.Length > 0)
            {
                // Stream.Read may return fewer bytes than requested, so the loop keeps filling the
                // rest of the span; 0 means the stream ended early.
                int read = stream.Read(buffer);
                if (read <= 0)
                {
                    throw new VersionValidationException(aa.ý.过() + name + aa.ý.学(), false);
                }
                buffer = buffer.Slice(read);
            }
        }
    }
}
