/*
 * Builds materials for the particles-unlit shader on top of the shared URP factory logic; it
 * reports no normal map and never uses the binary alpha check.
 */
namespace RaldaVio.SDK.Editor.AvatarConversion {
    using RaldaVio.AvatarTransfer.Contract;
    using UnityEditor;
    using UnityEngine;

	internal class UrpParticlesUnlitMaterialFactory : UrpMaterialFactoryBase {
        public UrpParticlesUnlitMaterialFactory(Shader particlesUnlitShader)
            : base(particlesUnlitShader)
        {
        }

        protected override bool HasNormalMap => false;

        /// <summary>
        /// Returns false whatever the material data holds.
        /// </summary>
        public override bool UsesBinaryAlphaCheck(MaterialData materialData)
        {
            return false;
        }
    }
}
