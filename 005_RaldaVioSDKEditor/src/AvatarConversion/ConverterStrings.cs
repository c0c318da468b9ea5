/*
 * Holds the fixed texts, format strings, file names and style class names the Avatar Converter
 * uses, grouped into static classes by where they appear; nothing here computes anything. Many
 * entries are composite format strings whose {0}, {1} and {2} slots the caller fills. Others are
 * fragments joined in order around a name, count or path, so their leading and trailing spaces,
 * quotes and newlines are part of the text. Messages is built from
 * AvatarConversionInfo.LOG_PREFIX. VISEMES gives the order in which viseme blend shape ids are
 * kept.
 */
namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>Texts of the Avatar Converter window.</summary>
    internal static class Strings
    {
        public const string ConverterGuideIntro = "The Avatar Converter rebuilds an avatar exported from another Unity project as a Dorranix avatar in this project.";
        public const string ConverterGuideStep1 = "Open the avatar's project in Unity with the avatar exporter installed.";
        public const string ConverterGuideStep2 = "Press \"Export Avatar for Avatar Converter\" in the avatar uploader.";
        public const string ConverterGuideStep3 = "The export is saved as a folder in the exports folder.";
        public const string ConverterGuideStep4 = "Come back here, pick the export and press Convert.";
        public const string ConverterGuideVideoTitle = "How it works";
        public const string ConverterGuideDocsButton = "Open the guide";
        public const string ConverterGuideDocsUrl = "https://support.example/hc/en-us/Knowledgebase/sdk-tutorials";
        public const string ConverterGuideOpenExportFolder = "Open exports folder";
        /// <summary>
        /// The leading underscore is part of the value and ends up in whatever name this is joined
        /// to.
        /// </summary>
        public const string UnityFolderSuffix = "_Unity";
        /// <summary>
        /// This has the same value as ExportFolderContract.MANIFEST_FILE_NAME below. The two are
        /// separate constants, so changing one leaves the other as it was.
        /// </summary>
        public const string ImportManifestFile = "Manifest.json";
        /// <summary>
        /// Formatted with 2048 and 16, this gives "2048 (16 MB)".
        /// </summary>
        public const string MaxTextureSizeChoice = "{0} ({1} MB)";
        public const string RecommendedBadge = "Recommended";
        /// <summary>
        /// Formatted with 3 and 5, this gives "3/5 materials".
        /// </summary>
        public const string AvatarShaderSummaryFormat = "{0}/{1} materials";
        public const string MaterialColumnName = "Material";
        public const string MaterialColumnSource = "Source";
        public const string MaterialColumnTarget = "Target";
        public const string MaterialColumnNote = "Note";
        /// <summary>
        /// Arguments A, B and C give "A instead of B, which can't convert C".
        /// MaterialNoteMissingShader uses only two of these slots in the same way.
        /// </summary>
        public const string MaterialNoteReplacedWithOverride = "{0} instead of {1}, which can't convert {2}";
        public const string MaterialNoteMissingShader = "{0} instead of {1}, which is not installed";
        public const string MaterialNoteExact = "Copied exactly to {0}";
        public const string MaterialNoteKept = "{0} keeps the look of {1}";
        public const string SourceShaderVrcMobile = "VRChat Mobile";
        public const string ShaderFamilyLilToon = "lilToon";
        public const string MaterialTargetExact = "{0} (exact)";
        /// <summary>
        /// The format puts a space after {0} and a period after {1} but no period after {0}, so the
        /// text in {0} has to end its own sentence.
        /// </summary>
        public const string TextureSizeUniformNoteWithMixedReductions = "{0} Reduced: {1}.";
        /// <summary>
        /// MaterialTextureSizeFitLimit wraps its argument in double quotes, so 1024 becomes "1024".
        /// MaterialTextureSizeLimitFormat returns its argument unchanged.
        /// MaterialTextureSizeSuggestedAny has a space on each side, so two quoted sizes joined
        /// with it read "512" or "1024".
        /// </summary>
        public const string MaterialTextureSizeFitLimit = "\"{0}\"";
        public const string MaterialTextureSizeLimitFormat = "{0}";
        public const string MaterialTextureSizeSuggestedAny = " or ";
    }

    /// <summary>Style classes of the converter's elements.</summary>
    internal static class StyleClasses
    {
        /// <summary>
        /// Every value in this class starts with converter-. DangerButton is the Button value plus
        /// a --danger modifier, and it is a separate class name, not a suffix that gets added to
        /// Button at run time.
        /// </summary>
        public const string Heading = "converter-heading";
        public const string HeadingText = "converter-heading-text";
        public const string DescriptionText = "converter-description";
        public const string Chip = "converter-chip";
        public const string EmptyState = "converter-empty";
        public const string Tag = "converter-tag";
        public const string TagText = "converter-tag-text";
        public const string ReportItem = "converter-report-item";
        public const string ReportItemText = "converter-report-item-text";
        public const string ActionText = "converter-action";
        public const string ErrorText = "converter-error";
        public const string Row = "converter-row";
        public const string SecondaryText = "converter-secondary";
        public const string StrongText = "converter-strong";
        public const string ButtonRow = "converter-button-row";
        public const string Button = "converter-button";
        public const string DangerButton = "converter-button--danger";
        public const string Step = "converter-step";
        public const string StepNumber = "converter-step-number";
        public const string StepText = "converter-step-text";
    }

    /// <summary>Style classes of the materials page.</summary>
    internal static class ElementClasses
    {
        /// <summary>
        /// HIDDEN is the only value here without a shader- or material- prefix.
        /// </summary>
        public const string HIDDEN = "hidden";
        public const string SHADER_CARD = "shader-card";
        /// <summary>
        /// Modifier classes are the base value plus a --suffix. SHADER_CARD_SELECTED and
        /// SHADER_CARD_MISSING extend SHADER_CARD, MATERIAL_HEADER extends MATERIAL_ROW, and
        /// MATERIAL_TARGET_FIELD_OVERRIDEN extends MATERIAL_TARGET_FIELD.
        /// </summary>
        public const string SHADER_CARD_SELECTED = "shader-card--selected";
        public const string SHADER_CARD_MISSING = "shader-card--missing";
        public const string SHADER_CARD_HEADER = "shader-card-header";
        public const string SHADER_NAME = "shader-name";
        public const string SHADER_RECOMMENDED_BADGE = "shader-badge--recommended";
        public const string SHADER_MISSING_BADGE = "shader-badge--missing";
        public const string SHADER_DESCRIPTION = "shader-description";
        public const string SHADER_SUMMARY = "shader-summary";
        public const string MATERIAL_ROW = "material-row";
        public const string MATERIAL_HEADER = "material-row--header";
        public const string MATERIAL_NAME = "material-name";
        public const string MATERIAL_SOURCE = "material-source";
        public const string MATERIAL_TARGET_FIELD = "material-target";
        public const string MATERIAL_TARGET_FIELD_OVERRIDEN = "material-target--overridden";
        public const string MATERIAL_NOTE = "material-note";
    }

    /// <summary>Texts of the Poiyomi target.</summary>
    internal static class Poiyomi
    {
        public const string Name = "Poiyomi Toon";
        public const string Description = "Poiyomi Toon shader: the materials keep their Poiyomi settings.";
        public const string UrpOnly = "Needs the URP version of Poiyomi.";
        public const string URPPackageNotInstalled = "URP package not installed";
        /// <summary>
        /// This ends in "at " so the location joined after it follows directly.
        /// </summary>
        public const string OnlyBuiltInShaderPresent = "Only the Built-in render pipeline Poiyomi was found at ";
        /// <summary>
        /// This ends in a newline, so any text joined after it starts on the next line, as with
        /// NotFound.
        /// </summary>
        public const string NeedsUrpPackage = "The converter needs Poiyomi Toon URP.\n";
        public const string NotInstalled = "Not installed";
        public const string NotFound = "Poiyomi Toon URP was not found in this project.\n";
        public const string DuplicatesFound = "Ambiguous install";
        /// <summary>
        /// Formatted with 2 and "A, B", this reads "Need exactly one Poiyomi Toon URP. Found 2: A,
        /// B. Remove all but one of them."
        /// </summary>
        public const string DuplicatesDetected = "Need exactly one Poiyomi Toon URP. Found {0}: {1}. Remove all but one of them.";
        public const string Installed = "Installed";
        /// <summary>
        /// This ends with a space so that a joined location follows it. ShaderIsMissing ends the
        /// same way before a material name.
        /// </summary>
        public const string FoundAt = "Found ";
        public const string ShaderIsMissing = "The Poiyomi Toon URP shader is missing for material ";
        public const string ShaderIsMissingInstructions = "Install Poiyomi Toon URP and convert again.";
    }

    /// <summary>Prefix and headings of the converter's log.</summary>
    internal static class Messages
    {
        /// <summary>
        /// Exception adds a leading space and its own text to the same prefix, so both values
        /// change together with AvatarConversionInfo.LOG_PREFIX. A const can only be built from
        /// constant expressions, so LOG_PREFIX has to stay a compile-time constant for these lines
        /// to compile.
        /// </summary>
        public const string INFO = AvatarConversionInfo.LOG_PREFIX;
        public const string Exception = AvatarConversionInfo.LOG_PREFIX + " Unexpected error";
    }

    /// <summary>Texts of the import steps.</summary>
    internal static class LocalizationStrings
    {
        public static class ImportReport
        {
            /// <summary>
            /// {0} takes the warning count, so 2 gives "Warnings (2):". Bullet is a dash and a
            /// space to place before a line of text.
            /// </summary>
            public const string Warnings = "Warnings ({0}):";
            public const string Bullet = "- ";
        }

        public static class HierarchyBuild
        {
            public const string ProgressText = "Building the hierarchy.";
            public const string FirstNotRoot = "The first transform of the rig is not the root.";
            /// <summary>
            /// DuplicatePath, a path and DuplicatePathEnd join into "The rig lists the transform
            /// 'Hips/Spine' more than once."
            /// </summary>
            public const string DuplicatePath = "The rig lists the transform '";
            public const string DuplicatePathEnd = "' more than once.";
            public const string CreatedTransforms = "Created {0} transforms.";
            public const string MultipleRoots = "The rig has more than one root.";
            /// <summary>
            /// ParentTransformNotFound, a name and NotPresent join into "The parent of the
            /// transform 'Spine' is not listed before it."
            /// </summary>
            public const string ParentTransformNotFound = "The parent of the transform '";
            public const string NotPresent = "' is not listed before it.";
        }

        public static class HumanoidAvatar
        {
            public const string ProgressText = "Building the humanoid avatar.";
            public const string InvalidAvatar = "The humanoid avatar could not be built from the exported bones.";
            public const string CreatedWithBones = "Created the humanoid avatar with {0} bones.";
            public const string TemporarilyRenamed = "Renamed {0} objects while building the avatar, first '{1}'.";
            /// <summary>
            /// MissingBone, a bone name, AtPath, a path and NoMatchingTransform join into "The
            /// humanoid bone Head at 'Armature/Head' has no matching transform."
            /// </summary>
            public const string MissingBone = "The humanoid bone ";
            public const string AtPath = " at '";
            public const string NoMatchingTransform = "' has no matching transform.";
            public const string HumanoidWarning = "Humanoid bone '";
            public const string BoundToDifferent = " is bound to '";
            /// <summary>
            /// InsteadOf and BoneNotBound both end right before ExpectedAt, which starts with a
            /// space and opens the quote that Dot closes. For example, BoneNotBound, ExpectedAt, a
            /// path and Dot read " is not bound to the transform at 'Armature/Head'."
            /// </summary>
            public const string InsteadOf = "' instead of";
            public const string BoneNotBound = " is not bound to";
            public const string ExpectedAt = " the transform at '";
            public const string Dot = "'.";
            /// <summary>
            /// {0} is the bound count and {1} the total, so 50 and 55 give "Bound 50 of 55 humanoid
            /// bones."
            /// </summary>
            public const string BoundOfBones = "Bound {0} of {1} humanoid bones.";
        }
    }
}

