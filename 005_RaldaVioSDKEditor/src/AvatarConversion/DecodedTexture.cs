/*
 * Holds decoded pixels in row-major order and samples them bilinearly, converting sRGB colour
 * channels to linear through the lookup table while alpha stays linear.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
namespace RaldaVio.SDK.Editor.AvatarConversion;
internal class DecodedTexture
{
private readonly Color32[] _pixels;
private readonly bool _isSrgb;
private readonly SrgbLookupTable _srgbTable;
public int Width { get; }
public int Height { get; }
public Color Sample(float u, float v)
{
// The half-texel shift puts pixel centres at whole coordinates, e.g. Width 4 and u 0.5 give x 1.5,
// blending pixels 1 and 2 equally.
var x = Mathf.Clamp(u * Width - 0.5f, 0f, Width - 1);
var y = Mathf.Clamp(v * Height - 0.5f, 0f, Height - 1);
var x0 = (int)x;
var y0 = (int)y;
// At the last column or row the neighbour clamps to the edge texel instead of wrapping.
var x1 = Math.Min(x0 + 1, Width - 1);
var y1 = Math.Min(y0 + 1, Height - 1);
var tx = x - x0;
var ty = y - y0;
var top = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x1, y0), tx);
var bottom = Color.LerpUnclamped(GetPixel(x0, y1), GetPixel(x1, y1), tx);
return Color.LerpUnclamped(top, bottom, ty);
}
private Color GetPixel(int x, int y)
{
// Row y starts at index y * Width.
var pixel = _pixels[y * Width + x];
if (_isSrgb)
{
return new(
_srgbTable.ToLinear(pixel.r),
_srgbTable.ToLinear(pixel.g),
_srgbTable.ToLinear(pixel.b),
pixel.a / 255f);
}
return new(pixel.r / 255f, pixel.g / 255f, pixel.b / 255f, pixel.a / 255f);
}
/// <summary>
/// Counts pixels with alpha strictly between the limits; an empty pixel array gives 0/0, which is
/// NaN.
/// </summary>
public float GetPartialAlphaRatio(byte transparentLimit, byte opaqueLimit)
{
var partialAlphaCount = 0;
foreach (var pixel in _pixels)
{
if (pixel.a <= transparentLimit)
continue;
if (pixel.a >= opaqueLimit)
continue;
partialAlphaCount++;
}
return (float)partialAlphaCount / _pixels.Length;
}
public DecodedTexture(int width, int height, Color32[] pixels, bool isSrgb, SrgbLookupTable srgbTable)
{
Width = width;
Height = height;
_pixels = pixels;
_isSrgb = isSrgb;
_srgbTable = srgbTable;
}
}
