/*
 * Keeps the toolkit's editor state in storage through DataHelper and exposes it as static
 * properties, so every read goes back to storage and nothing is held in memory. Upload bundle
 * data, bundle type, asset bundle hash and package versions are saved with the per-project flag
 * set to true, while token, temporary token, user profile and view preferences are saved with it
 * left false. Package versions go in through the Set, Apply, Store, Update and Write methods,
 * which reach private setters, and come back out through the Get, Load, Fetch and Read methods and
 * CurrentVersionOfSDKFramework. Saving a user that has a token raises OnLogin, and ClearUser
 * empties the user and token and then raises OnLogout.
 */
using System;
using RaldaVio.Bundles;
using RaldaVio.Common;
using RaldaVio.Common.SDK;
using RaldaVio.SDK.Helpers;
using RaldaVio.User;
using RaldaVio.User.Helpers;
using UnityEngine;

namespace RaldaVio.SDK.Controllers {
    public class DataController {
        public const string CURRENT_VERSION_SDK = "3.2.1";
        public const string REQUIRED_UNITY_VERSION = "6000.3.28";
        public const string REQUIRED_SCRIPTING_TOOL_VERSION = "1.0.6";
        public const string REQUIRED_BRIDGE_VERSION = "1.0.0";

        /// <summary>
        /// Raised by ClearUser after the stored user and token have been emptied.
        /// </summary>
        public static Action OnLogout;
        /// <summary>
        /// Raised by the User setter only when the saved profile has a non-empty token.
        /// </summary>
        public static Action OnLogin;

        /// <summary>
        /// Saved with the per-project flag set, under the same key as the other bundle writers
        /// below and GetUploadBundleDTO, so the last call of any of them wins.
        /// </summary>
        public static void SetUploadBundleDTO(AssetBundleDTO bundleDTO) {
            SaveAs(SDKRegKeysType.BUNDLE_DTO_KEY, bundleDTO, true);
        }

        /// <summary>
        /// Loads through the same key and flag as the writers; T lets a caller read the stored data
        /// back as a subtype of AssetBundleDTO.
        /// </summary>
        public static T GetUploadBundleDTO<T>() where T : AssetBundleDTO {
            return LoadAs<T>(SDKRegKeysType.BUNDLE_DTO_KEY, true);
        }

        public static void StoreUploadBundleDTO(AssetBundleDTO bundleDTO) {
            SaveAs(SDKRegKeysType.BUNDLE_DTO_KEY, bundleDTO, true);
        }

        public static void UpdateUploadBundleDTO(AssetBundleDTO bundleDTO) {
            SaveAs(SDKRegKeysType.BUNDLE_DTO_KEY, bundleDTO, true);
        }

        public static void WriteUploadBundleDTO(AssetBundleDTO bundleDTO) {
            SaveAs(SDKRegKeysType.BUNDLE_DTO_KEY, bundleDTO, true);
        }

        public static void SaveUploadBundleDTO(AssetBundleDTO bundleDTO) {
            SaveAs(SDKRegKeysType.BUNDLE_DTO_KEY, bundleDTO, true);
        }

        /// <summary>
        /// The flag defaults to false, so callers that omit it, as Token and User do, save without
        /// the per-project flag.
        /// </summary>
        private static void SaveAs(SDKRegKeysType regKey, object value, bool uniquePerProject = false) {
            DataHelper.SaveAs(regKey, value, uniquePerProject);
        }

        private static T LoadAs<T>(SDKRegKeysType regKey, bool uniquePerProject = false) {
            return DataHelper.LoadAs<T>(regKey, uniquePerProject);
        }

        /// <summary>
        /// Maps the package enum to its own storage key and always passes the per-project flag as
        /// true.
        /// </summary>
        private static void SaveAs(PackagesType packageType, string value) {
            DataHelper.SaveAs(PackagesTypeHelper.ToRegKeyForPackage(packageType), value, true);
        }

        private static void StorePackageValue(PackagesType packageType, string value) {
            DataHelper.SaveAs(PackagesTypeHelper.ToRegKeyForPackage(packageType), value, true);
        }

        /// <summary>
        /// Reads with the same mapped key and a true flag; the extra false argument is passed to
        /// DataHelper.LoadAs unchanged.
        /// </summary>
        private static T LoadAs<T>(PackagesType packageType) {
            return DataHelper.LoadAs<T>(PackagesTypeHelper.ToRegKeyForPackage(packageType), true, false);
        }

