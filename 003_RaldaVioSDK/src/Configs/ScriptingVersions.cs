/*
 * Version of the world scripting data format written into each world's ScriptingData.
 */
namespace RaldaVio.SDK.Configs
{
    public static class ScriptingVersions
    {
        public const string CurrentVersion = "1.0.0";
    }
}
