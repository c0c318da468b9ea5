/*
 * Localised issue texts looked up by key; the language files are not in the project, so a key's text is the key.
 */
namespace RaldaVio.SDK.Tools
{
    public static class LangExtension
    {
        public static string Get(string key) => key;
    }
}