        /// <summary>
        /// Each of these reads User from storage again; User never returns null, so a missing
        /// profile gives the values of a new empty DTO.
        /// </summary>
        public static bool GetVerified => User?.Verified != null && User.Verified;
        public static bool GetDeveloper => User?.Developer != null && User.Developer;
        public static string GetUserID => User?.Id;
        public static string GetNickName => User?.NickName;
        /// <summary>
        /// True only when the stored token is neither null nor empty.
        /// </summary>
        public static bool IsHaveToken => !string.IsNullOrEmpty(Token);

        /// <summary>
        /// Returning the string constant as a VersionObject depends on an implicit conversion from
        /// string, which runs on every get.
        /// </summary>
        public static VersionObject CurrentVersionSDK {
            get => CURRENT_VERSION_SDK;
        }

        public static VersionObject RequiredUnityVersion {
            get => REQUIRED_UNITY_VERSION;
        }

        public static VersionObject RequiredScriptingToolVersion {
            get => REQUIRED_SCRIPTING_TOOL_VERSION;
        }

        public static VersionObject RequiredBridgeVersion {
            get => REQUIRED_BRIDGE_VERSION;
        }


        /// <summary>
        /// Built fresh on each get. UnityVersion is the running editor's own version, not
        /// REQUIRED_UNITY_VERSION. The package list always holds RenderPipeline first and OpenXR
        /// second, with whatever versions were last stored for them.
        /// </summary>
        public static VersionSDKFramework CurrentVersionOfSDKFramework {
            get {
                return new VersionSDKFramework() {
                    SDKVersion = CurrentVersionSDK,
                    UnityVersion = UnityEngine.Application.unityVersion,
                    PakagesInfo = new System.Collections.Generic.List<SDKPackageInfo>() {
                        GetPackageInfo(PackagesType.RENDER_PIPELINE),
                        GetPackageInfo(PackagesType.XR)
                    }
                };
            }
        }

        /// <summary>
        /// The package is identified by its enum's integer value, such as (int)PackagesType.XR,
        /// paired with its stored version string.
        /// </summary>
        private static SDKPackageInfo GetPackageInfo(PackagesType packageType) {
            return new SDKPackageInfo((int)packageType, GetPackageVersion(packageType));
        }


        /// <summary>
        /// Derived from the stored Token on each read, so it changes as soon as the token is
        /// replaced or cleared.
        /// </summary>
        public static RaldaVio.User.CSharpTierType GetCSharpTier => TokenHelper.GetCSharpTier(DataController.Token);

        /// <summary>
        /// The setter is private, so versions are written only through the package-version methods
        /// below.
        /// </summary>
        public static string VersionOfRenderPipeline {
            get => LoadAs<string>(PackagesType.RENDER_PIPELINE);
            private set => SaveAs(PackagesType.RENDER_PIPELINE, value);
        }

        public static string VersionOfOpenXR {
            get => LoadAs<string>(PackagesType.XR);
            private set => SaveAs(PackagesType.XR, value);
        }

        /// <summary>
        /// Only RenderPipeline and OpenXR are stored; any other package type is ignored without an
        /// error. The Apply, Store, Update and Write variants behave the same way.
        /// </summary>
        public static void SetPackageVersion(PackagesType packageType, string version) {
            if (packageType == PackagesType.RENDER_PIPELINE) {
                VersionOfRenderPipeline = version;
            }

            if (packageType == PackagesType.XR) {
                VersionOfOpenXR = version;
            }
        }

        public static void ApplyPackageVersion(PackagesType packageType, string version) {
            if (packageType == PackagesType.RENDER_PIPELINE) {
                VersionOfRenderPipeline = version;
            }

            if (packageType == PackagesType.XR) {
                VersionOfOpenXR = version;
            }
        }

        public static void StorePackageVersion(PackagesType packageType, string version) {
            if (packageType == PackagesType.RENDER_PIPELINE) {
                VersionOfRenderPipeline = version;
            }

            if (packageType == PackagesType.XR) {
                VersionOfOpenXR = version;
            }
        }

        public static void UpdatePackageVersion(PackagesType packageType, string version) {
            if (packageType == PackagesType.RENDER_PIPELINE) {
                VersionOfRenderPipeline = version;
            }

            if (packageType == PackagesType.XR) {
                VersionOfOpenXR = version;
            }
        }

        public static void WritePackageVersion(PackagesType packageType, string version) {
            if (packageType == PackagesType.RENDER_PIPELINE) {
                VersionOfRenderPipeline = version;
            }

            if (packageType == PackagesType.XR) {
                VersionOfOpenXR = version;
            }
        }

        /// <summary>
        /// Returns string.Empty for package types other than the two stored ones; the Load, Fetch
        /// and Read variants behave the same way.
        /// </summary>
        public static string GetPackageVersion(PackagesType packageType) {
            if (packageType == PackagesType.RENDER_PIPELINE) {
                return VersionOfRenderPipeline;
            }

            if (packageType == PackagesType.XR) {
                return VersionOfOpenXR;
            }

            return string.Empty;
        }

