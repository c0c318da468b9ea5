/*
 * Serializable record types that mirror the JSON documents of an avatar export folder, grouped by
 * document as the section comments name them: manifest, rig, renderers, materials, avatar, physics
 * and effects. They carry no logic. ContractJsonSerializer.Deserialize<T> fills them through
 * Newtonsoft.Json, which maps JSON keys onto the public fields by name. Records point at each
 * other through string ids and path strings, not object references, so renderers reach meshes and
 * materials, texture references reach textures and audio sources reach clips only by matching
 * those strings. A key missing from a document leaves its field at the default, so most lists
 * arrive as null while the physics and effects lists start out empty.
 */
using System;
using System.Collections.Generic;

namespace RaldaVio.AvatarTransfer.Contract
{
    // Manifest.json

    [Serializable]
    internal class SchemaVersionInfo
    {
        public string SchemaVersion;
    }

    /// <summary>
    /// ExportManifest inherits SchemaVersion, so a manifest can also be deserialized as
    /// SchemaVersionInfo to read just that field, since Newtonsoft.Json skips keys that have no
    /// matching field.
    /// </summary>
    [Serializable]
    internal class ExportManifest : SchemaVersionInfo
    {
        public string AvatarName;
        public string CreatedUtc;
        public string ExporterVersion;
        public ExportSource Source;
        public ExportAttestation Attestation;
        public List<SourceMessage> PreValidationMessages;
        public List<ExportFileEntry> Files;
    }

    [Serializable]
    internal class ExportSource
    {
        public SourcePlatform Kind;
        public string UnityVersion;
    }

    [Serializable]
    internal class ExportAttestation
    {
        public bool OwnsOrIsLicensed;
        public string StatementText;
        public string AttestedUtc;
    }

    [Serializable]
    internal class SourceMessage
    {
        public string Message;
        public string SuggestedFix;
        public MessageSeverity Severity;
    }

    [Serializable]
    internal class ExportFileEntry
    {
        public string Path;
        /// <summary>
        /// A long, so sizes past 2 GiB fit; like Sha256 it is plain data that these types neither
        /// compute nor check.
        /// </summary>
        public long SizeBytes;
        public string Sha256;
    }

    // Rig.json

    [Serializable]
    internal class ExportRigPackage
    {
        public string RootName;
        /// <summary>
        /// A flat list rather than a tree; each record carries its own Path and Name next to its
        /// local transform values and active flag.
        /// </summary>
        public List<TransformData> Transforms;
        public HumanoidData Humanoid;
    }

    [Serializable]
    internal class TransformData
    {
        public string Path;
        public string Name;
        public Vector3Data LocalPosition;
        public QuaternionData LocalRotation;
        public Vector3Data LocalScale;
        public bool IsActive;
    }

    [Serializable]
    internal class HumanoidData
    {
        /// <summary>
        /// Two separate lists: HumanBoneData pairs a humanoid bone name with a Path and a Limit,
        /// while SkeletonBoneData stores a position, rotation and scale per Path.
        /// </summary>
        public List<HumanBoneData> Bones;
        public List<SkeletonBoneData> Skeleton;
        public float UpperArmTwist;
        public float LowerArmTwist;
        public float UpperLegTwist;
        public float LowerLegTwist;
        public float ArmStretch;
        public float LegStretch;
        public float FeetSpacing;
        public bool HasTranslationDoF;
    }

    [Serializable]
    internal class HumanBoneData
    {
        public string HumanBoneName;
        public string Path;
        public Limit Limit;
    }

    [Serializable]
    internal class Limit
    {
        public bool UseDefaultValues;
        /// <summary>
        /// Min, Max and Center are Vector3Data structs, so when absent they read as zero vectors
        /// rather than null.
        /// </summary>
        public Vector3Data Min;
        public Vector3Data Max;
        public Vector3Data Center;
        public float AxisLength;
    }

    [Serializable]
    internal class SkeletonBoneData
    {
        public string Path;
        public Vector3Data Position;
        public QuaternionData Rotation;
        public Vector3Data Scale;
    }

    // Renderers.json

    [Serializable]
    internal class ExportRendererPackage
    {
        /// <summary>
        /// Meshes and Renderers are linked only through MeshId strings: a RendererData names the
        /// MeshEntry whose MeshId it carries.
        /// </summary>
        public List<MeshEntry> Meshes;
        public List<RendererData> Renderers;
    }

    [Serializable]
    internal class MeshEntry
    {
        public string MeshId;
        public string Name;
        public string File;
    }

