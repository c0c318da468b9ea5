/*
 * Per-material values that the context supplies by material id to the material factory during
 * material creation.
 */
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class MaterialPreparation
    {
        public Texture2D CombinedEmissionMap { get; set; }

        public bool HasOnlyBinaryAlpha { get; set; }

        public Texture2D MatcapMask { get; set; }

        public Texture2D RimMask { get; set; }
    }
}