namespace RaldaVio.SDK.Editor.AvatarConversion.IO.Translator
{
    /// <summary>Texts of the texture memory estimate.</summary>
    internal static class HotTranslation
    {
        /// <summary>
        /// {0} and {1} are the estimate and the limit in MB. {2} fits a follow-up such as the OVER
        /// sentence, or FITTED, a size and FITTED_END, which read "Choose 1024 as the maximum
        /// texture size."
        /// </summary>
        public const string IMPORT_VALIDATION_MEMORY_BANNER = "The textures take about {0} MB, over the limit of {1} MB. {2}";
        public const string IMPORT_VALIDATION_MEMORY_BANNER_OVER = "Lower the maximum texture size.";
        public const string IMPORT_VALIDATION_MEMORY_BANNER_FITTED = "Choose ";
        public const string IMPORT_VALIDATION_MEMORY_BANNER_FITTED_END = " as the maximum texture size.";
        /// <summary>
        /// NOTE and NOTE_UNDER share their first sentence, but only NOTE has a {2} slot. That slot
        /// fits NOTE_OVER, or NOTE_FITTED, a size and NOTE_FITTED_END.
        /// </summary>
        public const string IMPORT_VALIDATION_MEMORY_NOTE = "Textures: about {0} MB of {1} MB. {2}";
        public const string IMPORT_VALIDATION_MEMORY_NOTE_UNDER = "Textures: about {0} MB of {1} MB.";
        public const string IMPORT_VALIDATION_MEMORY_NOTE_OVER = "Pick a smaller size below.";
        public const string IMPORT_VALIDATION_MEMORY_NOTE_FITTED = "Pick ";
        public const string IMPORT_VALIDATION_MEMORY_NOTE_FITTED_END = " below.";
    }
}

