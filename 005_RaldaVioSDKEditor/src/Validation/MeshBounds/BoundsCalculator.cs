/*
 * Measures axis-aligned boxes against size limits, a reference box, each other or a point, and
 * merges boxes, skipping any missing one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    internal class BoundsCalculator
    {
        public float GetOverflow(Bounds? box, Vector3 maxSize)
        {
            if (!box.HasValue)
                return 0;

            var size = box.Value.size;
            // Sums only the per-axis excess: size (3,1,2) against limit (2,2,2) gives 1+0+0 = 1.
            return Mathf.Max(0, size.x - maxSize.x) + Mathf.Max(0, size.y - maxSize.y) + Mathf.Max(0, size.z - maxSize.z);
        }

        public float GetReachPast(Bounds box, Bounds reference)
        {
            // Per axis, takes the larger of how far box passes reference's max or falls below its
            // min; the worst axis wins, floored at 0.
            var past = Vector3.Max(box.max - reference.max, reference.min - box.min);
            return Mathf.Max(0, Mathf.Max(past.x, Mathf.Max(past.y, past.z)));
        }

        public float GetGap(Bounds first, Bounds second)
        {
            // Axes where the boxes overlap give 0, so a gap of (3,4,0) yields distance 5, and
            // overlapping boxes yield 0.
            var gap = Vector3.Max(Vector3.zero, Vector3.Max(second.min - first.max, first.min - second.max));
            return gap.magnitude;
        }

        public Bounds? Combine(Bounds? first, Bounds? second)
        {
            if (!first.HasValue)
                return second;

            if (!second.HasValue)
                return first;

            var combined = first.Value;
            combined.Encapsulate(second.Value);
            return combined;
        }

        public Bounds? Combine(IEnumerable<Bounds> boxes)
        {
            Bounds? combined = null;

            foreach (var box in boxes)
            {
                // The first box seeds the result, so encapsulating it again changes nothing; empty
                // input stays null.
                var combinedBounds = combined ?? box;

                combinedBounds.Encapsulate(box);
                combined = combinedBounds;
            }

            return combined;
        }

        public float GetFarthestDistance(Bounds box, Vector3 point)
        {
            var distances = box.center - point;
            var extents = box.extents;

            // Offset to the corner farthest from point on each axis.
            var corner = new Vector3(
                Mathf.Abs(distances.x) + extents.x,
                Mathf.Abs(distances.y) + extents.y,
                Mathf.Abs(distances.z) + extents.z);
            return corner.magnitude;
        }
    }
}
