/*
 * Runs the editor's sign-in flow against the identity service: credential login with an optional
 * two-factor step, token re-login when the editor loads, and logout. Each request stores the
 * caller's callbacks in static fields, and its completion handler reads them, so a second request
 * made before the first completes replaces the first one's callbacks. When a credentials response
 * asks for a second factor, a temporary token and a phone hint are saved, and SendMessageTwoFA and
 * LoginTwoFA then use that token. A successful login stores the token and the user in
 * DataController.
 */
#pragma warning disable CS0618 // Type or member is obsolete

using System;
using Newtonsoft.Json;
using RaldaVio.Common.Response;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Managers;
using RaldaVio.User;
using RaldaVio.User.Authentication;
using RaldaVio.User.Helpers;
using UnityEditor;

namespace RaldaVio.SDK.Editor.Controllers
{
    public partial class LoginController
    {
        /// <summary>
        /// Return whether the user logged in
        /// </summary>
        public static bool IsLoggedIn => DataController.IsHaveToken;

        /// <summary>
        /// Return whether the token is expired
        /// </summary>
        public static bool IsExpiredToken => TokenHelper.IsExpiredToken(DataController.Token);

        /// <summary>
        /// Callbacks held between a request and its completion handler. One set serves every flow,
        /// so only the latest request's callbacks are kept.
        /// </summary>
        private static Action<SDKUserDTO> _loginResponse = null;
        private static Action<TwoFactorDTO> _enabled2FResponse = null;
        private static Action<string> _loginErrorCallback = null;
        /// <summary>
        /// Callers set this through SelectedTwoFAMethod before LoginTwoFA, which sends it as the
        /// request Type.
        /// </summary>
        private static TwoFactorType _selectedTwoFAMethod;
        private static string _hiddenPhoneNumber = null;

        /// <summary>
        /// Return a selected two factor authentication method <br />
        /// </summary>
        public static TwoFactorType SelectedTwoFAMethod { get => _selectedTwoFAMethod; set => _selectedTwoFAMethod = value; }

        /// <summary>
        /// Return hidden phone number by digits
        /// </summary>
        public static string HiddenPhoneNumber => _hiddenPhoneNumber;

        /// <summary>
        /// Do the login process with sent credentials <br />
        /// loginModel - contains EMail/UserName adn Password fields <br />
        /// loginResponse - return user data after successfully login process <br />
        /// twoFactorResponse - return two factor authentication data <br />
        /// loginError - return error message on failed response <br />
        /// </summary>
        public static void Login(LoginModel loginModel, Action<SDKUserDTO> loginResponse, Action<TwoFactorDTO> twoFactorResponse, Action<string> loginError = null)
        {
            _loginResponse = loginResponse;
            _enabled2FResponse = twoFactorResponse;
            _loginErrorCallback = loginError;

            // This completes through LoginWithCredentialsCompleted rather than LoginCompleted
            // because only the credentials response can ask for a second factor.
            NetworkManager.TryLogin(UrlHelper.BaseIdentityAddress + UrlHelper.Login, LoginWithCredentialsCompleted, loginModel);
        }

