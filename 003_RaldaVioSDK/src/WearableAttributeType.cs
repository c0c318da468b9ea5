/*
 * Lists wearable features; serialized by position, so member order matters.
 */
using System;

namespace RaldaVio.SDK
{
    [Serializable]
    public enum WearableAttributeType
    {
        CUSTOM_SHADERS,
        CUSTOM_ANIMATION,
        DYNAMIC_BONES,
        MAGICA_CLOTH,
        AUTO_WEARING,
    }
}
