/*
 * Holds what to bake for one toon mask: the source texture, which channel to take, whether to
 * invert it and the output layout.
 */
using System;
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    [Serializable]
    internal class ToonMaskRequest
    {
        public TextureReference Mask { get; }
        
        public TextureChannel Channel { get; }
        
        public bool IsInverted { get; }

        public MaskTextureLayout Layout { get; }

        public ToonMaskRequest(TextureReference mask, TextureChannel channel, bool isInverted, MaskTextureLayout layout)
        {
            Mask = mask;
            Channel = channel;
            IsInverted = isInverted;
            Layout = layout;
        }

        public string GetMaskName(TextureData maskTexture)
        {
            var inversion = string.Empty;
            if (this.IsInverted)
            {
                inversion = "Inverted";
            }

            var type = string.Empty;
            if (this.Layout == MaskTextureLayout.Alpha)
            {
                type = "Alpha";
            }
            
            // The name keys the baked mask. For texture Body, inverted, in Alpha layout it is
            // Body_<channel>_Inverted_Alpha; without inversion in GreyRgb layout it is
            // Body_<channel>__, with both empty parts left in place.
            return string.Format("{0}_{1}_{2}_{3}", maskTexture.TextureId, Channel, inversion, type); 
        }
    }
}
