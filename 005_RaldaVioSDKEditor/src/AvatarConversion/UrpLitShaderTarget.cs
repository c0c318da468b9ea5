/*
 * Describes the URP Lit shader option for avatar conversion. It supplies display text and a shader
 * name, rates how well Lit fits each material family, and creates the factory that builds
 * materials for it.
 */
using UnityEngine;
using Contract = RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    // URP Lit shader target.
    internal class UrpLitShaderTarget : UrpShaderTargetBase
    {
        // @see IShaderTarget
        public override string DisplayName => aa.ý._三();

        // @see IShaderTarget
        public override string Description => aa.ý._f();

        protected override string ShaderName => aa.ý.对位();

        // @see IShaderTarget
        public override ShaderSuitability GetSuitability(Contract.MaterialData materialData)
        {
            // Eye and eye-highlight families rate only Basic. Every other family falls through to
            // Good, including any family not listed here.
            switch (materialData.Family)
            {
                case Contract.ShaderFamily.Eyes:
                case Contract.ShaderFamily.EyeHighlight:
                    return ShaderSuitability.Basic;
            }

            return ShaderSuitability.Good;
        }

        /// <summary>
        /// Each call returns a new factory bound to the shader passed in.
        /// </summary>
        protected override IMaterialFactory CreateFactory(Shader shader) => new UrpLitMaterialFactory(shader);
    }
}
