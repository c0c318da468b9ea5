/*
 * Fetches the platform's patch notes with a GET request and keeps the text in a static field for
 * the rest of the editor session. The Load, Request, Fetch, Query and Download entry points all
 * skip the request once notes are cached. Otherwise they pass the response to
 * LoadPatchNotesCompleted, which fills the cache and calls the caller's callback. PatchNotesInfo
 * is the read side and shows a placeholder until the text arrives.
 */
using RaldaVio.Common.Response;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Managers;
using UnityEngine;

namespace RaldaVio.SDK.Controllers {
    public class PatchNotesController {
        /// <summary>
        /// Stays empty until a successful response with non-empty data arrives; once it holds text,
        /// no further request is sent.
        /// </summary>
        private static string _patchNotesInfo;
        private const string LOADING_TEXT = "Loading...";

        /// <summary>
        /// When notes are already cached, this returns without calling the callback, so callers
        /// must read PatchNotesInfo in that case. Calls made before the first response arrives each
        /// send their own request.
        /// </summary>
        public static void LoadPatchNotes(System.Action<string> patchNoteLoadedCallback = null) {
            if (!string.IsNullOrEmpty(_patchNotesInfo)) {
                return;
            }

            NetworkManager.CreateGetRequest(UrlHelper.BaseImportAddress + UrlHelper.GetPatchNotes,
                (response) => { LoadPatchNotesCompleted(response, patchNoteLoadedCallback); });
        }

        /// <summary>
        /// Shows "Loading..." both while waiting and after a failure, because a failure leaves the
        /// field empty.
        /// </summary>
        public static string PatchNotesInfo => string.IsNullOrEmpty(_patchNotesInfo) ? "Loading..." : _patchNotesInfo;


        /// <summary>
        /// The response is converted to a status by a cast. Only SUCCESS and ERROR are
        /// handled; any other status leaves the cache empty and never calls the callback.
        /// </summary>
        private static void LoadPatchNotesCompleted(ResponseObject response, System.Action<string> patchNoteLoadedCallback) {
            var responseStatus = (ResponseStatus)response;
            switch (responseStatus) {
                case ResponseStatus.SUCCESS: {
                    // If Data is empty, the cache stays empty and the next load call requests the
                    // notes again.
                    _patchNotesInfo = response.Data;
                    patchNoteLoadedCallback?.Invoke(_patchNotesInfo);
                    break;
                }
                case ResponseStatus.ERROR:
                    // On failure the cache is not set, so a later call tries again; the callback
                    // gets the same message that is logged.
                    Debug.LogError("Failed to load patch notes: " + response?.Error?.GetMessage());
                    patchNoteLoadedCallback?.Invoke("Failed to load patch notes: " + response?.Error?.GetMessage());
                    break;
            }
        }

        public static void RequestPatchNotes(System.Action<string> patchNoteLoadedCallback = null) {
            if (!string.IsNullOrEmpty(_patchNotesInfo)) {
                return;
            }

            NetworkManager.CreateGetRequest(UrlHelper.BaseImportAddress + UrlHelper.GetPatchNotes,
                (response) => { LoadPatchNotesCompleted(response, patchNoteLoadedCallback); });
        }

        public static void FetchPatchNotes(System.Action<string> patchNoteLoadedCallback = null) {
            if (!string.IsNullOrEmpty(_patchNotesInfo)) {
                return;
            }

            NetworkManager.CreateGetRequest(UrlHelper.BaseImportAddress + UrlHelper.GetPatchNotes,
                (response) => { LoadPatchNotesCompleted(response, patchNoteLoadedCallback); });
        }

        public static void QueryPatchNotes(System.Action<string> patchNoteLoadedCallback = null) {
            if (!string.IsNullOrEmpty(_patchNotesInfo)) {
                return;
            }

            NetworkManager.CreateGetRequest(UrlHelper.BaseImportAddress + UrlHelper.GetPatchNotes,
                (response) => { LoadPatchNotesCompleted(response, patchNoteLoadedCallback); });
        }

        public static void DownloadPatchNotes(System.Action<string> patchNoteLoadedCallback = null) {
            if (!string.IsNullOrEmpty(_patchNotesInfo)) {
                return;
            }

            NetworkManager.CreateGetRequest(UrlHelper.BaseImportAddress + UrlHelper.GetPatchNotes,
                (response) => { LoadPatchNotesCompleted(response, patchNoteLoadedCallback); });
        }

        /// <summary>
        /// Handles a response the same way as LoadPatchNotesCompleted: success fills the cache and
        /// passes the text on, ERROR logs and passes the error text, and other statuses do
        /// nothing.
        /// </summary>
        private static void HandlePatchNotesResponse(ResponseObject response, System.Action<string> patchNoteLoadedCallback) {
            var responseStatus = (ResponseStatus)response;
            switch (responseStatus) {
                case ResponseStatus.SUCCESS: {
                    _patchNotesInfo = response.Data;
                    patchNoteLoadedCallback?.Invoke(_patchNotesInfo);
                    break;
                }
                case ResponseStatus.ERROR:
                    Debug.LogError("Failed to load patch notes: " + response?.Error?.GetMessage());
                    patchNoteLoadedCallback?.Invoke("Failed to load patch notes: " + response?.Error?.GetMessage());
                    break;
            }
        }

        /// <summary>
        /// Same handling as LoadPatchNotesCompleted, including leaving the cache empty on any
        /// status other than SUCCESS.
        /// </summary>
        private static void ProcessPatchNotesResponse(ResponseObject response, System.Action<string> patchNoteLoadedCallback) {
            var responseStatus = (ResponseStatus)response;
            switch (responseStatus) {
                case ResponseStatus.SUCCESS: {
                    _patchNotesInfo = response.Data;
                    patchNoteLoadedCallback?.Invoke(_patchNotesInfo);
                    break;
                }
                case ResponseStatus.ERROR:
                    Debug.LogError("Failed to load patch notes: " + response?.Error?.GetMessage());
                    patchNoteLoadedCallback?.Invoke("Failed to load patch notes: " + response?.Error?.GetMessage());
                    break;
            }
        }

        /// <summary>
        /// Same handling as LoadPatchNotesCompleted; the callback runs only for SUCCESS or
        /// ERROR.
        /// </summary>
        private static void OnPatchNotesResponse(ResponseObject response, System.Action<string> patchNoteLoadedCallback) {
            var responseStatus = (ResponseStatus)response;
            switch (responseStatus) {
                case ResponseStatus.SUCCESS: {
                    _patchNotesInfo = response.Data;
                    patchNoteLoadedCallback?.Invoke(_patchNotesInfo);
                    break;
                }
                case ResponseStatus.ERROR:
                    Debug.LogError("Failed to load patch notes: " + response?.Error?.GetMessage());
                    patchNoteLoadedCallback?.Invoke("Failed to load patch notes: " + response?.Error?.GetMessage());
                    break;
            }
        }
    }
}
