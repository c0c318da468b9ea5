/*
 * Texts of the world validation, grouped as Language.Strings.<area>; the texts are not in the project,
 * so each returns its own name.
 */
namespace RaldaVio.SDK.Editor.Language
{
    /// <summary>
    /// The nested static classes give call sites paths such as Strings.World.Validation.NoWorld.
    /// nameof yields only the last identifier, so no text contains the names of the enclosing
    /// classes. This Strings is separate from the partial Strings in
    /// RaldaVio.SDK.Editor.Helpers.Other, and a file that imports both namespaces must qualify
    /// which one it means.
    /// </summary>
    public static class Strings
    {
        public static class BundleValidation
        {
            /// <summary>
            /// Preview360Error returns "Preview360Error". Its place under BundleValidation does not
            /// show in the text.
            /// </summary>
            public static string Preview360Error => nameof(Preview360Error);
        }
        public static class ServerErrors
        {
            public static string Failed => nameof(Failed);
        }
        public static class World
        {
            public static class Validation
            {
                /// <summary>
                /// Most checks come as a pair: ...Title with ...Description or ...Desc, for example
                /// AssemblyMissingTitle with AssemblyMissingDescription. Each property returns a
                /// compile-time constant string.
                /// </summary>
                public static string AssemblyMissingDescription => nameof(AssemblyMissingDescription);
                public static string AssemblyMissingTitle => nameof(AssemblyMissingTitle);
                public static string AssemblyNameDesc => nameof(AssemblyNameDesc);
                public static string AssemblyNameTitle => nameof(AssemblyNameTitle);
                /// <summary>
                /// AssemblyNoMissingTitle, AssemblyNotAvailable and AssemblyNotChecked have no
                /// matching description member in this class.
                /// </summary>
                public static string AssemblyNoMissingTitle => nameof(AssemblyNoMissingTitle);
                public static string AssemblyNotAvailable => nameof(AssemblyNotAvailable);
                public static string AssemblyNotChecked => nameof(AssemblyNotChecked);
                public static string AssemblyRootTitle => nameof(AssemblyRootTitle);
                public static string AssemblyUPMDesc => nameof(AssemblyUPMDesc);
                public static string AssemblyUPMTitle => nameof(AssemblyUPMTitle);
                public static string CameraDescription => nameof(CameraDescription);
                public static string CameraTitle => nameof(CameraTitle);
                /// <summary>
                /// The namespace entries cover two cases, empty and invalid, and each case has a
                /// title and a description.
                /// </summary>
                public static string NamespaceEmptyDesc => nameof(NamespaceEmptyDesc);
                public static string NamespaceEmptyTitle => nameof(NamespaceEmptyTitle);
                public static string NamespaceInvalidDesc => nameof(NamespaceInvalidDesc);
                public static string NamespaceInvalidTitle => nameof(NamespaceInvalidTitle);
                public static string NoWorld => nameof(NoWorld);
                public static string NoWorldTitle => nameof(NoWorldTitle);
                /// <summary>
                /// RespawnHeightOverlap and RespawnHeightZero are two separate title and
                /// description pairs.
                /// </summary>
                public static string RespawnHeightOverlapDesc => nameof(RespawnHeightOverlapDesc);
                public static string RespawnHeightOverlapTitle => nameof(RespawnHeightOverlapTitle);
                public static string RespawnHeightZeroDescription => nameof(RespawnHeightZeroDescription);
                public static string RespawnHeightZeroTitle => nameof(RespawnHeightZeroTitle);
                public static string Success => nameof(Success);
                /// <summary>
                /// TipJarTitle stands alone, with no description member here.
                /// </summary>
                public static string TipJarTitle => nameof(TipJarTitle);
            }
        }
    }
}
