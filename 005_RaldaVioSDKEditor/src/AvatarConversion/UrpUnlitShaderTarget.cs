/*
 * Describes the Unlit URP shader target: it supplies the shader name and labels, rates every
 * material as Basic, and creates UrpUnlitMaterialFactory instances for the located shader.
 */
namespace RaldaVio.SDK.Editor.AvatarConversion {
	using RaldaVio.AvatarTransfer.Contract;
	using UnityEditor;
	using UnityEngine;

	internal class UrpUnlitShaderTarget : UrpShaderTargetBase {
		public override string DisplayName => aa.ý._Α();
		public override string Description => aa.ý._þ();

		/// <summary>
		/// Overrides the base default of true, in line with the factory's HasEmission being false.
		/// </summary>
		public override bool SupportsEmission => false;

		protected override string ShaderName => aa.ý.对Û();

        public override ShaderSuitability GetSuitability(MaterialData materialData) {
			return ShaderSuitability.Basic;
		}

		protected override IMaterialFactory CreateFactory(Shader shader) {
			return new UrpUnlitMaterialFactory(shader);
		}
	}
}
