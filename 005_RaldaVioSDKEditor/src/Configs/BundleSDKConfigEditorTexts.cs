// The texts the inspector base (BundleSDKConfigEditorBase) names: they are not in the project, so each returns its
// own name.
namespace RaldaVio.SDK.Editor
{
    public static partial class Texts
    {
        /// <summary>
        /// nameof is resolved at compile time, so each property returns a constant equal to its
        /// identifier, with no lookup or culture involved: Cancel gives "Cancel". Renaming a
        /// property changes the text every caller shows.
        /// </summary>
        public static string BuildAndUploadToDorranix => nameof(BuildAndUploadToDorranix);
        public static string Cancel => nameof(Cancel);
        public static string CapturePreview => nameof(CapturePreview);
        public static string CommonInformation => nameof(CommonInformation);
        public static string ConfigForObject => nameof(ConfigForObject);
        public static string DescriptionInformation => nameof(DescriptionInformation);
        public static string DescriptionRequiredInfo => nameof(DescriptionRequiredInfo);
        /// <summary>
        /// Error and Warning return words that read as plain titles, because identifier and text
        /// are the same.
        /// </summary>
        public static string Error => nameof(Error);
        public static string ErrorOccured => nameof(ErrorOccured);
        public static string HasNotBeenBuiltYet => nameof(HasNotBeenBuiltYet);
        public static string InformationAboutLength => nameof(InformationAboutLength);
        public static string IsNotActiveInScene => nameof(IsNotActiveInScene);
        public static string LastBuildSize => nameof(LastBuildSize);
        /// <summary>
        /// Underscores are kept, so NFT_Attributes and SDK_Outdated show exactly as written.
        /// </summary>
        public static string NFT_Attributes => nameof(NFT_Attributes);
        public static string NameInformation => nameof(NameInformation);
        public static string ObjectToTheBuild => nameof(ObjectToTheBuild);
        public static string Ok => nameof(Ok);
        public static string PreviewPicture => nameof(PreviewPicture);
        public static string PreviewPictureHelp => nameof(PreviewPictureHelp);
        public static string PreviewPictureImageMustBe => nameof(PreviewPictureImageMustBe);
        public static string PreviewPictureOfDistrict => nameof(PreviewPictureOfDistrict);
        public static string RequiredField => nameof(RequiredField);
        public static string SDK_Outdated => nameof(SDK_Outdated);
        public static string Save => nameof(Save);
        public static string Tags => nameof(Tags);
        /// <summary>
        /// The three parts return separate strings, so joining them puts the three identifiers back
        /// to back.
        /// </summary>
        public static string ThisVersionIsCompatibleWithUntilUnitySub1 => nameof(ThisVersionIsCompatibleWithUntilUnitySub1);
        public static string ThisVersionIsCompatibleWithUntilUnitySub2 => nameof(ThisVersionIsCompatibleWithUntilUnitySub2);
        public static string ThisVersionIsCompatibleWithUntilUnitySub3 => nameof(ThisVersionIsCompatibleWithUntilUnitySub3);
        public static string UnabelToUploadMaintenance => nameof(UnabelToUploadMaintenance);
        public static string UnableToBuildObject => nameof(UnableToBuildObject);
        public static string Warning => nameof(Warning);
        public static string YouNeedToLogInFirst => nameof(YouNeedToLogInFirst);
        /// <summary>
        /// These texts hold no {0} placeholder, so passing one to string.Format returns the name
        /// and drops any count given.
        /// </summary>
        public static string YourBundleDescriptionCantHaveMoreThan => nameof(YourBundleDescriptionCantHaveMoreThan);
        public static string YourBundleDescriptionCantHaveMoreThanLines => nameof(YourBundleDescriptionCantHaveMoreThanLines);
        public static string YourBundleNameCantHaveMoreThanCharacters => nameof(YourBundleNameCantHaveMoreThanCharacters);
    }
}
