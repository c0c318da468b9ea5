/*
 * Avatar bundle record that adds the avatar's gender, with the avatar gender and tag enums.
 * The first commit held no tags; these are plain stand-in tags, one bit each from bit 1 up (the tag count skips bit 0).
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
        None = 0,
        Human = 1 << 1,
        Animal = 1 << 2,
        Robot = 1 << 3,
        Fantasy = 1 << 4
    }
}
