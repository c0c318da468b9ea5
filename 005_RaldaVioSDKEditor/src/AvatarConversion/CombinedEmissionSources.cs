using System.Collections.Generic;
using System.Linq;
using RaldaVio.AvatarTransfer.Contract;
namespace RaldaVio.SDK.Editor.AvatarConversion;
[System.Serializable]
internal class CombinedEmissionSources
{
public IEnumerable<SerializableImage> Textures
{
get
{
var textures = new[] { EmissionMap, EmissionMask, MainTexture };
return textures.Where(texture => texture != null);
}
}
public SerializableImage SettingsSource => EmissionMap ?? EmissionMask ?? MainTexture;
public SerializableImage EmissionMap { get; }
public SerializableImage EmissionMask { get; }
public SerializableImage MainTexture { get; }
public CombinedEmissionSources(SerializableImage emissionMap, SerializableImage emissionMask, SerializableImage mainTexture)
{
EmissionMap = emissionMap;
EmissionMask = emissionMask;
MainTexture = mainTexture;
}
}