    [Serializable]
    internal class RendererData
    {
        public string Path;
        public string MeshId;
        public RendererKind Kind;
        public bool Enabled;
        public ShadowCastingType CastShadows;
        public bool ReceiveShadows;
        public string ProbeAnchorPath;
        /// <summary>
        /// One id per material slot in list order; ContractDocument.FallbackMaterialId can stand in
        /// a slot instead of a real MaterialData id.
        /// </summary>
        public List<string> MaterialIds;
        /// <summary>
        /// Skinning is a class, so it is null when a renderer record has no Skinning key.
        /// </summary>
        public SkinningData Skinning;
    }

    [Serializable]
    internal class SkinningData
    {
        /// <summary>
        /// Bones are listed as path strings; RootBonePath is a separate path, not an index into
        /// this list.
        /// </summary>
        public List<string> BonePaths;
        public string RootBonePath;
        public BoundsData LocalBounds;
        public bool UpdateWhenOffscreen;
        public SkinWeightQuality Quality;
        /// <summary>
        /// Weights are keyed by blend shape Name, not by position in the mesh's shape list.
        /// </summary>
        public List<BlendShapeWeightData> BlendShapeWeights;
    }

    [Serializable]
    internal class BlendShapeWeightData
    {
        public string Name;
        public float Weight;
    }

    // Materials.json

    [Serializable]
    internal class ExportMaterialPackage
    {
        public List<TextureData> Textures;
        public List<MaterialData> Materials;
    }

    [Serializable]
    internal class TextureData
    {
        public string TextureId;
        public string Name;
        public string File;
        public int Width;
        public int Height;
        public ColorSpaceType ColorSpace;
        public bool HasAlpha;
        public bool IsNormalMap;
        public bool MipmapsEnabled;
        public bool AlphaIsTransparency;
        public TextureWrapMode WrapModeU;
        public TextureWrapMode WrapModeV;
        public TextureFilterMode FilterMode;
        public int AnisoLevel;
    }

    /// <summary>Texture id values with a meaning of their own.</summary>
    internal static class TextureId
    {
        /// <summary>A texture property that is set to no texture.</summary>
        public const string None = "";
    }

    [Serializable]
    internal class TextureReference
    {
        /// <summary>
        /// Names a TextureData by its TextureId; Scale and Offset are structs, so an absent Scale
        /// reads as (0,0), not (1,1).
        /// </summary>
        public string TextureId;
        public Vector2Data Scale;
        public Vector2Data Offset;
    }

    [Serializable]
    internal class MaterialData
    {
        public string MaterialId;
        public string Name;
        public string ShaderName;
        public ShaderFamily Family;
        public string FamilyVersion;
        public MaterialRenderMode RenderMode;
        public int RenderQueue;
        public CullModeType Cull;
        public List<string> Keywords;
        /// <summary>
        /// RawProperties holds exported properties by name, while Common and Toon hold selected
        /// values in fixed fields.
        /// </summary>
        public List<MaterialPropertyData> RawProperties;
        public CommonMaterialData Common;
        public MaterialToonBlock Toon;
    }

    [Serializable]
    internal class MaterialPropertyData
    {
        /// <summary>
        /// Name plus one field for each value shape; fields the JSON omits keep their defaults: 0,
        /// a zero Vector4Data or a null TextureValue.
        /// </summary>
        public string Name;
        public MaterialPropertyKind Kind;
        public float FloatValue;
        public int IntValue;
        public Vector4Data VectorValue;
        public TextureReference TextureValue;
    }

    [Serializable]
    internal class CommonMaterialData
    {
        public TextureReference MainTexture;
        public ColorData MainColor;
        public TextureReference NormalMap;
        public float NormalScale;
        public float Metallic;
        public float Smoothness;
        public TextureReference MetallicGlossMap;
        public TextureReference OcclusionMap;
        public float OcclusionStrength;
        public ColorData EmissionColor;
        public float EmissionStrength;
        public TextureReference EmissionMap;
        public TextureReference EmissionMask;
        public TextureChannel EmissionMaskChannel;
        public bool IsEmissionMaskInverted;
        public bool IsEmissionMapAlphaUsed;
        public float EmissionBaseColorBlend;
        public float AlphaCutoff;
    }

    [Serializable]
    internal class MaterialToonBlock
    {
        /// <summary>
        /// Outline, RimLight and Matcap share one shape: an Enabled flag plus an optional mask
        /// texture, the channel read from it and an inversion flag.
        /// </summary>
        public ToonEffectData Outline;
        public ToonEffectData RimLight;
        public ToonEffectData Matcap;
    }

    [Serializable]
    internal class ToonEffectData
    {
        public bool Enabled;
        public TextureReference Mask;
        public TextureChannel MaskChannel;
        public bool IsMaskInverted;
    }

    // Avatar.json