        private static void LoginWithCredentialsCompleted(ResponseObject response)
        {
            // Statuses other than SUCCESS and ERROR invoke nothing, and the stored callbacks stay
            // in place.
            switch ((ResponseStatus)response)
            {
                case ResponseStatus.SUCCESS:
                    // The early return happens only when Data has the two-factor key and parses as
                    // a TwoFactorDTO. If either check fails, the data is read as user data below.
                    if (response?.Data?.Contains(TwoFactorForLoginKey) is true)
                    {
                        TwoFactorDTO twoFADTO = response.LoadAs<TwoFactorDTO>();
                        if (twoFADTO is not null)
                        {
                            // SendMessageTwoFA and LoginTwoFA do nothing while this temporary
                            // token is empty.
                            DataController.TemporaryToken = twoFADTO.Token;
                            _hiddenPhoneNumber = twoFADTO.PhoneNumberForTwoFactor;
                            _enabled2FResponse?.Invoke(twoFADTO);
                            // Cleared so this callback fires once per Login call.
                            _enabled2FResponse = null;
                            return;
                        }
                    }
                    SetupReceivedUserData(response.LoadAs<SDKUserDTO>());
                    break;
                case ResponseStatus.ERROR:
                    _loginErrorCallback?.Invoke(response?.Error?.GetMessage());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Resend a one time password to the phone number
        /// </summary>
        public static void SendMessageTwoFA(Action<ResponseObject> response)
        {
            // Without a temporary token no request is sent and the response callback is never
            // invoked.
            if (!string.IsNullOrEmpty(DataController.TemporaryToken))
                NetworkManager.SendMessageTwoFA(UrlHelper.BaseIdentityAddress + UrlHelper.SendMessageTwoFA, response, new TwoFactorTokenModel 
                { TemporaryToken = DataController.TemporaryToken});
        }


        /// <summary>
        /// Make a login request
        /// </summary>
        public static void LoginTwoFA(string code, Action<SDKUserDTO> loginResponse, Action<string> loginError = null)
        {
            // Returns before the callbacks are stored, so the caller gets neither a response nor
            // an error.
            if(string.IsNullOrEmpty(DataController.TemporaryToken)) 
                return;

            TwoFactorLoginModel twoFALoginModel = new TwoFactorLoginModel()
            {
                Type = _selectedTwoFAMethod,
                TemporaryToken = DataController.TemporaryToken,
                Code = code,
            };

            _loginResponse = loginResponse;
            _loginErrorCallback = loginError;
            NetworkManager.TryLoginTwoFA(UrlHelper.BaseIdentityAddress + UrlHelper.LoginTwoFA, LoginCompleted, twoFALoginModel);
        }

        private static void LoginCompleted(ResponseObject response)
        {
            switch ((ResponseStatus)response)
            {
                case ResponseStatus.SUCCESS:
                    SetupReceivedUserData(response.LoadAs<SDKUserDTO>());
                    break;
                case ResponseStatus.ERROR:
                    _loginErrorCallback?.Invoke(response?.Error?.GetMessage());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Makes a login request from tokens already saved in PlayerPrefs
        /// </summary>
        public static void LoginByToken(Action successCallback = null, Action failedCallback = null)
        {
            // Picks no token when RememberMe is off. Otherwise it uses the stored token, falling
            // back to the saved user's token. For example, RememberMe on, no stored token and
            // User.Token "abc" give "abc".
            string token = !DataController.RememberMe ? default
                : DataController.IsHaveToken ? DataController.Token
                : DataController.User?.Token;

            if (string.IsNullOrEmpty(token))
                return;

            // With a null successCallback, any earlier _loginResponse stays in place. The error
            // handler is always replaced, and it drops the error message.
            if (successCallback != null)
                _loginResponse = DorranixUserDTO => successCallback();
            _loginErrorCallback = error => failedCallback?.Invoke();
            NetworkManager.TryLoginByToken(UrlHelper.BaseIdentityAddress + UrlHelper.LoginByToken, LoginCompleted, token);
        }

        /// <summary>
        /// Runs when the editor loads. A failed token login clears saved data through LogOut, while
        /// having no token returns early and clears nothing.
        /// </summary>
        [InitializeOnLoadMethod] static void Init() => LoginByToken(null, () => LogOut());

        /// <summary>
        /// Removes all saved user data
        /// </summary>
        public static void LogOut() => DataController.ClearUser();

        private static void SetupReceivedUserData(SDKUserDTO userInfoDTO)
        {
            // A null user leaves DataController unchanged, but the success callback still receives
            // null.
            if (userInfoDTO is not null)
            {
                DataController.Token = userInfoDTO.Token;
                DataController.User = userInfoDTO;
            }
            _loginResponse?.Invoke(userInfoDTO);
            // Cleared so a later flow cannot reuse it. The error callback is not cleared here.
            _loginResponse = null;
        }
    }
}
