/*
 * Reports whether skeleton normalization ran, why it was skipped, how many transforms were reset,
 * and the root scale.
 */
using System;
using UnityEngine;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    [Serializable]
    internal class GlbSkeletonNormalizeResult
    {
        public bool IsApplied;
        public string SkipReason;
        public int NormalizedTransformCount;
        public Vector3 RootScale = Vector3.one;
    }
}
