/*
 * Stands for an obfuscated string table that is not in the project (as aa.ý does): each entry
 * returns its own name and number, an opaque token. Nothing is decoded.
 */
namespace Bytecode
{
    public static class 忡怠
    {
        public static string Ḿ(int id) => nameof(Ḿ) + id;
        public static string ḵ(int id) => nameof(ḵ) + id;
    }
}
