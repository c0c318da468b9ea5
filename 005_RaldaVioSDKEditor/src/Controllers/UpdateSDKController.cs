/*
 * Checks a server for the current SDK version, downloads the update package to a local file and
 * imports it into the Unity editor. CheckUpdateSDK sends a request whose response fills the public
 * status fields and the static VersionCheckStatus, then reports to the constructor's callback on
 * the main thread. GetActualVersionSDK downloads to FilesHelper.SDKUpdateFilePath and relays
 * progress and completion through EditorApplication.delayCall. UpdateSDK imports that file if it
 * exists, and a static handler on importPackageFailed deletes the file when any import fails, so a
 * broken download is not reused.
 */
using System;
using System.IO;
using RaldaVio.Common.Response;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Utilities;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Managers;
using UnityEditor;
using UnityEngine;
using UrlHelper = RaldaVio.SDK.Editor.Helpers.UrlHelper;

namespace RaldaVio.SDK.Editor.Controllers
{
	public class UpdateSDKController
	{
        public string ServerVersionSDK;
		public bool IsActualVersionSDK;
        public bool IsCheckSuccessfull;
		public bool IsDownloaded;
		public bool IsStartDownload;

        /// <summary>
        /// Static, so it is shared by all instances, and every new controller resets it to
        /// VERSION_NOT_CHECKED.
        /// </summary>
        public static VersionCheck VersionCheckStatus = VersionCheck.VERSION_NOT_CHECKED;

		private Action<bool> OnCheckedCallback;
		private Action<bool> DownloadFinishedCallback;
		private Action<float> DownloadProgressionCallback;

		private const string SHOW_CONTENT_CHANGES_KEY = "PackagesManagerShowContentChanges";
		/// <summary>
		/// Static guard that keeps RemoveBrokenFile from being added twice when several controllers
		/// are created; UnsubscribeFromEvents clears it so a later controller can subscribe again.
		/// </summary>
		private static bool CallbackSubscribed = false;

		public static bool ShowContentChangesAtStart
		{
			// Kept in EditorPrefs so it survives editor restarts; it reads as true until something
			// sets it.
			get => EditorPrefs.GetBool(SHOW_CONTENT_CHANGES_KEY, true);
			set => EditorPrefs.SetBool(SHOW_CONTENT_CHANGES_KEY, value);
		}

		public UpdateSDKController(Action<bool> onCheckedCallback = null)
		{
			SubscribeToEvents();

			VersionCheckStatus = VersionCheck.VERSION_NOT_CHECKED;
			OnCheckedCallback = onCheckedCallback;
            IsCheckSuccessfull = false;
			IsDownloaded = false;
            IsStartDownload = false;
		}

		public void CheckUpdateSDK()
		{
			NetworkManager.CreateGetRequest(UrlHelper.ActualVersionSDK, LoadVersionOfSDKCompleted, DataController.Token);
		}
		
		private void LoadVersionOfSDKCompleted(ResponseObject response)
		{
			if (response.Status == ResponseStatus.SUCCESS)
			{
				VersionDTO version = response.LoadAs<VersionDTO>();

				if (version == null)
				{
					Debug.LogError("UpdateSDKController: unexpected null");

					VersionCheckStatus = VersionCheck.ERROR;

					VersionChecked(false);
				}
				else if (string.IsNullOrEmpty(version.GetHash()))
				{
					Debug.LogError("UpdateSDKController: SDK version hash is empty");

					VersionCheckStatus = VersionCheck.ERROR;

					VersionChecked(false);
				}
				else
				{
                    ServerVersionSDK = version.versionName;

                    // Local counts as current when it is at least the server version or the server
                    // flags maintenance; for example, local 1.2 against server 1.3 without
                    // maintenance gives false and NEW_VERSION_AVAILABLE.
                    IsActualVersionSDK = DataController.CurrentVersionSDK >= version.GetVersion() || version.maintenance;

                    if (!IsActualVersionSDK)
					{
						// A package left on disk by an earlier download marks the update as
						// downloaded, so UpdateSDK can import it without downloading again.
						if (File.Exists(FilesHelper.SDKUpdateFilePath))
						{
							IsDownloaded = true;
						}
					}

					IsCheckSuccessfull = true;

                    VersionCheckStatus = IsActualVersionSDK ? VersionCheck.VERSION_UP_TO_DATE : VersionCheck.NEW_VERSION_AVAILABLE;

                    VersionChecked(IsActualVersionSDK);
                }
			}
			else if (response.Status == ResponseStatus.ERROR)
			{
				// Statuses other than SUCCESS and ERROR fall through both branches, leaving the
				// status unchanged and never calling the callback.
				Debug.LogError("UpdateSDKController: SDK version hash receipt error " + response?.Error?.GetMessage());

                VersionChecked(false);

                VersionCheckStatus = VersionCheck.ERROR;
            }
		}
		
