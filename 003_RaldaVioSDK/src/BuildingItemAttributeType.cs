/*
 * Lists building item features; serialized values are positions, so new members go at the end.
 */
using System;

namespace RaldaVio.SDK
{
    [Serializable]
    public enum BuildingItemAttributeType
    {
        SIMPLIFIED_LOD,
        DOOR_INTERACTION,
        SITTING_INTERACTION,
        CUSTOM_SHADERS,
        CUSTOM_ANIMATION,
        LIGHT_SOURCE,
    }
}
