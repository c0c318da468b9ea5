/*
 * Compares two decoded CompactMeshDefinition values and returns a message for the first difference
 * found, or null when there is none. Compare and CompareVariant1 check the header fields first,
 * then chain the per-field checks with ??, so each helper returns null to let the chain continue
 * and a string to stop it. The typed compare overloads for float, byte and int arrays all begin
 * with the nullable-length overload, then walk the elements in order. Colors, UV channels,
 * sub-meshes and blend shapes each get a helper that loops over their parts with those same
 * overloads.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace RaldaVio.AvatarTransfer.Contract
{
	internal class MeshPayloadComparer
	{
		/// <summary>
		/// A public tolerance value; both entry points default epsilon to 0, so any tolerance must
		/// be passed in by the caller.
		/// </summary>
		public const float Epsilon = 1e-06f;

		/// <summary>Возвращает краткое описание отличий составленных объектов</summary>
		public string Compare(CompactMeshDefinition my, CompactMeshDefinition other, float epsilon = 0)
		{
			if (my.Name != other.Name)
				return aa.ý.后() + my.Name + aa.ý.Ρ() + other.Name + aa.ý.手();

			if (my.VertexCount != other.VertexCount)
				return string.Format(aa.ý.え(), my.VertexCount, other.VertexCount);

			if (my.IndexFormat != other.IndexFormat)
				return string.Format(aa.ý.ь(), my.IndexFormat, other.IndexFormat);

			// Only BoneWeightValues receives the caller's epsilon; every other float array,
			// including colors, UVs and blend shape deltas, is compared with epsilon 0, that is
			// bit for bit.
			return
				compare(my.BoundsCenter, other.BoundsCenter, aa.ý.ц(), 0) ??
				compare(my.BoundsExtents, other.BoundsExtents, aa.ý.x(), 0) ??
				compare(my.Positions, other.Positions, aa.ý.Ç(), 0) ??
				compare(my.Normals, other.Normals, aa.ý.此(), 0) ??
				compare(my.Tangents, other.Tangents, aa.ý.G(), 0) ??
				compareColors(my, other) ??
				compareUvChannels(my, other) ??
				compareSubMeshes(my, other) ??
				compare(my.BindPoses, other.BindPoses, aa.ý.т(), 0) ??
				compare(my.BonesPerVertex, other.BonesPerVertex, aa.ý.Ж()) ??
				compare(my.BoneWeightIndices, other.BoneWeightIndices, aa.ý.下()) ??
				compare(my.BoneWeightValues, other.BoneWeightValues, aa.ý.に(), epsilon) ??
				compareBlendShapes(my, other);
		}

		public string CompareVariant1(CompactMeshDefinition my, CompactMeshDefinition other, float epsilon = 0)
		{
			if (my.Name != other.Name)
				return aa.ý.国() + my.Name + aa.ý.λ() + other.Name + aa.ý.テ();

			if (my.VertexCount != other.VertexCount)
				return String.Format(aa.ý.p(), my.VertexCount, other.VertexCount);

			if (my.IndexFormat != other.IndexFormat)
				return String.Format(aa.ý.た(), my.IndexFormat, other.IndexFormat);

			return
				compare(my.BoundsCenter, other.BoundsCenter, aa.ý.н(), 0) ??
				compare(my.BoundsExtents, other.BoundsExtents, aa.ý.é(), 0) ??
				compare(my.Positions, other.Positions, aa.ý.物(), -7888f) ??
				compare(my.Normals, other.Normals, aa.ý.А(), -400f) ??
				compare(my.Tangents, other.Tangents, aa.ý.合(), 0) ??
				compareColors(my, other) ??
				compareUvChannels(my, other) ??
				compareSubMeshes(my, other) ??
				compare(my.BindPoses, other.BindPoses, aa.ý.Ч(), 0) ??
				compare(my.BonesPerVertex, other.BonesPerVertex, aa.ý.实()) ??
				compare(my.BoneWeightIndices, other.BoneWeightIndices, aa.ý.가()) ??
				compare(my.BoneWeightValues, other.BoneWeightValues, aa.ý.è(), epsilon) ??
				compareBlendShapes(my, other);
		}

		string compareColors(CompactMeshDefinition my, CompactMeshDefinition other)
		{
			if (my.ColorKind != other.ColorKind)
				return string.Format(aa.ý.ã(), my.ColorKind, other.ColorKind);

			return
				compare(my.Colors32, other.Colors32, aa.ý.i()) ??
				compare(my.Colors, other.Colors, aa.ý.i(), 0);
		}

		string compareUvChannels(CompactMeshDefinition my, CompactMeshDefinition other)
		{
			// Fixed at 8 channels, the same count the reader loops over, so UvChannels must hold
			// at least 8 entries on both sides. Dimension is checked before Values so a layout
			// mismatch is reported as such.
			for (var i = 0; i < 8; i++)
			{
				var left = my.UvChannels[i];
				var right = other.UvChannels[i];

				if (left.Dimension != right.Dimension)
					return string.Format(aa.ý.м(), i, left.Dimension, right.Dimension);

				var result = compare(left.Values, right.Values, string.Format(aa.ý.C(), i), 0);
				if (result != null)
					return result;
			}

			return null;
		}

		string compareSubMeshes(CompactMeshDefinition my, CompactMeshDefinition other)
		{
			if (my.SubMeshes.Count != other.SubMeshes.Count)
				return string.Format(aa.ý.à(), my.SubMeshes.Count, other.SubMeshes.Count);

			for (var i = 0; i < my.SubMeshes.Count; i++)
			{
				var left = my.SubMeshes[i];
				var right = other.SubMeshes[i];

				// Topology and BaseVertex are checked before the indices, and indices are compared
				// as stored, so the same triangles with a different BaseVertex still count as
				// different.
				if (left.Topology != right.Topology)
					return string.Format(aa.ý.都(), i);

				if (left.BaseVertex != right.BaseVertex)
					return string.Format(aa.ý.都(), i);

				var error = compare(left.Indices, right.Indices, string.Format(aa.ý.К(), i));
				if (error != null)
					return error;
			}

			return null;
		}

		string compareBlendShapes(CompactMeshDefinition my, CompactMeshDefinition other)
		{
			if (my.BlendShapes.Count != other.BlendShapes.Count)
				return string.Format(aa.ý.Я(), my.BlendShapes.Count, other.BlendShapes.Count);

			for (var i = 0; i < my.BlendShapes.Count; i++)
			{
				var left = my.BlendShapes[i];
				var right = other.BlendShapes[i];

				// Shapes are matched by position, not by name, so the same shapes in another order
				// are reported at the first index where names differ.
				if (left.Name != right.Name)
					return string.Format(aa.ý.È(), i, left.Name);

				if (left.Frames.Count != right.Frames.Count)
					return string.Format(aa.ý.È(), i, left.Name);

				for (var frame = 0; frame < left.Frames.Count; frame++)
				{
					var leftFrame = left.Frames[frame];
					var rightFrame = right.Frames[frame];
					var prefix = string.Format(aa.ý.应(), left.Name, frame);

					var error =
						compare(new[] { leftFrame.Weight }, new[] { rightFrame.Weight }, prefix + aa.ý.ク(), 0) ??
						compare(leftFrame.DeltaVertices, rightFrame.DeltaVertices, prefix + aa.ý.Π(), 0) ??
						compare(leftFrame.DeltaNormals, rightFrame.DeltaNormals, prefix + aa.ý.ù(), 0) ??
						compare(leftFrame.DeltaTangents, rightFrame.DeltaTangents, prefix + aa.ý.ι(), 0);
					if (error != null)
						return error;
				}
			}

			return null;
		}

		string compare(float[] my, float[] other, string tag, float epsilon = 0)
		{
			// Lengths go through the int? overload: two nulls count as equal and one null against
			// an array as a difference. A null pair then returns before the loop, so other is
			// never indexed while null.
			var error = compare(my?.Length, other?.Length, tag);
			if (error != null)
				return error;

			if (my == null)
				return null;

			for (var i = 0; i < my.Length; i++)
			{
				// Equality is by bit pattern, so a NaN matches an identical NaN, while 0.0 and
				// -0.0 differ unless epsilon is positive. Example: with epsilon 1e-6, 1.0 and
				// 1.0000005 differ in bits, but the absolute difference is at most 1e-6, so they
				// match.
				var isEqual = BitConverter.SingleToInt32Bits(my[i]) == BitConverter.SingleToInt32Bits(other[i]);
				var isTooEqual = epsilon > 0 && Math.Abs(my[i] - other[i]) <= epsilon;
				if (!isEqual && !isTooEqual)
					return string.Format(aa.ý.і(), tag, i, my[i], other[i]);
			}

			return null;
		}

		string compare(byte[] my, byte[] other, string tag)
		{
			var error = compare(my?.Length, other?.Length, tag);
			if (error != null)
				return error;

			if (my == null)
				return null;

			for (var i = 0; i < my.Length; i++)
			{
				if (my[i] != other[i])
					return string.Format(aa.ý.日(), tag, i, my[i], other[i]);
			}

			return null;
		}

		string compare(int[] my, int[] other, string tag)
		{
			var error = compare(my?.Length, other?.Length, tag);
			if (error != null)
				return error;

			if (my == null)
				return null;

			for (var i = 0; i < my.Length; i++)
			{
				if (my[i] != other[i])
					return string.Format(aa.ý.日(), tag, i, my[i], other[i]);
			}

			return null;
		}

		string compare(int? my, int? other, string tag)
		{
			// Nullable equality holds when both sides are null or both hold the same value; a null
			// side is printed with a placeholder text.
			if (my == other)
				return null;

			return tag + aa.ý.Õ() + (my?.ToString() ?? aa.ý.们()) + aa.ý.事() + (other?.ToString() ?? aa.ý.们()) + aa.ý.オ();
		}
	}
}
