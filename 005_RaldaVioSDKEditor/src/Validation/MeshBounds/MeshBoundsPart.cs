/*
 * Holds one reported part of a mesh-bounds diagnosis: its node, renderers, bounds, cause, a
 * distance and an optional nested diagnosis. All values are set once in the constructor and
 * exposed through get-only properties.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    [System.Serializable]
    public class MeshBoundsPart
    {
        public MeshBoundsPart(
            Transform node,
            IReadOnlyList<CountedRenderer> renderers,
            Bounds bounds,
            MeshBoundsCause cause,
            float distance,
            MeshBoundsDiagnosis childDiagnosis = null
        )
        {
            Node = node;
            Renderers = renderers;
            Bounds = bounds;
            Cause = cause;
            Distance = distance;
            // Stays null when the caller passes no nested diagnosis.
            ChildDiagnosis = childDiagnosis;
        }

        public Transform Node { get; }

        public IReadOnlyList<CountedRenderer> Renderers { get; }

        public Bounds Bounds { get; }

        /// <summary>
        /// Explainable condition that caused this part to be reported.
        /// </summary>
        public MeshBoundsCause Cause { get; }

        public float Distance { get; }

        public MeshBoundsDiagnosis ChildDiagnosis { get; }

        /// <summary>
        /// True only when there is exactly one renderer and it sits on Node itself; one renderer on
        /// a child transform gives false.
        /// </summary>
        public bool IsSingleRenderer =>
            Renderers.Count == 1 &&
            Renderers[0].Renderer.transform == Node;
    }
}
