/*
 * Decodes the middle (payload) segment of a dot-separated login token into a TokenObject and
 * answers expiry and tier questions from it. Every public path goes through GetDecodedToken, which
 * returns null on empty input or on any failure, and callers treat null as expired or Blocked.
 */
using RaldaVio.Helpers;
using RaldaVio.User.Achievements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RaldaVio.User.Helpers
{
    public static class TokenHelper
    {
        public static bool IsExpiredToken(string token)
        {
            var tokenObject = GetDecodedToken(token);
            if (tokenObject == null)
                return true;
            return tokenObject.IsExpired();
        }

        /// <summary>
        /// A missing token, a missing claim or an unknown name gives Blocked; parsing ignores case,
        /// so "fullyunlocked" gives FullyUnlocked.
        /// </summary>
        public static CSharpTierType GetCSharpTier(string token)
        {
            var tokenObject = GetDecodedToken(token);

            if (tokenObject == null || string.IsNullOrEmpty(tokenObject.CSharpTier))
                return CSharpTierType.Blocked;

            if (Enum.TryParse(tokenObject.CSharpTier, true, out CSharpTierType result))
                return result;

            return CSharpTierType.Blocked;
        }

        public static TokenObject GetDecodedToken(string token,
                                    Dictionary<string, string> replacedChar = null)
        {
            if (string.IsNullOrEmpty(token))
                return null;


            try {
                var part = token.Split('.')[1];

                // Restores base64 padding to a multiple of four: length 10 needs "==", and length
                // 12 needs none because the computed 4 is skipped.
                int paddingLength = 4 - (part.Length % 4);
                if (paddingLength < 4) {
                    part += new string('=', paddingLength);
                }

                // The defaults map the URL-safe characters "-" and "_" back to the standard base64
                // "+" and "/".
                if (replacedChar == null || replacedChar.Count <= 0) {
                    replacedChar = new Dictionary<string, string>()
                {
                    { "-", "+" },
                    { "_", "/" }
                };
                }

                if (replacedChar != null || replacedChar.Count > 0) {
                    foreach (var kvp in replacedChar) {
                        part = part.Replace(kvp.Key, kvp.Value);
                    }
                }

                return SerializeHelper.DeserializeFromBase64String<TokenObject>(part); ;
            }
            catch (Exception e) {
                DebugUtil.Log(e, "Can`t serialize token");
                return null;
            }
        }
        /// <summary>
        /// Forwards the user's Token, so a null user or a null token decodes to null.
        /// </summary>
        public static TokenObject GetDecodedToken(this DorranixUserDTO userDTO,
                                    Dictionary<string, string> replacedChar = null)
        {
            return GetDecodedToken(userDTO?.Token, replacedChar);
        }
    }
}
