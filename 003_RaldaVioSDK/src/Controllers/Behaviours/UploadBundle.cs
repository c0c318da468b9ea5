/*
 * Moves a packaged bundle and its preview model to the content delivery network and registers the
 * result with the asset service. UploadFileToCDN streams a file from disk with an HTTP PUT to a
 * URL the caller already holds. ConfirmUploadCdn and ConfirmPreviewModelUploadCdn then report that
 * URL and whether the upload worked, while RequestPreviewModelUploadLink posts a bundle URL and
 * file size to its own endpoint. UploadDataToServer finally sends the bundle description, preview
 * images and optional scripts as one multipart form. Each step reports through a callback, and the
 * class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using RaldaVio.Bundles;
using RaldaVio.Common.Response;
using RaldaVio.Helpers;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Managers;
using UnityEngine;
using UnityEngine.Networking;

namespace RaldaVio.SDK.Controllers.Behaviours
{
    public class UploadBundle
    {
        /// <summary>
        /// JSON body shared by both confirm calls: the uploaded URL and the caller's success flag.
        /// </summary>
        [Serializable]
        public class ConfirmUploadCdnModel
        {
            public string Url;
            public bool IsSuccess;
        }

        [Serializable]
        public class PreviewModelUploadLinkModel
        {
            public string Url;
            public long FileSize;
        }

        /// <summary>
        /// Both confirm calls send the same body and differ only in the endpoint path, so bundle
        /// and preview-model confirmations must each use their own method.
        /// </summary>
        public static void ConfirmUploadCdn(string confirmUrl, bool isSuccess, string token, Action<ResponseObject> onCompleted)
        {
            var url = UrlHelper.BaseAssetSecurity + UrlHelper.ConfirmUploadCDN;
            var data = new ConfirmUploadCdnModel()
            {
                Url = confirmUrl,
                IsSuccess = isSuccess
            };

            var postHeaders = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Content-Type", "application/json"),
            };

            NetworkManager.CreatePostRequest(url,
                onCompleted,
                token,
                data,
                postHeaders);
        }

        public static void ConfirmPreviewModelUploadCdn(string confirmUrl, bool isSuccess, string token, Action<ResponseObject> onCompleted)
        {
            var url = UrlHelper.BaseAssetSecurity + UrlHelper.ConfirmUploadGlbCDN;
            var data = new ConfirmUploadCdnModel()
            {
                Url = confirmUrl,
                IsSuccess = isSuccess
            };

            var postHeaders = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Content-Type", "application/json"),
            };

            NetworkManager.CreatePostRequest(url,
                onCompleted,
                token,
                data,
                postHeaders);
        }

        public static void RequestPreviewModelUploadLink(string bundleUrl, long fileSize, string token, Action<ResponseObject> onCompleted)
        {
            var url = UrlHelper.BaseAssetSecurity + UrlHelper.LinkForGlbCDN;
            var data = new PreviewModelUploadLinkModel()
            {
                Url = bundleUrl,
                FileSize = fileSize
            };

            var postHeaders = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Content-Type", "application/json"),
            };

            NetworkManager.CreatePostRequest(url,
                onCompleted,
                token,
                data, 
                postHeaders);
        }
        
        /// <summary>
        /// onCompleted runs exactly once, with the converted request result or, if anything throws,
        /// an error response built from the URL and the exception.
        /// </summary>
        public static async Task UploadFileToCDN(string url, string bundlePath, Action<float> progress, Action<ResponseObject> onCompleted)
        {
            ResponseObject responseObject;
            try
            {
                using (UnityWebRequest request = new UnityWebRequest(url, "PUT"))
                {
                    // Reads the body from the file at bundlePath instead of passing it in as a
                    // byte array.
                    request.uploadHandler = new UploadHandlerFile(bundlePath);
                    request.downloadHandler = new DownloadHandlerBuffer();
                    request.SetRequestHeader("Content-Type", "application/octet-stream");
                    request.SetRequestHeader("x-amz-acl", "public-read");
                    // Sends the body at once instead of first waiting for an HTTP 100-continue
                    // reply.
                    request.useHttpContinue = false;

                    var asyncOperation = request.SendWebRequest();

                    // Polls every 10 ms, and progress is reported only while the request runs, so
                    // callers may never see 1 and should treat onCompleted as the end.
                    while (!asyncOperation.isDone)
                    {
                        progress?.Invoke(request.uploadProgress); // Uploading progress
                        await Task.Delay(10);
                    }

                    // Converted before the using block disposes the request; the URL is set
                    // afterwards so the response names the target.
                    responseObject = (ResponseObject)request;
                    responseObject.Url = url;
                }
            }
            catch (Exception e)
            {
                responseObject = new ResponseObject(url, e);
            }

            onCompleted?.Invoke(responseObject);
        }
        
        /// <summary>
        /// A null DTO ends the call at once with a 400 "UNITY_ERROR" response and sends no request;
        /// otherwise the task completes when NetworkManager's upload does.
        /// </summary>
        public static async Task UploadDataToServer(UploadingInfoStructure uploadingInfo, string token, Action<float> progress, Action<ResponseObject> onCompleted)
        {
            var bundleDTO = uploadingInfo.GetAssetBundleDTO();
            if (bundleDTO == null)
            {
                string msg = string.Format("[Dorranix Creator Kit] - {0} Upload error, dto is null", uploadingInfo.GetUploadCategory());
                onCompleted?.Invoke(new ResponseObject(new ResponseError(400, "UNITY_ERROR", msg)));
                return;
            }

            string url = UrlHelper.BaseAssetSecurity + UrlHelper.UploadBundleData;
            WWWForm form = PrepareWWWForm(uploadingInfo, bundleDTO);
            
            await NetworkManager.CreatePostRequestProgressAsync(url, form, token, progress, onCompleted);
        }
        
        /// <summary>
        /// The form holds the DTO as JSON under objectData and the preview picture under image,
        /// which are always added; preview360 and the scripts archive, named objectPackage.zip, are
        /// added only when present.
        /// </summary>
        private static WWWForm PrepareWWWForm(UploadingInfoStructure info, AssetBundleDTO bundleDTO)
        {
            WWWForm form = new WWWForm();
            
            string dtoJson = SerializeHelper.SerializeObject(bundleDTO, true);
            form.AddField("objectData", dtoJson);
            form.AddBinaryData("image", info.PreviewPictureRelativeData);

            if (info.Preview360RelativeData != null)
            {
                form.AddBinaryData("preview360", info.Preview360RelativeData);
            }

            if (info.WorldScriptsData != null)
            {
                form.AddBinaryData("objectScripts", info.WorldScriptsData, "objectPackage.zip");
            }

            return form;
        }
    }
}
