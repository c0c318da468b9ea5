/*
 * Wraps the editor's network calls for listing, deleting, previewing and changing the privacy of
 * asset bundles, and hands each outcome to a callback supplied by the caller. The two list
 * requests share a static busy flag and the last requested category. A repeat request for the same
 * category is dropped while one is pending, but asking for a different category clears the flag so
 * the newer request goes out. On ERROR the callbacks receive null or false. A status other than
 * SUCCESS or ERROR invokes no callback.
 */
using System;
using System.Collections.Generic;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Worlds;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Managers;
using RaldaVio.SDK.ResponseApi.Managers;
using RaldaVio.Common.Response;
using UnityEngine;

namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    public class AssetBundlesAPI
    {
        /// <summary>
        /// Fetches the complete world list and passes the deserialized WorldDTO list to
        /// onResultReceived. On error it shows a popup and passes null.
        /// </summary>
        public static void RequestFullWorldInfos(Action<List<WorldDTO>> onResultReceived)
        {
            // Changing category resets the guard, so a request for another category is sent even
            // while the earlier one is still in flight.
            if (_currentType != CategoryType.Worlds)
                _isLoadingBundles = false;

            if (_isLoadingBundles)
                return;

            _isLoadingBundles = true;

            _currentType = CategoryType.Worlds;

            // GetBundlesLink selects the full-info endpoint for Worlds. The user's token from
            // DataController goes with the request.
            NetworkManager.CreateGetRequest(GetBundlesLink(CategoryType.Worlds), (response) =>
            {
                List<WorldDTO> bundleInfos = default;

                switch ((ResponseStatus)response)
                {
                    case ResponseStatus.SUCCESS:
                        {
                            bundleInfos = response.LoadAs<List<WorldDTO>>();
                            onResultReceived.Invoke(bundleInfos);
                            break;
                        }
                    case ResponseStatus.ERROR:
                        {
                            WindowPopUpInfo.ShowError(WarningLocalization.ErrorWhenLoading,
                                LocalizationWindows.ErrorWhenLoadingBundles + CategoryType.Worlds.ToString() + ": " + response?.Error?.GetMessage());
                            onResultReceived.Invoke(null);
                            break;
                        }
                }

                // The flag is cleared whatever the status, including statuses that invoked no
                // callback, so the next list request is not blocked.
                _isLoadingBundles = false;
            }, DataController.Token);
        }
        /// <summary>
        /// Works like RequestFullWorldInfos, but for the given category. It deserializes into
        /// AssetBundleDTO and shares the same busy flag and category tracking.
        /// </summary>
        public static void RequestAssetBundlesInfos(CategoryType type, Action<List<AssetBundleDTO>> onResultReceived)
        {
            if (_currentType != type)
                _isLoadingBundles = false;

            if (_isLoadingBundles)
                return;

            _isLoadingBundles = true;

            _currentType = type;

            NetworkManager.CreateGetRequest(GetBundlesLink(type), (response) =>
            {
                List<AssetBundleDTO> bundleInfos = default;

                switch ((ResponseStatus)response)
                {
                    case ResponseStatus.SUCCESS:
                        {
                            bundleInfos = response.LoadAs<List<AssetBundleDTO>>();
                            onResultReceived.Invoke(bundleInfos);
                            break;
                        }
                    case ResponseStatus.ERROR:
                        {
                            WindowPopUpInfo.ShowError(WarningLocalization.ErrorWhenLoading,
                                LocalizationWindows.ErrorWhenLoadingBundles + type.ToString() + ": " + response?.Error?.GetMessage());
                            onResultReceived.Invoke(null);
                            break;
                        }
                }

                _isLoadingBundles = false;
            }, DataController.Token);
        }
        /// <summary>
        /// Deletes every id in range with one request. It reports true on SUCCESS, or logs the
        /// server message and reports false on ERROR.
        /// </summary>
        public static void RequestAssetBundleRangeDeletion(List<int> range, Action<bool> onDeleteComplete)
        {
            NetworkManager.TryDeleteBundleByRange(UrlHelper.RemoveBundleByRange, range, (response) =>
            {
                switch ((ResponseStatus)response)
                {
                    case ResponseStatus.SUCCESS:
                        {
                            onDeleteComplete.Invoke(true);
                            break;
                        }
                    case ResponseStatus.ERROR:
                        {
                            UnityEngine.Debug.LogError(LocalizationWindows.DeleteError + response?.Error?.GetMessage());
                            onDeleteComplete.Invoke(false);
                            break;
                        }
                }
            });
        }
        /// <summary>
        /// Deletes a single bundle by id, with the same true/false reporting as the range deletion.
        /// </summary>
        public static void RequestAssetBundleDeletion(int assetId, Action<bool> onDeleteComplete)
        {
            NetworkManager.TryDeleteBundle(UrlHelper.RemoveBundleById, assetId, (response) =>
            {
                switch ((ResponseStatus)response)
                {
                    case ResponseStatus.SUCCESS:
                        {
                            onDeleteComplete.Invoke(true);
                            break;
                        }
                    case ResponseStatus.ERROR:
                        {
                            UnityEngine.Debug.LogError(LocalizationWindows.DeleteError + response?.Error?.GetMessage());
                            onDeleteComplete.Invoke(false);
                            break;
                        }
                }
            });
        }
        /// <summary>
        /// Downloads the preview image for assetId, whose value is substituted into the preview URL
        /// format, and decodes the raw bytes into a texture.
        /// </summary>
        public static void RequestPreviewPicture(int assetId, Action<Texture2D> onDownloadCompleted)
        {
            NetworkManager.TryLoadBundlePreview(string.Format(UrlHelper.BundlesPreviewLink, assetId), (response) =>
            {
                switch ((ResponseStatus)response)
                {
                    case ResponseStatus.SUCCESS:
                        {
                            // The 2x2 size is only a starting size. LoadImage resizes the texture
                            // to the decoded image's dimensions.
                            Texture2D texture2D = new Texture2D(2, 2);
                            texture2D.LoadImage(response.RawData);
                            texture2D.Apply();

                            onDownloadCompleted.Invoke(texture2D);
                            break;
                        }
                    case ResponseStatus.ERROR:
                        {
                            // On failure the caller receives a null texture and must handle it.
                            UnityEngine.Debug.LogError(LocalizationWindows.DownloadError + response?.Error?.GetMessage());
                            onDownloadCompleted.Invoke(null);
                            break;
                        }
                }
            });
        }
        public static void RequestSwitchPrivacy(int id, bool isPublic, Action<bool> onSwitchComplete)
        {
            // Both id and isPublic are formatted into the URL, and the bool becomes "True" or
            // "False". Here the callback may be null because it is invoked with ?., unlike the
            // other methods, which invoke theirs directly.
            NetworkManager.TrySwitchPrivacy(string.Format(UrlHelper.UpdatePrivacyAvatar, id, isPublic), (responseObject) =>
            {
                switch ((ResponseStatus)responseObject)
                {
                    case ResponseStatus.SUCCESS:
                        {
                            onSwitchComplete?.Invoke(true);
                            break;
                        }
                    case ResponseStatus.ERROR:
                        {
                            UnityEngine.Debug.LogError(LocalizationWindows.SwitchPrivacy + responseObject?.Error?.GetMessage());
                            onSwitchComplete?.Invoke(false);
                            break;
                        }
                }
            });
        }

        /// <summary>
        /// True while a list request is pending. Only the two list requests read or change it.
        /// </summary>
        private static bool _isLoadingBundles = false;
        /// <summary>
        /// The category of the most recent list request. A request for a different category uses it
        /// to reset the busy flag.
        /// </summary>
        private static CategoryType _currentType;

        /// <summary>
        /// Builds the list URL by appending the enum name to a base URL. For example, Worlds gives
        /// GetFullBundleInfoListByContentType + "Worlds", and any other category uses
        /// GetBundleInfoListByContentType as its base.
        /// </summary>
        private static string GetBundlesLink(CategoryType type)
        {
            var generalUrlAdress = type == CategoryType.Worlds ? UrlHelper.GetFullBundleInfoListByContentType : UrlHelper.GetBundleInfoListByContentType;
            return generalUrlAdress + type.ToString();
        }
    }
}
