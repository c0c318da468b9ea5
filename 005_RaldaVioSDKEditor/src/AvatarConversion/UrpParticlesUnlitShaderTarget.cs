/*
 * Describes the particles-unlit URP shader target: it supplies the shader name and labels and
 * gives the located shader to a UrpParticlesUnlitMaterialFactory.
 */
namespace RaldaVio.SDK.Editor.AvatarConversion {
    using RaldaVio.AvatarTransfer.Contract;
    using UnityEditor;
    using UnityEngine;

	internal class UrpParticlesUnlitShaderTarget : UrpShaderTargetBase {
		public override string DisplayName => aa.ý._种();
		public override string Description => aa.ý._У();
		protected override string ShaderName => aa.ý.由Ò();

		/// <summary>
		/// The material data is ignored, so every material is rated Basic.
		/// </summary>
		public override ShaderSuitability GetSuitability(MaterialData materialData) {
			return ShaderSuitability.Basic;
		}
		
		protected override IMaterialFactory CreateFactory(Shader shader) {
			return new UrpParticlesUnlitMaterialFactory(shader);
		}
    }
}
