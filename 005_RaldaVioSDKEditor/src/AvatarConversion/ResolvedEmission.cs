using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Emission terms resolved out of the material chain: an emission color
    /// tint and an optional emission map with its tiling.
    /// </summary>
    internal class ResolvedEmission
    {
        public ResolvedEmission(Color color, Texture2D map, Vector2 scale, Vector2 offset)
        {
            Color = color;
            Map = map;
            Scale = scale;
            Offset = offset;
        }

        public Color Color { get; }
        public Texture2D Map { get; }
        public Vector2 Scale { get; }
        public Vector2 Offset { get; }
    }
}
