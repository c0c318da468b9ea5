/*
 * Bundles up to three emission-related textures, an emission map, an emission mask and a main
 * texture, any of which may be null, and exposes them in that fixed priority order.
 */
using System.Collections.Generic;
using System.Linq;
using RaldaVio.AvatarTransfer.Contract;
namespace RaldaVio.SDK.Editor.AvatarConversion;
[System.Serializable]
internal class CombinedEmissionSources
{
public IEnumerable<TextureData> Textures
{
get
{
var textures = new[] { EmissionMap, EmissionMask, MainTexture };
// Order is kept and nulls are dropped, so the sequence can be empty.
return textures.Where(texture => texture != null);
}
}
/// <summary>
/// Same priority as Textures; yields null only when all three are null.
/// </summary>
public TextureData SettingsSource => EmissionMap ?? EmissionMask ?? MainTexture;
public TextureData EmissionMap { get; }
public TextureData EmissionMask { get; }
public TextureData MainTexture { get; }
public CombinedEmissionSources(TextureData emissionMap, TextureData emissionMask, TextureData mainTexture)
{
EmissionMap = emissionMap;
EmissionMask = emissionMask;
MainTexture = mainTexture;
}
}
