/*
 * Avatar bundle record that adds the avatar's gender, with the avatar gender and tag enums.
 */
using System;

namespace RaldaVio.Bundles.Avatars
{
    [Serializable]
    public class AvatarDTO : AssetBundleDTO
    {
        public AvatarGenderType Gender;
    }

    public enum AvatarGenderType
    {
        Undefined,
        RaldaVio
    }

    [Flags]
    public enum AvatarTagType : ulong
    {
        None = 0
    }
}
