/*
 * Describes the Simple Lit URP shader target: it supplies the shader name and labels, rates every
 * material as Basic, and gives the located shader to a UrpSimpleLitMaterialFactory.
 */
namespace RaldaVio.SDK.Editor.AvatarConversion {
	using RaldaVio.AvatarTransfer.Contract;
	using UnityEditor;
	using UnityEngine;

	internal class UrpSimpleLitShaderTarget : UrpShaderTargetBase {
		public override string DisplayName => aa.ý._有();
		public override string Description => aa.ý._产();
		protected override string ShaderName => aa.ý.对可();

        public override ShaderSuitability GetSuitability(MaterialData materialData) {
			return ShaderSuitability.Basic;
		}

		protected override IMaterialFactory CreateFactory(Shader shader) {
			return new UrpSimpleLitMaterialFactory(shader);
		}
	}
}
