/*
 * Holds the claims of a decoded login token and derives expiry and roles from them.
 */
using Newtonsoft.Json.Linq;
using System;

namespace RaldaVio.User
{
    [Serializable]
    public class TokenObject
    {
        public string nameid;
        public string unique_name;
        public string solanaWallet;
        public string openseaWallet;
        public string CSharpTier;
        /// <summary>
        /// Typed object because the claim may be either one string or an array.
        /// </summary>
        public object role;

        public int nbf;
        public int exp;
        public int iat;

        /// <summary>
        /// exp is Unix seconds in UTC; reaching exp exactly already counts as expired.
        /// </summary>
        public bool IsExpired()
        {
            DateTime expirationDate = DateTimeOffset.FromUnixTimeSeconds(exp).UtcDateTime;

            TimeSpan remainingTime = expirationDate - DateTime.UtcNow;

            return remainingTime.TotalSeconds <= 0;
        }
        /// <summary>
        /// ORs every name that parses case-insensitively and skips unknown ones: ["admin",
        /// "Moderator", "guest"] gives Admin | Moderator, value 17.
        /// </summary>
        public RoleType GetRole()
        {
            var roles = GetRoles();
            var totalRoles = RoleType.None;
            foreach (var r in roles) {
                if (Enum.TryParse(r, true, out RoleType role)) {
                    totalRoles |= role;
                    continue;
                }
            }

            return totalRoles;
        }
        /// <summary>
        /// Anything other than a string or a JArray, including null, yields an empty array.
        /// </summary>
        public string[] GetRoles()
        {
            if (role is string) {
                return new string[] { (string)role };
            }

            if (role is JArray jArray) {
                if (jArray != null) {
                    return jArray.ToObject<string[]>();
                }
            }

            return new string[] { };
        }
    }
}
