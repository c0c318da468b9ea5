/*
 * Retargets every exported renderer on an export copy to the Universal Render Pipeline Lit shader
 * and records one GlbMaterialConversion per distinct source material in Conversions. Process walks
 * the renderers and sends each material slot through GetConvertedMaterial. That method caches by
 * source material and picks one of three paths: unlit shaders become emission-driven Lit,
 * non-native shaders become plain Lit, and native Lit is kept or copied with capped emission. The
 * helpers copy textures, tints, normal maps, emission and alpha settings, and append readable
 * detail lines to the current conversion record. Each new material is added to createdObjects, and
 * both caches live only for one Process call.
 */
using System.Collections.Generic;
using RaldaVio.SDK.Editor.Helpers;
using UnityEngine;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal class GlbMaterialConverter : IExportCopyProcessor
    {
        private const string LIT_SHADER_NAME = "Universal Render Pipeline/Lit";
        private const float CONVERTED_SMOOTHNESS = 0.2f;
        private const float DEFAULT_ALPHA_CUTOFF = 0.5f;
        /// <summary>
        /// Ceiling on the largest emission colour component; brighter emission is rescaled by
        /// LimitEmissionIntensity.
        /// </summary>
        private const float MAX_EMISSION_INTENSITY = 1f;
        /// <summary>
        /// Unity's AlphaTest and Transparent queue values, used both as queues to assign and as
        /// thresholds in ResolveAlphaMode.
        /// </summary>
        private const int ALPHA_TEST_RENDER_QUEUE = 2450;
        private const int TRANSPARENT_RENDER_QUEUE = 3000;
        /// <summary>
        /// The analyzer, resolver and filter are reused across calls and only queried, so the
        /// converter keeps no per-run state in them.
        /// </summary>
        private readonly GlbMaterialAnalyzer _materialAnalyzer = new GlbMaterialAnalyzer();
        private readonly GlbMaterialPropertyResolver _propertyResolver = new GlbMaterialPropertyResolver();
        private readonly GlbRendererFilter _rendererFilter = new GlbRendererFilter();

        /// <summary>
        /// One entry per distinct non-null source material converted during the latest Process
        /// call, in first-seen order.
        /// </summary>
        public List<GlbMaterialConversion> Conversions { get; } = new List<GlbMaterialConversion>();

        public void Process(GameObject exportCopy, ICollection<Object> createdObjects)
		{
			// Cleared before the shader check, so a run without the Lit shader leaves Conversions
			// empty rather than holding the previous run's results.
			Conversions.Clear();
			Shader litShader = Shader.Find(LIT_SHADER_NAME);
			if (litShader == null)
			{
				Debug.LogWarning("[GlbMaterialConverter] Universal Render Pipeline/Lit shader is unavailable.");
				return;
			}

			// Keyed by source material, so a material shared by several renderers is converted
			// once and the renderers keep sharing the result.
			Dictionary<Material, Material> convertedMaterials = new Dictionary<Material, Material>();
			Dictionary<Material, Material> doubleSidedMaterials = new Dictionary<Material, Material>();

			// Passing true includes inactive children; the filter below decides which renderers
			// are actually exported.
			Renderer[] renderers = exportCopy.GetComponentsInChildren<Renderer>(true);
			for (int rendererIndex = 0; rendererIndex < renderers.Length; rendererIndex++)
			{
				Renderer renderer = renderers[rendererIndex];
				if (!_rendererFilter.IsExported(renderer, exportCopy.transform))
				{
					continue;
				}

				Mesh sourceMesh;
				if (!AvatarFallbackRendererHelper.TryGetSourceMesh(renderer, out sourceMesh))
				{
					continue;
				}

				Material[] sourceMaterials = renderer.sharedMaterials;
				// Example: a mesh with 2 submeshes and 3 materials gives true and a 2-slot array,
				// so the third material is dropped and slot 1 becomes a double-sided copy. With 0
				// submeshes or no extra materials, every slot is kept.
				bool rendersLastMaterialAsDoubleSidedLayer = sourceMesh.subMeshCount > 0 && sourceMaterials.Length > sourceMesh.subMeshCount;
				int runtimeMaterialSlotCount = rendersLastMaterialAsDoubleSidedLayer ?
					sourceMesh.subMeshCount :
					sourceMaterials.Length;
				Material[] converted = new Material[runtimeMaterialSlotCount];
                for (int i = 0; i < converted.Length; i++)
                {
					converted[i] = GetConvertedMaterial(sourceMaterials[i], litShader, convertedMaterials, createdObjects);
				}

				// A null final slot is left null instead of being copied.
				if (rendersLastMaterialAsDoubleSidedLayer && converted[converted.Length - 1] != null)
				{
					converted[converted.Length - 1] = GetDoubleSidedMaterial(converted[converted.Length - 1], renderer.name, doubleSidedMaterials, createdObjects);
				}

				// The whole array is assigned back because sharedMaterials returns a copy, so
				// editing its elements in place would not reach the renderer.
				renderer.sharedMaterials = converted;
			}
		}

		private Material GetConvertedMaterial(Material source, Shader litShader, Dictionary<Material, Material> convertedMaterials, ICollection<Object> createdObjects)
		{
			// Empty slots stay empty and are neither cached nor recorded in Conversions.
			if (source == null)
			{
				return null;
			}

			Material material;
			if (convertedMaterials.TryGetValue(source, out material))
			{
				return material;
			}

			GlbMaterialInfo info = _materialAnalyzer.AnalyzeMaterial(source);
			GlbMaterialConversion conversion = new GlbMaterialConversion
			{
				MaterialName = source.name
			};
			// The unlit check runs first, so an unlit shader takes the emissive path whatever
			// support level the analyzer reports.
			if (IsUnlitShader(info.ShaderName))
			{
				material = CreateEmissiveLitMaterial(source, info, litShader, conversion);
			}
			else if (info.Support != GlbMaterialSupport.Native)
			{
				material = CreateLitMaterial(source, info, litShader, conversion);
			}
			else
			{
				material = CreateNativeMaterial(source, conversion);
			}

			// The native path can hand back the source itself; only genuinely new materials go
			// into createdObjects.
			if (material != source)
			{
				createdObjects.Add(material);
			}

			// The result is cached even when it is the source, so later renderers skip re-analysis
			// and no duplicate Conversions entry is added.
			convertedMaterials.Add(source, material);
			Conversions.Add(conversion);
			return material;
		}

		private Material CreateLitMaterial(Material source, GlbMaterialInfo info, Shader litShader, GlbMaterialConversion conversion)
		{
			Material converted = new Material(litShader)
			{
				name = source.name
			};
			conversion.Action = "Converted " + info.Support.ToString().ToLowerInvariant() + " shader '" + info.ShaderName + "' to URP Lit.";

			// When a main texture was mapped, the tint lookup is called with name matching
			// disallowed; when none was found, name matching is allowed.
			bool receivesLightmaps = ApplyMainTexture(source, converted, "_BaseMap", conversion);
			converted.SetColor("_BaseColor", GetMainColor(source, !receivesLightmaps, conversion));
			ApplyNormalMap(source, converted, conversion);
			ApplyEmission(source, converted, conversion);
			// Metallic is forced to zero and smoothness to a fixed low value, because no source
			// properties are read for these.
			converted.SetFloat("_Metallic", 0f);
			converted.SetFloat("_Smoothness", CONVERTED_SMOOTHNESS);
			conversion.Details.Add(string.Format("Set smoothness to {0}.", CONVERTED_SMOOTHNESS));
			ApplyAlphaMode(source, info, converted, conversion);
			if (info.IsDoubleSided)
			{
				SetDoubleSided(converted);
				conversion.Details.Add("Set URP Lit Cull Mode to Off for double-sided rendering.");
			}

			return converted;
		}

		private Material CreateEmissiveLitMaterial(Material source, GlbMaterialInfo info, Shader litShader, GlbMaterialConversion conversion)
		{
			Material converted = new Material(litShader)
			{
				name = source.name
			};
			conversion.Action = "Converted unlit shader '" + info.ShaderName + "' to URP Lit using its emission/main color.";

			// For unlit sources the main texture feeds _EmissionMap, so the colour comes through
			// emission rather than lighting.
			bool receivesLightmaps = ApplyMainTexture(source, converted, "_EmissionMap", conversion);
			Color emissionColor = GetMainColor(source, !receivesLightmaps, conversion);
			// The base colour is black so scene lighting adds nothing, but it keeps the source
			// tint's alpha for the alpha modes applied below.
			converted.SetColor("_BaseColor", new Color(0f, 0f, 0f, emissionColor.a));
			string alphaReason;
			// URP Lit reads alpha from _BaseMap, so a textured non-opaque material also gets the
			// texture copied there for clipping or blending to follow its alpha channel.
			if (receivesLightmaps && ResolveAlphaMode(source, info, out alphaReason) != GlbAlphaMode.Opaque)
			{
				CopyTexture(converted, "_EmissionMap", converted, "_BaseMap");
			}

			converted.SetColor("_EmissionColor", new Color(emissionColor.r, emissionColor.g, emissionColor.b, 1f));
			converted.EnableKeyword("_EMISSION");
			converted.SetFloat("_Metallic", 0f);
			converted.SetFloat("_Smoothness", 0f);
			ApplyAlphaMode(source, info, converted, conversion);
			if (info.IsDoubleSided)
			{
				SetDoubleSided(converted);
			}

			return converted;
		}

		private Material CreateNativeMaterial(Material source, GlbMaterialConversion conversion)
		{
			conversion.Action = "Left native URP Lit shader unchanged.";
			// The source is returned as-is unless emission is enabled, an _EmissionColor exists
			// and its brightest component exceeds 1. Example: (2, 1, 0.5) yields a copy with (1,
			// 0.5, 0.25, 1).
			if (!source.IsKeywordEnabled("_EMISSION") || !source.HasColor("_EmissionColor"))
			{
				return source;
			}

			Color emissionColor = source.GetColor("_EmissionColor");
			if (emissionColor.maxColorComponent <= MAX_EMISSION_INTENSITY)
			{
				return source;
			}

			Material converted = new Material(source)
			{
				name = source.name
			};
			converted.SetColor("_EmissionColor", LimitEmissionIntensity(emissionColor, conversion));
			return converted;
		}

		private void ApplyEmission(Material source, Material converted, GlbMaterialConversion conversion)
		{
			GlbEmissionInputs emission;
			string skipReason;
			// The resolver may decline without giving a reason; only a non-null reason is
			// recorded.
			if (!_propertyResolver.TryResolveEmission(source, out emission, out skipReason))
			{
				if (skipReason != null)
				{
					conversion.Details.Add(skipReason);
				}

				return;
			}

			// Without a colour property the emission defaults to white, so a texture alone still
			// drives emission at full strength.
			Color emissionColor = emission.ColorPropertyName == null ? Color.white : source.GetColor(emission.ColorPropertyName);
			string emissionStrengthDetail = "";
			if (emission.StrengthPropertyName != null)
			{
				float strength = source.GetFloat(emission.StrengthPropertyName);
				// Example: colour (1, 0.5, 0) with strength 3 gives (3, 1.5, 0), which the limiter
				// then scales back to (1, 0.5, 0).
				emissionColor = new Color(
					emissionColor.r * strength,
					emissionColor.g * strength,
					emissionColor.b * strength,
					emissionColor.a
				);
				emissionStrengthDetail = ", " + emission.StrengthPropertyName + "=" + strength;
			}

			emissionColor = LimitEmissionIntensity(emissionColor, conversion);
			converted.SetColor("_EmissionColor", emissionColor);
			converted.EnableKeyword("_EMISSION");

			string emissionTextureDetail = "no texture source";
			if (emission.TexturePropertyName != null)
			{
				CopyTexture(source, emission.TexturePropertyName, converted, "_EmissionMap");
				emissionTextureDetail = emission.TexturePropertyName + " -> _EmissionMap (" +
					source.GetTexture(emission.TexturePropertyName).name + "; " + emission.TextureRule + ")";
			}

			// The reported tint is the final, strength-scaled and limited colour, not the raw
			// property value.
			string emissionColorDetail = emission.ColorPropertyName == null ?
				"color source is white fallback" :
				emission.ColorPropertyName + " tint " + FormatColor(emissionColor);
			conversion.Details.Add("Mapped emission (" + emissionTextureDetail + "; " + emissionColorDetail + emissionStrengthDetail + ").");
		}

		private void ApplyNormalMap(Material source, Material converted, GlbMaterialConversion conversion)
		{
			string normalMapProperty;
			string texturePropertyName;
			if (!_propertyResolver.TryResolveNormalMap(source, out normalMapProperty, out texturePropertyName))
			{
				return;
			}

			// The texture is read before copying only so its name can appear in the detail line.
			Texture normalTexture = source.GetTexture(normalMapProperty);
			CopyTexture(source, normalMapProperty, converted, "_BumpMap");
			converted.EnableKeyword("_NORMALMAP");

			string scaleDetail = "";
			string normalScaleProperty;
			// If no scale property resolves, _BumpScale keeps the Lit shader's default.
			if (_propertyResolver.TryResolveNormalScale(source, out normalScaleProperty))
			{
				float normalScale = source.GetFloat(normalScaleProperty);
				converted.SetFloat("_BumpScale", normalScale);
				scaleDetail = ", " + normalScaleProperty + "=" + normalScale;
			}

			conversion.Details.Add("Mapped normal map (" + normalMapProperty + " -> _BumpMap (" +
				normalTexture.name + "; " + texturePropertyName + ")" + scaleDetail + ").");
		}

		/// <summary>
		/// Returns whether a main texture was mapped. The target slot is _BaseMap for the lit path
		/// and _EmissionMap for the unlit path.
		/// </summary>
		private bool ApplyMainTexture(Material source, Material converted, string targetPropertyName, GlbMaterialConversion conversion)
		{
			string sourceTextureProperty;
			string texturePropertyName;
			if (!_propertyResolver.TryResolveMainTexture(source, out sourceTextureProperty, out texturePropertyName))
			{
				conversion.Details.Add("Main texture not found.");
				return false;
			}

			Texture texture = source.GetTexture(sourceTextureProperty);
			CopyTexture(source, sourceTextureProperty, converted, targetPropertyName);
			conversion.Details.Add("Mapped main texture (" + sourceTextureProperty + " -> " +
				texture.name + "; " + texturePropertyName + ").");
			return true;
		}

		private Color GetMainColor(Material source, bool allowNameMatch, GlbMaterialConversion conversion)
		{
			string colorProperty;
			string colorPropertyName;
			// On a miss the colour is white, so the texture or emission is left untinted.
			if (!_propertyResolver.TryResolveMainColor(source, allowNameMatch, out colorProperty, out colorPropertyName))
			{
				conversion.Details.Add("Main tint not found.");
				return Color.white;
			}

			Color color = source.GetColor(colorProperty);
			conversion.Details.Add("Mapped main tint (" + colorProperty + " -> _BaseColor tint " + FormatColor(color) + "; " + colorPropertyName + ").");
			return color;
		}

		private void CopyTexture(Material source, string sourcePropertyName, Material converted, string targetPropertyName)
		{
			// Tiling and offset are copied with the texture so UV mapping is unchanged under the
			// new property name.
			converted.SetTexture(targetPropertyName, source.GetTexture(sourcePropertyName));
			converted.SetTextureScale(targetPropertyName, source.GetTextureScale(sourcePropertyName));
			converted.SetTextureOffset(targetPropertyName, source.GetTextureOffset(sourcePropertyName));
		}

		private bool IsUnlitShader(string shaderName)
		{
			// Any shader whose name contains "unlit" in any letter case counts, plus one exact
			// toon shader name.
			return shaderName.ToLowerInvariant().Contains("unlit") || shaderName == "VRChat/Mobile/Toon Lit";
		}

		private void ApplyAlphaMode(Material source, GlbMaterialInfo info, Material converted, GlbMaterialConversion conversion)
		{
			string alphaReason;
			GlbAlphaMode alphaMode = ResolveAlphaMode(source, info, out alphaReason);
			if (alphaMode == GlbAlphaMode.Mask)
			{
				// The cutoff comes from the analyzer when it declared Mask, otherwise from the
				// source _Cutoff, otherwise 0.5.
				float cutoff = info.AlphaMode == GlbAlphaMode.Mask ? info.AlphaCutoff : GetCutoff(source);
				converted.SetFloat("_AlphaClip", 1f);
				converted.SetFloat("_Cutoff", cutoff);
				converted.EnableKeyword("_ALPHATEST_ON");
				converted.SetOverrideTag("RenderType", "TransparentCutout");
				converted.renderQueue = ALPHA_TEST_RENDER_QUEUE;
				conversion.Details.Add("Enabled alpha clipping for double-sided alpha material (" + alphaReason + ", cutoff " + cutoff + ").");
				return;
			}

			if (alphaMode == GlbAlphaMode.Blend)
			{
				// _Surface 1 is URP's transparent surface type, and blend factors 5 and 10 are
				// SrcAlpha and OneMinusSrcAlpha, giving standard alpha blending without depth
				// writes.
				converted.SetFloat("_Surface", 1f);
				converted.SetFloat("_SrcBlend", 5f);
				converted.SetFloat("_DstBlend", 10f);
				converted.SetFloat("_ZWrite", 0f);
				converted.EnableKeyword("_ALPHABLEND_ON");
				converted.SetOverrideTag("RenderType", "Transparent");
				converted.renderQueue = TRANSPARENT_RENDER_QUEUE;
				conversion.Details.Add("Enabled alpha blend from URP transparent shader (" + alphaReason + ").");
			}
		}

		private GlbAlphaMode ResolveAlphaMode(Material source, GlbMaterialInfo info, out string reason)
		{
			// Only materials the analyzer sees as opaque are reclassified from their queue.
			// Example: queue 3000 or above gives Blend, 2450 to 2999 gives Mask, and 2000 stays
			// Opaque.
			if (info.AlphaMode == GlbAlphaMode.Opaque && source.renderQueue >= TRANSPARENT_RENDER_QUEUE)
			{
				reason = "renderQueue " + source.renderQueue + " indicates alpha blend";
				return GlbAlphaMode.Blend;
			}

			if (info.AlphaMode == GlbAlphaMode.Opaque && source.renderQueue >= ALPHA_TEST_RENDER_QUEUE)
			{
				reason = "renderQueue " + source.renderQueue + " indicates alpha clip";
				return GlbAlphaMode.Mask;
			}

			// Otherwise the analyzer's declared mode and reason are used unchanged.
			reason = info.DeclaredAlphaReason;
			return info.AlphaMode == GlbAlphaMode.Opaque ? GlbAlphaMode.Opaque : info.AlphaMode;
		}

		private float GetCutoff(Material source)
		{
			if (source.HasFloat("_Cutoff"))
			{
				// The stored value is clamped into 0 to 1; for example, 1.4 becomes 1.
				return Mathf.Clamp01(source.GetFloat("_Cutoff"));
			}

			return DEFAULT_ALPHA_CUTOFF;
		}

		private void SetDoubleSided(Material material)
		{
			// Zero is CullMode.Off, so both faces render.
			material.SetFloat("_Cull", 0f);
		}

		private Color LimitEmissionIntensity(Color emissionColor, GlbMaterialConversion conversion)
		{
			float maxComponent = emissionColor.maxColorComponent;
			// Example: (4, 2, 1) has maximum 4 and becomes (1, 0.5, 0.25, 1), keeping hue while
			// capping brightness. Alpha is always reset to 1 when limiting.
			if (maxComponent <= MAX_EMISSION_INTENSITY)
			{
				return emissionColor;
			}

			conversion.Details.Add(string.Format("Limited emission intensity from {0} to {1}.", maxComponent, MAX_EMISSION_INTENSITY));
			return new Color(
				emissionColor.r / maxComponent,
				emissionColor.g / maxComponent,
				emissionColor.b / maxComponent,
				1f
			);
		}

		private Material GetDoubleSidedMaterial(Material material, string rendererName, Dictionary<Material, Material> doubleSidedMaterials, ICollection<Object> createdObjects)
		{
			Material doubleSidedMaterial;
			// Cached per converted material, so renderers that end in the same material share one
			// double-sided copy.
			if (doubleSidedMaterials.TryGetValue(material, out doubleSidedMaterial))
			{
				return doubleSidedMaterial;
			}

			doubleSidedMaterial = new Material(material)
			{
				name = material.name
			};
			SetDoubleSided(doubleSidedMaterial);
			createdObjects.Add(doubleSidedMaterial);
			doubleSidedMaterials.Add(material, doubleSidedMaterial);

			// The note attaches to the first conversion whose material name matches, so
			// identically named materials share a record.
			GlbMaterialConversion conversion = Conversions.Find(item => item.MaterialName == material.name);
			if (conversion != null)
			{
				conversion.Details.Add("Created double-sided material for final alpha overlay mesh section of renderer '" + rendererName + "'.");
			}

			return doubleSidedMaterial;
		}

		private string FormatColor(Color color)
		{
			// Each channel is printed with up to three decimals, for example (1, 0.5, 0.333, 1).
			return string.Format("({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", color.r, color.g, color.b, color.a);
		}
	}
}