    [Serializable]
    internal class ExportAvatarPackage
    {
        public Vector3Data ViewPosition;
        public LipSync LipSync;
        public EyeLook EyeLook;
    }

    [Serializable]
    internal class LipSync
    {
        public LipSyncStyle Mode;
        public string JawBonePath;
        public QuaternionData JawClosedRotation;
        public QuaternionData JawOpenRotation;
        /// <summary>
        /// Pairs a renderer path with a blend shape name on that renderer, because a name alone
        /// does not say which renderer holds it.
        /// </summary>
        public HasBlendShape MouthOpenBlendShape;
        public string VisemeRendererPath;
        public List<VisemeMapping> Visemes;
    }

    [Serializable]
    internal class HasBlendShape
    {
        public string RendererPath;
        public string BlendShapeName;
    }

    [Serializable]
    internal class VisemeMapping
    {
        /// <summary>
        /// Viseme is a free string rather than an enum, so any name in the JSON is accepted at this
        /// level.
        /// </summary>
        public string Viseme;
        public string BlendShapeName;
    }

    [Serializable]
    internal class EyeLook
    {
        public bool Enabled;
        public EyelidType EyelidType;
        public string LeftEyePath;
        public string RightEyePath;
        /// <summary>
        /// Each gaze direction is an EyeBone pose holding left and right rotations plus a Linked
        /// flag.
        /// </summary>
        public EyeBone EyesLookingStraight;
        public EyeBone EyesLookingLeft;
        public EyeBone EyesLookingRight;
        public EyeBone EyesLookingUp;
        public EyeBone EyesLookingDown;
        public string BlinkBlendShapeName;
        public string EyelidRendererPath;
        public string LookingUpBlendShapeName;
        public string LookingDownBlendShapeName;
    }

    [Serializable]
    internal class EyeBone
    {
        public QuaternionData Left;
        public QuaternionData Right;
        public bool Linked;
    }

    // Physics.json: the converter only counts the PhysBones.

    [Serializable]
    internal class ExportPhysicsPackage
    {
        /// <summary>
        /// Elements are typed object, so Newtonsoft.Json keeps each one as an untyped JSON token;
        /// the initializer leaves an empty list when the key is absent.
        /// </summary>
        public List<object> PhysBones = new List<object>();
    }

    // Effects.json

    [Serializable]
    internal class ExportEffectsPackage
    {
        /// <summary>
        /// All four lists start empty, so a document that omits a key yields an empty list rather
        /// than null.
        /// </summary>
        public List<TrailRendererData> TrailRenderers = new List<TrailRendererData>();
        public List<LineRendererData> LineRenderers = new List<LineRendererData>();
        public List<AudioSourceData> AudioSources = new List<AudioSourceData>();
        public List<AudioClipData> AudioClips = new List<AudioClipData>();
    }

    /// <summary>What trail and line renderers share.</summary>
    [Serializable]
    internal class EffectRendererData
    {
        /// <summary>
        /// In JSON these shared fields sit flat beside each subclass's own fields; WidthCurve and
        /// ColorGradient are classes and can be null.
        /// </summary>
        public string Path;
        public bool Enabled;
        public ShadowCastingType CastShadows;
        public bool ReceiveShadows;
        public List<string> MaterialIds;
        public float WidthMultiplier;
        public AnimationCurveData WidthCurve;
        public GradientData ColorGradient;
        public int CornerVertexCount;
        public int CapVertexCount;
        public LineAlignmentType Alignment;
        public LineTextureType TextureMode;
        public Vector2Data TextureScale;
        public bool GenerateLightingData;
    }

    [Serializable]
    internal class TrailRendererData : EffectRendererData
    {
        public float Time;
        public float MinVertexDistance;
        public bool Emitting;
    }

    [Serializable]
    internal class LineRendererData : EffectRendererData
    {
        public bool UseWorldSpace;
        public bool Loop;
        public List<Vector3Data> Positions;
    }

    [Serializable]
    internal class AudioSourceData
    {
        public string Path;
        public bool Enabled;
        /// <summary>
        /// Names an AudioClipData by its ClipId rather than embedding the clip.
        /// </summary>
        public string ClipId;
        public float Volume;
        public float Pitch;
        public bool Loop;
        public bool PlayOnAwake;
        public bool Mute;
        public int Priority;
        public float StereoPan;
        public float SpatialBlend;
        public float ReverbZoneMix;
        public float DopplerLevel;
        public float Spread;
        public float MinDistance;
        public float MaxDistance;
        public AudioRolloffType RolloffMode;
        public AnimationCurveData CustomRolloffCurve;
    }

    [Serializable]
    internal class AudioClipData
    {
        public string ClipId;
        public string Name;
        public string File;
    }
}