        public static string LoadPackageVersion(PackagesType packageType) {
            if (packageType == PackagesType.RENDER_PIPELINE) {
                return VersionOfRenderPipeline;
            }

            if (packageType == PackagesType.XR) {
                return VersionOfOpenXR;
            }

            return string.Empty;
        }

        public static string FetchPackageVersion(PackagesType packageType) {
            if (packageType == PackagesType.RENDER_PIPELINE) {
                return VersionOfRenderPipeline;
            }

            if (packageType == PackagesType.XR) {
                return VersionOfOpenXR;
            }

            return string.Empty;
        }

        public static string ReadPackageVersion(PackagesType packageType) {
            if (packageType == PackagesType.RENDER_PIPELINE) {
                return VersionOfRenderPipeline;
            }

            if (packageType == PackagesType.XR) {
                return VersionOfOpenXR;
            }

            return string.Empty;
        }

        /// <summary>
        /// Storage is emptied before OnLogout fires, so handlers that read Token or User already
        /// see the cleared values. User is replaced with a new empty DTO, not with null.
        /// </summary>
        public static void ClearUser() {
            User = new SDKUserDTO();
            Token = string.Empty;
            OnLogout?.Invoke();
        }

        /// <summary>
        /// Saved without the per-project flag; IsHaveToken and GetCSharpTier both derive from this
        /// value.
        /// </summary>
        public static string Token {
            get => LoadAs<string>(SDKRegKeysType.TOKEN);
            set { SaveAs(SDKRegKeysType.TOKEN, value); }
        }

        public static string TemporaryToken {
            get => LoadAs<string>(SDKRegKeysType.TEMPORARY_TOKEN);
            set => SaveAs(SDKRegKeysType.TEMPORARY_TOKEN, value);
        }

        /// <summary>
        /// Stored as an int and cast back, so a stored number outside CategoryType's defined values
        /// still comes back as that number.
        /// </summary>
        public static CategoryType UploadBundleType {
            get => (CategoryType)LoadAs<int>(SDKRegKeysType.BUNDLE_TYPE_KEY, true);
            set => SaveAs(SDKRegKeysType.BUNDLE_TYPE_KEY, (int)value, true);
        }

        public static bool ShowAtStartUpWelcomeView {
            get => LoadAs<bool>(SDKRegKeysType.SHOW_AT_STARTUP_WELCOME_VIEW);
            set => SaveAs(SDKRegKeysType.SHOW_AT_STARTUP_WELCOME_VIEW, value);
        }

        public static bool ShowAtStartUpLoginView {
            get => LoadAs<bool>(SDKRegKeysType.SHOW_AT_STARTUP_LOGIN_VIEW);
            set => SaveAs(SDKRegKeysType.SHOW_AT_STARTUP_LOGIN_VIEW, value);
        }

        public static bool RememberMe {
            get => LoadAs<bool>(SDKRegKeysType.REMEMBER_ME);
            set => SaveAs(SDKRegKeysType.REMEMBER_ME, value);
        }

        public static bool IsShowImportView {
            get => LoadAs<bool>(SDKRegKeysType.SHOW_IMPORT_VIEW);
            set => SaveAs(SDKRegKeysType.SHOW_IMPORT_VIEW, value);
        }


        /// <summary>
        /// Stored per project, alongside the upload bundle data.
        /// </summary>
        public static string AssetBundleHash {
            get => LoadAs<string>(SDKRegKeysType.ASSET_BUNDLE_HASH, true);
            set => SaveAs(SDKRegKeysType.ASSET_BUNDLE_HASH, value, true);
        }

        /// <summary>
        /// Never returns null: a missing profile is replaced by a new empty DTO and saved, so later
        /// reads load that same stored object.
        /// </summary>
        public static RaldaVio.User.SDKUserDTO User {
            get {
                SDKUserDTO user = LoadAs<SDKUserDTO>(SDKRegKeysType.USER_INFO);
                if (user == null) {
                    user = new SDKUserDTO();
                    SaveAs(SDKRegKeysType.USER_INFO, user);
                }

                return user;
            }
            // The profile is saved first, so OnLogin handlers can read it. A null value is saved
            // and raises no event, and the next get then creates and saves an empty user.
            set {
                SaveAs(SDKRegKeysType.USER_INFO, value);
                if (!string.IsNullOrEmpty(value?.Token)) {
                    DataController.OnLogin?.Invoke();
                }
            }
        }
    }
}
