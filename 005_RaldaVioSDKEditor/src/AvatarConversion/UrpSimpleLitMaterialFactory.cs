/*
 * Builds Simple Lit materials, mapping a metallic/smoothness surface onto the shader's
 * specular-colour inputs.
 */
namespace RaldaVio.SDK.Editor.AvatarConversion {
	using RaldaVio.AvatarTransfer.Contract;
	using System.Collections.Generic;
	using UnityEditor;
    using UnityEngine;

	internal class UrpSimpleLitMaterialFactory : UrpMaterialFactoryBase {
		/// <summary>
		/// Reflectance used as the specular colour when metallic is zero.
		/// </summary>
		private const float DIELECTRIC_REFLECTANCE = 0.04f;
		/// <summary>
		/// Two values for the same float property, chosen by whether the surface is physical.
		/// </summary>
		private const float SPECULAR_FROM_COLOR = 0f;
		private const float NO_SPECULAR = 1f;
		private const string SPECULAR_COLOR_KEYWORD = "_SPECULAR_COLOR";

		public UrpSimpleLitMaterialFactory(Shader simpleLitShader)
			: base(simpleLitShader)
        {
        }

		protected override void ApplySurface(
			Material material,
			MaterialData materialData,
			IReadOnlyDictionary<string, Texture2D> textures
		) {
			// Surfaces that are not physical get the other float value and the keyword disabled,
			// and set no colour or smoothness.
			if (!UsesPhysicalSurface(materialData)) {
				material.SetFloat(aa.ý._发(), NO_SPECULAR);
				material.DisableKeyword(aa.ý._い());
				return;
			}

			CommonMaterialData common = materialData.Common;
			float smoothness = Mathf.Clamp01(common.Smoothness);
			Color specularColor = new Color(DIELECTRIC_REFLECTANCE, DIELECTRIC_REFLECTANCE, DIELECTRIC_REFLECTANCE);
			Color baseColor = ContractConverter.ToColor(common.MainColor);
			// Metallic, clamped to 0–1, blends from the dielectric grey toward the linear base
			// colour; metallic 0.5 with linear red (1,0,0) gives (0.52,0.02,0.02).
			specularColor = Color.Lerp(specularColor, baseColor.linear, Mathf.Clamp01(common.Metallic));
			// Converted back to gamma space, with the clamped smoothness stored in alpha.
			Color emissionColor = specularColor.gamma;
			emissionColor.a = smoothness;

			material.SetFloat(aa.ý._发(), SPECULAR_FROM_COLOR);
			material.SetColor(aa.ý._카(), emissionColor);
			material.SetFloat(aa.ý.对с(), smoothness);
			material.EnableKeyword(aa.ý._い());
		}
	}
}
