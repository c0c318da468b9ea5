/*
 * Immutable description of one texture to produce: its id, pixel size, role, and whether it is a
 * normal map, has alpha and has mipmaps; every value is fixed once by the constructor.
 */
using System;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    [Serializable]
    internal class PlannedTexture
    {
        public string TextureId { get; }

        public int Width { get; }

        public int Height { get; }

        public TextureRole Role { get; }
        
        public bool IsNormalMap { get; }
        
        public bool HasAlpha { get; }

        public bool HasMipmaps { get; }

        public PlannedTexture(string textureId, int width, int height, TextureRole role, bool isNormalMap, bool hasAlpha, bool hasMipmaps)
        {
            TextureId = textureId;
            Width = width;
            Height = height;
            Role = role;
            IsNormalMap = isNormalMap;
            HasAlpha = hasAlpha;
            HasMipmaps = hasMipmaps;
        }
    }
}
