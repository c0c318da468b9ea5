using System;
using UnityEngine;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    /// <summary>
    /// Metadata describing an avatar GLB produced by the preview exporter.
    /// </summary>
    [Serializable]
    internal class GlbAvatarMetadata
    {
        /// <summary>True when scene bounds were computed; otherwise false.</summary>
        public bool HasBounds;
        /// <summary>Scene-hierarchy bounds of the export copy.</summary>
        public Bounds Bounds;
        /// <summary>True when T-pose standardization succeeded.</summary>
        public bool IsTPose;
        /// <summary>True when skeleton normalization was applied to the exported copy.</summary>
        public bool AreBonesNormalized;
        public GlbRigCheckResult Rig = new GlbRigCheckResult();
    }
}
