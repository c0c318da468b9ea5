/*
 * Lists avatar content features; serialized fields store each member's integer position, so member
 * order matters.
 */
using System;

namespace RaldaVio.SDK
{
    [Serializable]
    public enum AvatarAttributeType
    {
        CUSTOM_ANIMATION,
        DYNAMIC_BONES,
        LIP_TRACKING,
        FINGER_TRACKING,
        FACE_TRACKING,
        CUSTOM_SHADERS,
        LIGHT_SOURCE,
        MAGICA_CLOTH,
    }
}
