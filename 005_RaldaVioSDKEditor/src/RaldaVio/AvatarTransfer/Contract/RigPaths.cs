/*
 * Builds and splits hierarchy path strings in which a backslash escapes the character after it.
 * ToSegment escapes a name's slashes, backslashes and opening brackets and can add an index
 * suffix. The Combine methods join a parent and a child unless the parent equals a given aa.ý
 * value. The GetParent methods cut at the last unescaped separator, using the same odd-backslash
 * rule that IsEscaped checks, so a slash escaped by EscapeSeparators never splits the path. The
 * class has no mutable state.
 */
using System.Globalization;
using System.Text;
using UnityEngine;

namespace RaldaVio.AvatarTransfer.Contract
{
    /// <summary>
    /// パス文字列操作用ユーティリティクラス
    /// </summary>
    static class RigPaths
    {
        /// <summary>
        /// Computed once when the type initializes; Combine and GetParent compare against and
        /// return the same aa.ý.Ґ() call.
        /// </summary>
        public static readonly string Root = aa.ý.Ґ();

        /// <summary>
        /// A verbatim string, so this is two characters, a backslash and a zero, not a null
        /// character.
        /// </summary>
        public const string 形 = @"\0";

        private const char OpenBracket = ('[');

        /// <summary>
        /// Null or empty names become aa.ý.Є() and are not escaped. Any index of 1 or less,
        /// including 0 and negatives, returns the head alone. For index 3 the result is head +
        /// aa.ý.κ() + "3" + aa.ý.高().
        /// </summary>
        public static string ToSegment(string path, int index)
        {
            var head = string.IsNullOrEmpty(path) ? aa.ý.Є() : EscapeSeparators(path);
            if (index <= 1)
            {
                return head;
            }
            // Invariant culture keeps the digits the same whatever the editor's locale.
            return head
                + aa.ý.κ() + index.ToString(CultureInfo.InvariantCulture)
                + aa.ý.高();
        }

        /// <summary>
        /// When path equals aa.ý.Ґ(), only name is returned. Otherwise aa.ý.Ґ() is inserted between
        /// the two. Neither part is escaped here, so callers pass names that are already segments.
        /// </summary>
        public static string Combine(string path, string name)
        {
            return (path == aa.ý.Ґ()) ? name : path + aa.ý.Ґ() + name;
        }

        /// <summary>
        /// Compares path with aa.ý.カ() but joins with aa.ý.ÿ(), two separate calls.
        /// </summary>
        public static string CombineVariant1(string path, string name)
        {
            return (path == aa.ý.カ()) ? name : path + aa.ý.ÿ() + name;
        }

        /// <summary>
        /// Counts the unbroken run of backslashes just before position; an odd count means the
        /// character is escaped. For "a\/b" at position 2 there is one backslash, so it is escaped;
        /// for "a\\/b" at position 3 there are two, so the slash is a real separator.
        /// </summary>
        private static bool IsEscaped(string path, int position)
        {
            var count = 0;

            for (var i = position - 1; i >= 0; i--)
            {
                if (path[i] == '\\')
                {
                    count++;
                }
                else
                {
                    break;
                }
            }
            return (count % 2) == 1;
        }

        /// <summary>
        /// Adds aa.ý.щ() and the number with no escaping and no check on index.
        /// </summary>
        public static string AppendIndex(string path, int index)
        {
            return path + aa.ý.щ() + index.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Scans for an unescaped '\x0F' character instead of '/'. It returns aa.ý.f() for aa.ý.里()
        /// or for empty input, and aa.ý.三() when no separator is found.
        /// </summary>
        public static string GetParentVariant1(string path)
        {
            if (path == aa.ý.里())
            {
                return aa.ý.f();
            }
            if (string.IsNullOrEmpty(path))
            {
                return aa.ý.f();
            }
            // Scanning from the end finds the last separator, so only the final segment is
            // removed.
            var position = path.Length - 1;

            while (position >= 0)
            {
                if (path[position] == '\x0F')
                {
                    if (!IsEscaped(path, position))
                    {
                        return path.Substring(0, position);
                    }
                }
                position--;
            }
            return aa.ý.三();
        }

        /// <summary>
        /// Same scan on '/', with aa.ý.そ(), aa.ý.O() and aa.ý.个() as its special values.
        /// </summary>
        public static string GetParentVariant2(string path)
        {
            if (path == aa.ý.そ())
            {
                return aa.ý.O();
            }
            if (string.IsNullOrEmpty(path))
            {
                return aa.ý.O();
            }
            var position = path.Length - 1;

            while (position >= 0)
            {
                if (path[position] == '/')
                {
                    if (!IsEscaped(path, position))
                    {
                        return path.Substring(0, position);
                    }
                }
                position--;
            }
            return aa.ý.个();
        }

        public static string AppendIndexVariant1(string path, int index)
        {
            return path + aa.ý.上() + index.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToSegmentVariant1(string path, int index)
        {
            var head = string.IsNullOrEmpty(path) ? aa.ý.ì() : EscapeSeparators(path);
            if (index <= 1)
            {
                return head;
            }
            return head
                + aa.ý.L() + index.ToString(CultureInfo.InvariantCulture)
                + aa.ý.a();
        }

        /// <summary>
        /// "Body/Arm\/Left" skips the escaped slash at index 9 and splits at index 4, returning
        /// "Body". Escape backslashes stay in the result. Input with no unescaped '/' returns
        /// aa.ý.Ґ().
        /// </summary>
        public static string GetParent(string path)
        {
            if (path == aa.ý.Ґ())
            {
                return aa.ý.十();
            }
            if (string.IsNullOrEmpty(path))
            {
                return aa.ý.十();
            }
            var position = path.Length - 1;

            while (position >= 0)
            {
                if (path[position] == '/')
                {
                    if (!IsEscaped(path, position))
                    {
                        return path.Substring(0, position);
                    }
                }
                position--;
            }
            return aa.ý.Ґ();
        }

        /// <summary>
        /// \、/、[ 記号をエスケープ処理
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static string EscapeSeparators(string path)
        {
            const char backslash = ('\\');
            // path.Length is only the starting capacity; the builder grows as backslashes are
            // added.
            var builder = new StringBuilder(path.Length);

            var text = path;
            for (var i = 0; i < text.Length; i++)
            {
                var ch = text[i];

                // 0x2F is '/'. Each matching character gets one backslash before it, so "a/b"
                // becomes "a\/b" and "a\b" becomes "a\\b".
                if ((ch == 0x2F) || (ch == backslash) || (ch == OpenBracket))
                {
                    builder.Append('\\');
                }
                builder.Append(ch);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Same join rule as Combine, with aa.ý.等() as the root test and aa.ý.用() as the separator.
        /// </summary>
        public static string CombineVariant2(string path, string name)
        {
            return (path == aa.ý.等()) ? name : path + aa.ý.用() + name;
        }

        /// <summary>
        /// Same join rule again, with aa.ý.全() and aa.ý.こ().
        /// </summary>
        public static string CombineVariant3(string path, string name)
        {
            return (path == aa.ý.全()) ? name : path + aa.ý.こ() + name;
        }
    }
}
