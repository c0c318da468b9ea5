/*
 * Holds a signed-in user's account fields together with a login token, and reads identity,
 * wallets, role and expiry by decoding that token through TokenHelper on every call. Nothing is
 * cached, so each getter decodes Token again, and any decoding failure turns into null,
 * RoleType.None or an expired result.
 */
using System;
using RaldaVio.Common.Location;
using RaldaVio.Helpers;
using RaldaVio.User.Avatar;
using RaldaVio.User.Helpers;

namespace RaldaVio.User
{
    [Serializable]
    public class DorranixUserDTO
    {
        public string Id;
        public long LongId;

        public string Token;
        public string UserName;
        public string FirstName;
        public string LastName;
        public string NickName;
        public string OpenSeaWallet;
        public string SolanaWallet;
        public UserActivityState State; 
        public UserAvatar SelectedAvatar;
        public UserProfileImage ProfileImage;

        public Location LastLocation;
        public SpendTimeInGame TimeInGame;

        public bool IsSMSEnabled;
        public bool IsAuthenticatorConnected;

        public RoleType GetRole()
            => GetTokenObject()?.GetRole() ?? RoleType.None;
        public string GetUserIdFromToken()
            => GetTokenObject()?.nameid;

        public string GetUserNameFromToken()
            => GetTokenObject()?.unique_name;
        public string GetSolanaWalletFromToken()
            => GetTokenObject()?.solanaWallet;

        public string GetOpenSeaWalletFromToken()
            => GetTokenObject()?.openseaWallet;

        /// <summary>
        /// A token that can't be decoded counts as expired.
        /// </summary>
        public bool IsExpiredToken()
            => GetTokenObject()?.IsExpired() ?? true;
        /// <summary>
        /// Resolves to the TokenHelper extension overload for this type, which decodes Token with
        /// the default character replacements.
        /// </summary>
        public TokenObject GetTokenObject()
            => TokenHelper.GetDecodedToken(this);

        public override string ToString()
        {
            return SerializeHelper.SerializeObject(this);
        }
    }
}
