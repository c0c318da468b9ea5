/*
 * Sign-up result holding an id, a nick name and a hash token.
 */
using System;

namespace RaldaVio.User.Authentication
{
    [Serializable]
    public class SignUpResponse
    {
        public string Id { get; set; }
        public string NickName { get; set; }
        public string HashToken { get; set; }

        /// <summary>
        /// True only when all three are non-blank; a whitespace-only value fails.
        /// </summary>
        public bool IsValid()
            => !string.IsNullOrWhiteSpace(Id) &&
                !string.IsNullOrWhiteSpace(NickName) &&
                !string.IsNullOrWhiteSpace(HashToken);
    }
}
