/*
 * Builds a Unity Material for a URP shader from contract material data and a texture lookup keyed
 * by texture id. Create sets the main texture and color and an optional normal map, then lets a
 * subclass add surface properties. It then resolves emission and applies cutout or transparent
 * settings and the cull mode. Subclasses supply the shader and can turn off normal mapping and
 * emission through the overridable flags. The MaterialPreparation argument supplies a combined
 * emission map and a flag saying the alpha is only binary.
 */
using UnityEngine;
using UnityEngine.Rendering;
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
	internal abstract class UrpMaterialFactoryBase : IMaterialFactory
	{
		private const float BINARY_ALPHA_CUTOFF = 0.5f;

		/// <summary>
		/// The cutout queue range is 2450 to 2500 inclusive, and 2450 is the fallback when the
		/// source queue lies outside it.
		/// </summary>
		private const int ALPHA_TEST_RENDER_QUEUE = 2450;

		private const int TRANSPARENT_RENDER_QUEUE = 3000;

		private const int LAST_ALPHA_TEST_RENDER_QUEUE = 2500;

		/// <summary>
		/// Transparent materials keep a source queue from 2501 to 3999; for example, 3100 is kept
		/// but 2000 falls back to 3000.
		/// </summary>
		private const int LAST_TRANSPARENT_RENDER_QUEUE = 3999;

		/// <summary>
		/// These values are written to the _Blend property, one for each transparent render mode.
		/// </summary>
		private const float ALPHA_BLEND_MODE = 0f;

		private const float ADDITIVE_BLEND_MODE = 2f;

		private const float MULTIPLY_BLEND_MODE = 3f;

		private readonly EmissionResolver _emissionResolver = new EmissionResolver();

		private readonly Shader _shader;

		protected virtual bool HasNormalMap => true;

		protected virtual bool HasEmission => true;

		protected UrpMaterialFactoryBase(Shader shader)
		{
			_shader = shader;
		}

		public Material Create(MaterialData materialData, System.Collections.Generic.IReadOnlyDictionary<string, Texture2D> textures, MaterialPreparation preparation)
		{
			Material material = new Material(_shader);
			material.name = materialData.Name;
			CommonMaterialData common = materialData.Common;
			SetTexture(material, "_MainTex", common.MainTexture, textures);
			material.SetColor("_Color", ContractConverter.ToColor(common.MainColor));
			// Because of short-circuiting, SetTexture is never called when HasNormalMap is false,
			// and the keyword is enabled only when the normal texture is actually found.
			if (HasNormalMap && SetTexture(material, "_BumpMap", common.NormalMap, textures))
			{
				material.SetFloat("_BumpScale", common.NormalScale);
				material.EnableKeyword("_NORMALMAP");
			}
			// Subclass surface properties go on before emission and render mode, so the
			// render-mode settings are applied last.
			ApplySurface(material, materialData, textures);
			if (HasEmission)
			{
				ApplyEmission(material, common, textures, preparation.CombinedEmissionMap);
			}
			ApplyRenderMode(material, materialData, preparation.HasOnlyBinaryAlpha);
			// The CullMode enum value is stored as a float in _Cull.
			material.SetFloat("_Cull", (float)ToCullMode(materialData.Cull));
			return material;
		}

		protected virtual void ApplySurface(Material material, MaterialData materialData, System.Collections.Generic.IReadOnlyDictionary<string, Texture2D> textures)
		{
		}

		public virtual bool UsesBinaryAlphaCheck(MaterialData materialData)
		{
			return true;
		}

		public bool UsesCombinedEmissionMap(MaterialData materialData)
		{
			return HasEmission;
		}

		public bool UsesToonMasks(MaterialData materialData)
		{
			return false;
		}

		private void ApplyEmission(Material material, CommonMaterialData common, System.Collections.Generic.IReadOnlyDictionary<string, Texture2D> textures, Texture2D combinedEmissionMap)
		{
			// A null result leaves the material without the emission keyword or emissive GI flag.
			ResolvedEmission resolvedEmission = _emissionResolver.Resolve(common, textures, combinedEmissionMap);
			if (resolvedEmission != null)
			{
				material.SetColor("_EmissionColor", resolvedEmission.Color);
				if (resolvedEmission.Map != null)
				{
					material.SetTexture("_EmissionMap", resolvedEmission.Map);
					material.SetTextureScale("_EmissionMap", resolvedEmission.Scale);
					material.SetTextureOffset("_EmissionMap", resolvedEmission.Offset);
				}
				material.EnableKeyword("_EMISSION");
				material.globalIlluminationFlags = MaterialGlobalIlluminationFlags.RealtimeEmissive;
			}
		}

		private void ApplyRenderMode(Material material, MaterialData materialData, bool hasOnlyBinaryAlpha)
		{
			MaterialRenderMode renderMode = materialData.RenderMode;
			// Binary-only alpha overrides the declared mode, so a Transparent material whose alpha
			// is only binary becomes a cutout at 0.5.
			if (hasOnlyBinaryAlpha)
			{
				SetCutout(material, BINARY_ALPHA_CUTOFF, materialData.RenderQueue);
				return;
			}
			// Modes without a case here, such as an opaque mode, get no blend or alpha-test setup
			// and keep the shader defaults.
			switch (renderMode)
			{
			case MaterialRenderMode.Cutout:
				// The source cutoff is clamped, so 1.3 becomes 1 and -0.2 becomes 0.
				SetCutout(material, Mathf.Clamp01(materialData.Common.AlphaCutoff), materialData.RenderQueue);
				break;
			case MaterialRenderMode.Fade:
			case MaterialRenderMode.Transparent:
				SetTransparent(material, ALPHA_BLEND_MODE, BlendMode.SrcAlpha, BlendMode.OneMinusSrcAlpha, materialData.RenderQueue);
				break;
			case MaterialRenderMode.Additive:
				SetTransparent(material, ADDITIVE_BLEND_MODE, BlendMode.SrcAlpha, BlendMode.One, materialData.RenderQueue);
				break;
			case MaterialRenderMode.Multiplicative:
				// Multiplying by the destination color with a zero destination factor darkens what
				// lies behind the surface.
				SetTransparent(material, MULTIPLY_BLEND_MODE, BlendMode.DstColor, BlendMode.Zero, materialData.RenderQueue);
				material.EnableKeyword("_ALPHAMODULATE_ON");
				break;
			}
		}

		/// <summary>
		/// Returns true only for the Standard and VRChatMobile families.
		/// </summary>
		protected bool UsesPhysicalSurface(MaterialData materialData)
		{
			if (materialData.Family != ShaderFamily.Standard)
			{
				return materialData.Family == ShaderFamily.VRChatMobile;
			}
			return true;
		}

		protected bool SetTexture(Material material, string propertyName, TextureReference reference, System.Collections.Generic.IReadOnlyDictionary<string, Texture2D> textures)
		{
			Texture2D value;
			// A null reference or an id missing from the lookup returns false and leaves the
			// property unset.
			if (reference != null && textures.TryGetValue(reference.TextureId, out value))
			{
				material.SetTexture(propertyName, value);
				material.SetTextureScale(propertyName, ContractConverter.ToVector2(reference.Scale));
				material.SetTextureOffset(propertyName, ContractConverter.ToVector2(reference.Offset));
				return true;
			}
			return false;
		}

		private void SetCutout(Material material, float alphaCutoff, int sourceRenderQueue)
		{
			material.SetFloat("_Mode", 1f);
			material.SetFloat("_Cutoff", alphaCutoff);
			material.EnableKeyword("_ALPHATEST_ON");
			material.SetOverrideTag("RenderType", "TransparentCutout");
			material.renderQueue = KeepSourceRenderQueue(sourceRenderQueue, ALPHA_TEST_RENDER_QUEUE, LAST_ALPHA_TEST_RENDER_QUEUE, ALPHA_TEST_RENDER_QUEUE);
		}

		private void SetTransparent(Material material, float urpBlendMode, BlendMode sourceBlend, BlendMode destinationBlend, int sourceRenderQueue)
		{
			material.SetFloat("_Surface", 1f);
			material.SetFloat("_Blend", urpBlendMode);
			material.SetFloat("_SrcBlend", (int)sourceBlend);
			material.SetFloat("_DstBlend", (int)destinationBlend);
			// Depth writes are turned off for every blended mode.
			material.SetFloat("_ZWrite", 0f);
			material.EnableKeyword("_ALPHABLEND_ON");
			material.SetOverrideTag("RenderType", "Transparent");
			material.renderQueue = KeepSourceRenderQueue(sourceRenderQueue, 2501, LAST_TRANSPARENT_RENDER_QUEUE, TRANSPARENT_RENDER_QUEUE);
		}

		/// <summary>
		/// Both bounds are inclusive, so a source queue equal to firstQueue or lastQueue is kept.
		/// </summary>
		private int KeepSourceRenderQueue(int sourceRenderQueue, int firstQueue, int lastQueue, int defaultQueue)
		{
			if (sourceRenderQueue >= firstQueue && sourceRenderQueue <= lastQueue)
			{
				return sourceRenderQueue;
			}
			return defaultQueue;
		}

		/// <summary>
		/// Front maps to Front and Off maps to Off; every other value maps to Back.
		/// </summary>
		private CullMode ToCullMode(CullModeType cullMode)
		{
			if (cullMode != CullModeType.Off)
			{
				if (cullMode == CullModeType.Front)
				{
					return CullMode.Front;
				}
				return CullMode.Back;
			}
			return CullMode.Off;
		}
	}
}
