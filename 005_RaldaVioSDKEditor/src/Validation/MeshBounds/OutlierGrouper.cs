/*
 * Groups outlier renderers under shared ancestor transforms so they can be reported together. The
 * constructor indexes every ancestor of each renderer below the root. Group then climbs from each
 * outlier toward the scope root and picks the ancestor covering the most renderers. The climb
 * stops at a node that holds a core renderer. In compact mode it also stops at a node whose
 * combined bounds exceed the maximum size.
 */
using System.Collections.Generic;
using System.Linq;
using RaldaVio.SDK.Editor.Helpers;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    internal class OutlierGrouper
    {
        private readonly BoundsCalculator _calculator = new BoundsCalculator();
        private readonly HashSet<Renderer> _coreRenderers;
        /// <summary>
        /// Maps each transform, from a renderer's own transform up to but excluding root, to every
        /// renderer beneath it; a mapped node always has at least one entry.
        /// </summary>
        private readonly Dictionary<Transform, List<CountedRenderer>> _renderersByObject = new Dictionary<Transform, List<CountedRenderer>>();
        private readonly Vector3 _maxSize;

        public OutlierGrouper(Transform root, IReadOnlyList<CountedRenderer> renderers, HashSet<Renderer> coreRenderers, Vector3 maxSize)
        {
            _coreRenderers = coreRenderers;
            _maxSize = maxSize;

            foreach (var counted in renderers)
            {
                var parent = counted.Renderer.transform;
                // For a renderer not below root, the walk only ends at the top of the hierarchy.
                while (parent != null && parent != root)
                {
                    if (!_renderersByObject.TryGetValue(parent, out var counts))
                    {
                        counts = new List<CountedRenderer>();
                        _renderersByObject.Add(parent, counts);
                    }

                    counts.Add(counted);
                    parent = parent.parent;
                }
            }
        }

        /// <summary>
        /// Outliers that resolve to the same node share one list; each key is the chosen group
        /// node.
        /// </summary>
        public Dictionary<Transform, List<CountedRenderer>> Group(IEnumerable<CountedRenderer> outliers,
            Transform scopeRoot, bool compactOnly)
        {
            var result = new Dictionary<Transform, List<CountedRenderer>>();

            foreach (var outlier in outliers)
            {
                var target = FindGroupNode(outlier.Renderer.transform, scopeRoot, compactOnly);
                if (!result.TryGetValue(target, out var list))
                {
                    list = new List<CountedRenderer>();
                    result.Add(target, list);
                }

                list.Add(outlier);
            }

            return result;
        }

        private Transform FindGroupNode(Transform start, Transform scopeRoot, bool compactOnly)
        {
            var target = start;
            var count = GetRendererCount(start);

            // The target only moves to a strictly larger count: a leaf with count 1 whose parent
            // also holds 1 keeps the leaf, but a grandparent holding 3 becomes the target, and
            // climbing continues past equal counts.
            for (var parent = start; parent != scopeRoot; parent = parent.parent)
            {
                if (parent.parent == null)
                    break;

                // The scope root itself is never chosen, so the highest possible group is one of
                // its direct children.
                if (parent.parent == scopeRoot)
                    break;

                if (!CanGroupUnder(parent.parent, compactOnly))
                    break;

                var parentCount = GetRendererCount(parent.parent);
                if (parentCount <= count)
                    continue;

                target = parent.parent;
                count = parentCount;
            }

            return target;
        }

        private int GetRendererCount(Transform node) =>
            _renderersByObject.TryGetValue(node, out var counts) ? counts.Count : 0;

        /// <summary>
        /// Unmapped nodes, such as root or anything above it, cannot become groups.
        /// </summary>
        private bool CanGroupUnder(Transform node, bool compactOnly)
        {
            if (!_renderersByObject.TryGetValue(node, out var counts))
                return false;

            if (counts.Any(counted => _coreRenderers.Contains(counted.Renderer)))
                return false;

            if (!compactOnly)
                return true;

            // All renderers under the node are combined, not only the outliers, so a compact group
            // must fit with its whole subtree.
            var bounds = _calculator.Combine(counts.Select(counted => counted.Bounds)).Value;
            return MeshBoundsHelper.IsBoundsFit(bounds.size, _maxSize);
        }
    }
}
