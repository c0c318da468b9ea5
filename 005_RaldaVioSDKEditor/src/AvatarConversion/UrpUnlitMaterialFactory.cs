/*
 * Builds unlit URP materials through the shared factory logic, declaring that the shader has
 * neither a normal map nor emission.
 */
namespace RaldaVio.SDK.Editor.AvatarConversion {
	using RaldaVio.AvatarTransfer.Contract;
	using UnityEditor;
	using UnityEngine;

	internal class UrpUnlitMaterialFactory : UrpMaterialFactoryBase {
		public UrpUnlitMaterialFactory(Shader unlitShader)
			: base(unlitShader)
        {
        }

		protected override bool HasNormalMap => false;
		protected override bool HasEmission => false;
	}
}
