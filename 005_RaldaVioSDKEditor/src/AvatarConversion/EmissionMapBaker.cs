/*
 * Bakes the emission map, mask and a tint from the main color into one opaque RGB texture that the
 * caller must destroy. Width and height are each the largest present source dimension, capped at
 * 4096. Every source is sampled at the same normalized pixel-center UV, so sources of different
 * resolutions line up. Each pixel's color is then converted to sRGB bytes through the lookup
 * table.
 */
using System;
using System.Linq;
using UnityEngine;
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
	internal class EmissionMapBaker
	{
		private const int MAX_SIZE = 4096;
		private readonly SrgbLookupTable _srgbTable;

		public EmissionMapBaker(SrgbLookupTable srgbTable)
		{
			_srgbTable = srgbTable;
		}

		/// <summary>
		/// Starts at 1, so a call with no sources yields 1. For example, sizes 512 and 8192 give
		/// 4096.
		/// </summary>
		public int GetBakedSize(System.Collections.Generic.IEnumerable<int> sourceSizes)
		{
			int size = 1;
			foreach (int value in sourceSizes)
			{
				size = Math.Max(size, value);
			}

			return Math.Min(size, MAX_SIZE);
		}

		public Texture2D Bake(CommonMaterialData common, DecodedTexture emissionMap, DecodedTexture emissionMask, DecodedTexture mainTexture)
		{
			DecodedTexture[] sources = new[] { emissionMap, emissionMask, mainTexture };
			int width = GetSize(sources, source => source.Width);
			int height = GetSize(sources, source => source.Height);
			Color mainColor = ContractConverter.ToColor(common.MainColor).linear;
			float blend = Mathf.Clamp01(common.EmissionBaseColorBlend);
			Color32[] pixels = new Color32[width * height];
			for (int y = 0; y < height; y++)
			{
				// Samples pixel centers: with height 4, row 0 samples v = 0.125.
				float v = (y + 0.5f) / height;
				for (int x = 0; x < width; x++)
				{
					float u = (x + 0.5f) / width;
					// Without an emission map the base is white, so only the mask and tint shape
					// the result.
					Color color = Color.white;

					if (emissionMap != null)
					{
						Color sample = emissionMap.Sample(u, v);
						// When the flag is set, the color is scaled by its alpha, so transparent
						// texels emit nothing.
						color = common.IsEmissionMapAlphaUsed ? sample * sample.a : sample;
					}

					if (emissionMask != null)
					{
						color *= GetMaskFactor(emissionMask.Sample(u, v), common.EmissionMaskChannel, common.IsEmissionMaskInverted);
					}

					// Blend 0 skips tinting. Blend 1 multiplies fully by main texture times main
					// color, and 0.5 multiplies by the midpoint between white and that base color.
					if (blend > 0f)
					{
						Color main = mainTexture == null ? Color.white : mainTexture.Sample(u, v);
						Color baseColor = main * mainColor;
						color *= Color.Lerp(Color.white, baseColor, blend);
					}

					// Alpha is discarded; the output is always fully opaque RGB24.
					pixels[y * width + x] = new Color32(_srgbTable.ToSrgb(color.r), _srgbTable.ToSrgb(color.g), _srgbTable.ToSrgb(color.b), byte.MaxValue);
				}
			}

			Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false, false);
			texture.SetPixels32(pixels);
			texture.Apply(false);
			return texture;
		}

		private int GetSize(DecodedTexture[] sources, Func<DecodedTexture, int> getSize)
		{
			return GetBakedSize(sources.Where(source => source != null).Select(getSize));
		}

		/// <summary>
		/// Red and any unlisted channel read red. Rgba uses the whole sample scaled by its alpha.
		/// Inverting subtracts the factor from white.
		/// </summary>
		private Color GetMaskFactor(Color sample, TextureChannel channel, bool isInverted)
		{
			Color value;
			switch (channel)
			{
				case TextureChannel.Green:
					value = Gray(sample.g);
					break;
				case TextureChannel.Blue:
					value = Gray(sample.b);
					break;
				case TextureChannel.Alpha:
					value = Gray(sample.a);
					break;
				case TextureChannel.Rgba:
					value = sample * sample.a;
					break;
				default:
					value = Gray(sample.r);
					break;
			}

			return isInverted ? Color.white - value : value;
		}

		private Color Gray(float value)
		{
			return new Color(value, value, value, 1f);
		}
	}
}
