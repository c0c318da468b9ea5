/*
 * Decides whether a material needs a baked rim-light or matcap mask and, if so, builds the
 * request. Each method returns null when the material has no toon data, when the factory doesn't
 * use toon masks, or when that effect is disabled.
 */
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class ToonMaskRule
    {
        public ToonMaskRequest GetRimMask(MaterialData materialData, IMaterialFactory factory)
        {
            bool isMaskEnabled = this.UsesToonMasks(materialData, factory);
            if (isMaskEnabled == false)
            {
                return null;
            }

            var rimLight = materialData.Toon.RimLight;
            if (rimLight.Enabled == false)
            {
                return null;
            }
            
            // Rim masks use the Alpha layout and matcap masks the GreyRgb layout, so the two get
            // different mask names.
            return new ToonMaskRequest(rimLight.Mask, rimLight.MaskChannel, rimLight.IsMaskInverted, MaskTextureLayout.Alpha);
        }

        public ToonMaskRequest GetMatcapMask(MaterialData materialData, IMaterialFactory factory)
        {
            bool isMaskEnabled = this.UsesToonMasks(materialData, factory);
            if (isMaskEnabled == false)
            {
                return null;
            }

            var matCap = materialData.Toon.Matcap;
            if (matCap.Enabled == false)
            {
                return null;
            }
            
            return new ToonMaskRequest(matCap.Mask, matCap.MaskChannel, matCap.IsMaskInverted, MaskTextureLayout.GreyRgb);
        }

        private bool UsesToonMasks(MaterialData materialData, IMaterialFactory factory)
        {
            // The && skips asking the factory when Toon data is absent.
            return materialData.Toon != null && factory.UsesToonMasks(materialData);
        }
    }
}