		private void VersionChecked(bool isChecked)
		{
			// The response handler may run off the main thread, so the callback is queued onto it;
			// with no dispatcher instance the callback is skipped.
			UnityMainThreadDispatcher.Instance?.Enqueue(() => OnCheckedCallback?.Invoke(isChecked));
		}

		public void SubscribeToEvents()
		{
			if (!CallbackSubscribed)
			{
				AssetDatabase.importPackageFailed += RemoveBrokenFile;
				CallbackSubscribed = true;
			}
		}

		public void UnsubscribeFromEvents()
		{
			CallbackSubscribed = false;
			AssetDatabase.importPackageFailed -= RemoveBrokenFile;
		}

		/// <summary>
		/// Static so that the one delegate added in SubscribeToEvents can be removed from any
		/// instance.
		/// </summary>
		private static void RemoveBrokenFile(string packageName, string errorMessage)
		{
			if (File.Exists(FilesHelper.SDKUpdateFilePath))
			{
				File.Delete(FilesHelper.SDKUpdateFilePath);
			}

			Debug.Log("SDK Update paused. Downloaded package is broken.");
		}

		public void GetActualVersionSDK(Action<bool> downloadFinishedCallback = null, Action<float> downloadProgressionCallback = null)
		{
            DownloadFinishedCallback = downloadFinishedCallback;
            DownloadProgressionCallback = downloadProgressionCallback;
            IsStartDownload = true;
			// Cleared so a file from before is not reported as ready while the new download
			// overwrites it.
			IsDownloaded = false;

			// The download writes into this folder, so it must exist first.
			if (!Directory.Exists(FilesHelper.SaveFolderSDK))
			{
				Directory.CreateDirectory(FilesHelper.SaveFolderSDK);
			}

			NetworkManager.CreateGetRequestAsync(new Uri(UrlHelper.SDKUpdateLink), FilesHelper.SDKUpdateFilePath, OnDownloadProgress, OnDownloadCompleted);
		}

		private void OnDownloadProgress(float progress)
		{
			// Defers the progress callback to the editor's main-thread update loop.
			EditorApplication.delayCall += () => DownloadProgressionCallback?.Invoke(progress);
		}

        private void OnDownloadCompleted(bool success, Exception error)
        {
            EditorApplication.delayCall += () =>
            {
                if (error != null)
                {
                    Debug.LogError(error);
                }

                // Counts as downloaded only when the flag is true and no exception came back.
                IsDownloaded = success && error == null;
                IsStartDownload = false;

                DownloadFinishedCallback?.Invoke(success);
            };
        }

		public void UpdateSDK(Action OnImportPackageFinished = null)
		{
			if (File.Exists(FilesHelper.SDKUpdateFilePath))
			{
				// Set before the import so the change notes are shown on the next start.
				ShowContentChangesAtStart = true;

				// Declared as null first so the finish lambda can refer to them before they are
				// assigned.
				AssetDatabase.ImportPackageCallback onCompleted = null;
				AssetDatabase.ImportPackageCallback onCancelled = null;
				AssetDatabase.ImportPackageFailedCallback onFailed = null;
				// Whichever of complete, cancel or fail fires first removes all three handlers, so
				// later imports do not trigger this callback again.
				Action finish = () =>
				{
					AssetDatabase.importPackageCompleted -= onCompleted;
					AssetDatabase.importPackageCancelled -= onCancelled;
					AssetDatabase.importPackageFailed -= onFailed;
					OnImportPackageFinished?.Invoke();
				};
				onCompleted = packageName => finish();
				onCancelled = packageName => finish();
				onFailed = (packageName, errorMessage) => finish();
				AssetDatabase.importPackageCompleted += onCompleted;
				AssetDatabase.importPackageCancelled += onCancelled;
				AssetDatabase.importPackageFailed += onFailed;

				// Passing true opens Unity's interactive import dialog, so the user can cancel.
				AssetDatabase.ImportPackage(FilesHelper.SDKUpdateFilePath, true);
			}
			else
			{
				Debug.LogWarning("SDKController: Archive " + FilesHelper.SDKUpdateFilePath + " was not found, import aborted.");
			}
		}

		public enum VersionCheck
		{
			VERSION_UP_TO_DATE = 0,
			VERSION_NOT_CHECKED = 1,
			NEW_VERSION_AVAILABLE = 2,
			ERROR = 3,
		}
	}
}
