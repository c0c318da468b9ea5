/*
 * Holds a renderer, the bounds counted for it, a mismatch cause and fitted bounds in local and
 * world space, all fixed at construction.
 */
using System;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    [Serializable]
    public class BoundsMismatch
    {
        public BoundsMismatch(Renderer renderer,
            Bounds countedBounds,
            BoundsMismatchCause cause,
            Bounds fittedLocalBounds,
            Bounds fittedWorldBounds)
        {
            Renderer = renderer;
            CountedBounds = countedBounds;
            Cause = cause;
            FittedLocalBounds = fittedLocalBounds;
            FittedWorldBounds = fittedWorldBounds;
        }

        /// <summary>
        /// Getter-only, so these values are set only by the constructor.
        /// </summary>
        public Renderer Renderer { get; }

        public Bounds CountedBounds { get; }

        public BoundsMismatchCause Cause { get; }

        public Bounds FittedLocalBounds { get; }

        public Bounds FittedWorldBounds { get; }
    }
}
