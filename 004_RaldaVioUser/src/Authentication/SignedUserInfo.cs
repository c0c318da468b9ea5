/*
 * Keeps the current sign-in state: which SignInType was used and the user or guest payload that
 * goes with it. IsEmpty is the gate for every property: NONE and STEAM_USER always count as empty,
 * and the other types are empty while their payload is null. Account properties answer only for a
 * DORRANIX_USER with UserInfo set, and otherwise return "" for strings or null for objects rather
 * than throwing.
 */
using RaldaVio.Common.Location;
using RaldaVio.User.Avatar;
using System;

namespace RaldaVio.User.Authentication
{
    [Serializable]
    public class SignedUserInfo
    {
        public SignedUserInfo()
        {
        }
        public SignedUserInfo(SignInType signInType)
        {
            TypeSignIn = signInType;
        }
        /// <summary>
        /// The type passed must match the payload: a guest payload passed with DORRANIX_USER leaves
        /// IsEmpty true, because UserInfo stays null.
        /// </summary>
        public SignedUserInfo(SignInType signInType, GuestUserDTO guestUserDTO) : this(signInType)
        {
            GuestInfo = guestUserDTO;
        }
        public SignedUserInfo(SignInType signInType, DorranixUserDTO userLogin) : this(signInType)
        {
            UserInfo = userLogin;
        }

        public GuestUserDTO GuestInfo { get; set; }
        public DorranixUserDTO UserInfo { get; set; }
        public ExtraAccountDetails UserExtraDetails { get; set; }
        public SignInType TypeSignIn { get; set; }

        #region Properties
        /// <summary>
        /// Returns an empty string, not null, when no full user is signed in; the same rule holds
        /// for the string properties below.
        /// </summary>
        public string Token
        {
            get
            {
                if (IsEmpty || TypeSignIn != SignInType.DORRANIX_USER) return "";
                return UserInfo.Token;

            }
        }
        public string UserId
        {
            get
            {
                if (IsEmpty || TypeSignIn != SignInType.DORRANIX_USER) return "";
                return UserInfo.Id;
            }
        }
        public string OpenSeaWallet
        {
            get
            {
                if (IsEmpty || TypeSignIn != SignInType.DORRANIX_USER) return "";
                return UserInfo.OpenSeaWallet;
            }
        }
        public string NickName
        {
            get
            {
                if (IsEmpty || TypeSignIn != SignInType.DORRANIX_USER) return "";
                return UserInfo.NickName;
            }
        }
        public string FirstName
        {
            get
            {
                if (IsEmpty || TypeSignIn != SignInType.DORRANIX_USER) return "";
                return UserInfo.FirstName;
            }
        }
        public string LastName
        {
            get
            {
                if (IsEmpty || TypeSignIn != SignInType.DORRANIX_USER) return "";
                return UserInfo.LastName;
            }
        }
        /// <summary>
        /// Returns the whole UserProfileImage object, not a URL string.
        /// </summary>
        public UserProfileImage ProfileImageUrl
        {
            get
            {
                if (IsEmpty || TypeSignIn != SignInType.DORRANIX_USER) return null;
                return UserInfo?.ProfileImage;
            }
        }
        public UserAvatar UsedAvatar
        {
            get
            {
                if (IsEmpty || TypeSignIn != SignInType.DORRANIX_USER) return null;
                return UserInfo.SelectedAvatar;
            }
        }
        /// <summary>
        /// The only property that also answers for guests, reading GuestInfo.UserName under
        /// DORRANIX_GUEST.
        /// </summary>
        public string UserName
        {
            get
            {
                if (IsEmpty) return "";
                switch (TypeSignIn) {
                    case SignInType.NONE:
                    case SignInType.STEAM_USER:
                        return "";
                    case SignInType.DORRANIX_USER:
                        return UserInfo.UserName;
                    case SignInType.DORRANIX_GUEST:
                        return GuestInfo.UserName;
                    default:
                        return "";
                }
            }
        }
        public Location LastLocation
        {
            get
            {
                if (IsEmpty || TypeSignIn != SignInType.DORRANIX_USER) return null;
                return UserInfo.LastLocation;
            }
            // Writes are dropped without notice unless a DORRANIX_USER with UserInfo is signed in.
            set
            {
                if (IsEmpty || TypeSignIn != SignInType.DORRANIX_USER) return;
                UserInfo.LastLocation = value;
            }
        }

        /// <summary>
        /// STEAM_USER counts as empty because this class holds no Steam payload, so every property
        /// returns its empty value for it.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                switch (TypeSignIn) {
                    case SignInType.NONE:
                    case SignInType.STEAM_USER:
                        return true;

                    case SignInType.DORRANIX_USER:
                        return UserInfo == null;

                    case SignInType.DORRANIX_GUEST:
                        return GuestInfo == null;

                    default:
                        return true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Resets the type to NONE and drops both payloads; UserExtraDetails is left as it was.
        /// </summary>
        public void Clear()
        {
            TypeSignIn = SignInType.NONE;
            UserInfo = null;
            GuestInfo = null;

            UserInfo = null;
        }
        /// <summary>
        /// Replaces UserInfo without touching TypeSignIn, so the new data is visible only if the
        /// type is already DORRANIX_USER.
        /// </summary>
        public void UpdateUserInfo(DorranixUserDTO userInfo)
        {
            UserInfo = userInfo;
        }
    }
}
