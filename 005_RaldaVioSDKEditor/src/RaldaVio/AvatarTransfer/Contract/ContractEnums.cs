/*
 * Serializable enums shared by the avatar transfer contract, covering versions, lip sync, texture
 * sampling and sources, material modes and properties, rendering, physics limits, audio, export
 * categories and schema checks. The types carry no logic; what matters is their numbering, since a
 * zero-initialized field takes the member whose value is 0, and several sets use the same numbers
 * as Unity's own enums.
 */
using System;

namespace RaldaVio.AvatarTransfer.Contract
{
    /// <summary>
    /// Numbers rise with the version, so 1.1 compares greater than 1.0; an unset field reads as
    /// 1.0.
    /// </summary>
    [Serializable]
    internal enum ContractVersion
    {
        Version_1_0 = 0,
        Version_1_1 = 1,
    }

    [Serializable]
    internal enum LipSyncStyle
    {
        Default = 0,
        JawFlapBone = 1,
        JawFlapBlendShape = 2,
        VisemeBlendShape = 3,
        VisemeParameterOnly = 4,
    }

    /// <summary>
    /// Point 0, Bilinear 1 and Trilinear 2 match Unity's FilterMode, just as Repeat through
    /// MirrorOnce below match Unity's TextureWrapMode.
    /// </summary>
    [Serializable]
    internal enum TextureFilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2,
    }

    [Serializable]
    internal enum VertexColorType
    {
        None = 0,
        Color32 = 1,
        Color = 2,
    }

    [Serializable]
    internal enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3,
    }

    /// <summary>
    /// Replace is 0 here, but Add is 0 in ValueBlendMode, so unset fields of the two enums default
    /// to different blends.
    /// </summary>
    [Serializable]
    internal enum TextureBlendMode
    {
        Replace = 0,
        Add = 1,
        Multiply = 2,
        Screen = 3,
    }

    [Serializable]
    internal enum ImmobileType
    {
        AllMotion = 0,
        World = 1,
    }

    [Serializable]
    internal enum RenderPipelineType
    {
        Unknown = 0,
        BuiltIn = 1,
        Universal = 2,
        HighDefinition = 3,
    }

    [Serializable]
    internal enum MaterialRenderMode
    {
        Opaque = 0,
        Cutout = 1,
        Fade = 2,
        Transparent = 3,
        Additive = 4,
        Multiplicative = 5,
    }

    [Serializable]
    internal enum ColliderShapeType
    {
        Sphere = 0,
        Capsule = 1,
        Plane = 2,
    }

    /// <summary>
    /// Same names and numbers as Unity's ShadowCastingMode.
    /// </summary>
    [Serializable]
    internal enum ShadowCastingType
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3,
    }

    [Serializable]
    internal enum GradientBlendMode
    {
        Blend = 0,
        Fixed = 1,
        PerceptualBlend = 2,
    }

    [Serializable]
    internal enum IntegrationType
    {
        Simplified = 0,
        Advanced = 1,
    }

    [Serializable]
    internal enum EyelidType
    {
        None = 0,
        Bones = 1,
        Blendshapes = 2,
    }

    [Serializable]
    internal enum MaterialPropertyKind
    {
        Float = 0,
        Range = 1,
        Int = 2,
        Color = 3,
        Vector = 4,
        Texture = 5,
    }

    [Serializable]
    internal enum ValueBlendMode
    {
        Add = 0,
        Replace = 1,
        Multiply = 2,
    }

    [Serializable]
    internal enum LineAlignmentType
    {
        View = 0,
        TransformZ = 1,
    }

    [Serializable]
    internal enum LimitType
    {
        None = 0,
        Angle = 1,
        Hinge = 2,
        Polar = 3,
    }

    [Serializable]
    internal enum ColorSpaceType
    {
        Srgb = 0,
        Linear = 1,
    }

    /// <summary>
    /// Matches Unity's IndexFormat, so an unset field means 16-bit indices.
    /// </summary>
    [Serializable]
    internal enum IndexFormatType
    {
        UInt16 = 0,
        UInt32 = 1,
    }

    [Serializable]
    internal enum TextureSourceKind
    {
        SourceFile = 0,
        DecodedSourceFile = 1,
        GpuReadback = 2,
    }

    [Serializable]
    internal enum TextureChannel
    {
        Red = 0,
        Green = 1,
        Blue = 2,
        Alpha = 3,
        /// <summary>
        /// Rgba selects all four channels at once rather than a single one.
        /// </summary>
        Rgba = 4,
    }

    [Serializable]
    internal enum MultiChildType
    {
        Ignore = 0,
        First = 1,
        Average = 2,
    }

    [Serializable]
    internal enum LineTextureType
    {
        Stretch = 0,
        Tile = 1,
        DistributePerSegment = 2,
        RepeatPerSegment = 3,
        Static = 4,
    }

    [Serializable]
    internal enum CullModeType
    {
        Off = 0,
        Front = 1,
        Back = 2,
    }

    [Serializable]
    internal enum AvatarGender
    {
        Male = 0,
        Female = 1,
        /// <summary>
        /// None is 2, so an unset field reads as Male rather than None.
        /// </summary>
        None = 2,
    }

    [Serializable]
    internal enum RendererKind
    {
        SkinnedMesh = 0,
        Mesh = 1,
    }

    [Serializable]
    [Flags]
    internal enum ContentScope
    {
        Nothing = 0,
        Avatar = 1,
        World = 2,
        /// <summary>
        /// Everything is -1, with all bits set, so it contains Avatar, World and any bit added
        /// later; Avatar | World gives 3, which does not equal Everything.
        /// </summary>
        Everything = -1,
    }

    [Serializable]
    internal enum AnimationWrapType
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        /// <summary>
        /// Powers of two as in Unity's WrapMode, but with no Flags attribute, so a combination such
        /// as 3 is no named member.
        /// </summary>
        PingPong = 4,
        ClampForever = 8,
    }

    [Serializable]
    internal enum ShaderFamily
    {
        Unknown = 0,
        Standard = 1,
        Poiyomi = 2,
        LilToon = 3,
        VRChatMobile = 4,
        Eyes = 5,
        EyeHighlight = 6,
    }

    [Serializable]
    internal enum ExportCategory
    {
        /// <summary>
        /// Unknown is -1, so an unset field reads as AvatarDescriptor, not Unknown; in
        /// SourcePlatform an unset field likewise reads as Generic.
        /// </summary>
        Unknown = -1,
        AvatarDescriptor = 0,
        Materials = 1,
        Physics = 2,
        Rig = 3,
        Renderers = 4,
        Mesh = 5,
        Texture = 6,
        Effects = 7,
        Audio = 8,
    }

    [Serializable]
    internal enum SourcePlatform
    {
        Unknown = -1,
        Generic = 0,
        VRChat = 1,
    }

    [Serializable]
    internal enum FadeDirection
    {
        None = 0,
        In = 1,
        Out = 2,
        /// <summary>
        /// Both is 3, which equals In | Out numerically, though the enum has no Flags attribute.
        /// </summary>
        Both = 3,
    }

    [Serializable]
    internal enum BoolState
    {
        False = 0,
        True = 1,
        Other = 2,
    }

    [Serializable]
    internal enum MessageSeverity
    {
        Info = 0,
        Warning = 1,
        Error = 2,
    }

    [Serializable]
    internal enum SchemaCompatibility
    {
        Compatible = 0,
        NewerMinorVersion = 1,
        UnsupportedMajorVersion = 2,
        InvalidVersion = 3,
    }

    [Serializable]
    internal enum AudioRolloffType
    {
        /// <summary>
        /// Same names and numbers as Unity's AudioRolloffMode.
        /// </summary>
        Logarithmic = 0,
        Linear = 1,
        Custom = 2,
    }

    [Serializable]
    internal enum SkinWeightQuality
    {
        /// <summary>
        /// Bone members equal their bone count of 1, 2 or 4; Auto is 0, and 3 has no member.
        /// </summary>
        Auto = 0,
        Bone1 = 1,
        Bone2 = 2,
        Bone4 = 4,
    }
}
