/*
 * Pairs a renderer with the world bounds counted for it, either its own or fitted ones.
 */
using UnityEngine;
using System;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    [Serializable]
    public readonly struct CountedRenderer
    {
        public CountedRenderer(Renderer renderer, Bounds bounds)
        {
            Renderer = renderer;
            Bounds = bounds;
        }

        public Renderer Renderer { get; }
        public Bounds Bounds { get; }
    }
}