namespace RaldaVio.SDK.Editor.Localization
{
    /// <summary>Texts of the binary alpha check.</summary>
    internal static class Texts
    {
        /// <summary>
        /// These are methods, not constants, so callers get the text by a call at run time instead
        /// of a value copied into them when they compile.
        /// </summary>
        public static string BinaryAlphaCheckProgress() => "Checking transparent textures.";

        /// <summary>
        /// {0} takes the number of materials; with 3 it begins "3 transparent materials".
        /// </summary>
        public static string BinaryAlphaMaterialsFound() => "{0} transparent materials only use fully clear or opaque pixels and are converted as cutout.";
    }
}

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>The visemes of a viseme lip sync, in the order of LipSyncConfig.VisemeIds.</summary>
    internal static class Viseme
    {
        /// <summary>
        /// There are fifteen names, so sil is index 0 and ou is index 14. Reordering them changes
        /// which viseme each stored id stands for.
        /// </summary>
        public static readonly string[] VISEMES = { "sil", "pp", "ff", "th", "dd", "kk", "ch", "ss", "nn", "rr", "aa", "e", "ih", "oh", "ou" };
    }

    /// <summary>The file names of an export folder the source page reads.</summary>
    internal static class ExportFolderContract
    {
        public const string MANIFEST_FILE_NAME = "Manifest.json";
    }
}
