/*
 * Texts of the tip-jar usage issue; the texts are not in the project, so each returns its own name.
 */
namespace RaldaVio.SDK.Editor.UI
{
    public static class KeyLib
    {
        public static string DidntUseTipJarInCurrentWorldMessage => nameof(DidntUseTipJarInCurrentWorldMessage);
        public static string DidntUseTipJarInCurrentWorldMessageHeader => nameof(DidntUseTipJarInCurrentWorldMessageHeader);
        public static string HowCanWorldNotBeFoundMessage => nameof(HowCanWorldNotBeFoundMessage);
        public static string HowCanWorldNotBeFoundMessageHeader => nameof(HowCanWorldNotBeFoundMessageHeader);
        public static string IncorrectTipJarUsageMessage => nameof(IncorrectTipJarUsageMessage);
        public static string IncorrectTipJarUsageMessageHeader => nameof(IncorrectTipJarUsageMessageHeader);
    }
}
