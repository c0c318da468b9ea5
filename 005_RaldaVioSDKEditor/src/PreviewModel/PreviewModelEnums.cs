/*
 * Serializable enums for preview export: glTF alpha modes, how well a material maps to GLB, and
 * the export mode.
 */
using System;
using UnityEngine;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    [Serializable]
    internal enum GlbAlphaMode
    {
        Opaque = 0,
        Mask = 1,
        Blend = 2,
    }

    [Serializable]
    internal enum GlbMaterialSupport
    {
        Native = 0,
        Guessed = 1,
        Unsupported = 2,
    }

    [Serializable]
    internal enum PreviewModelExportMode
    {
        Direct = 0,
        Optimized = 1,
        /// <summary>
        /// InspectorName changes only the label shown in the inspector; the stored value stays 2.
        /// </summary>
        [InspectorName("Optimized + Meshia")]
        OptimizedWithMeshSimplification = 2,
    }
}
