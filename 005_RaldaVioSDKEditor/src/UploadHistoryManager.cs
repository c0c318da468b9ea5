/*
 * Loads the signed-in user's upload history from the server into an editor window and keeps
 * polling while any record is still in progress. Opening the window or calling RefreshHistory
 * cancels any pending poll and sends a GET request. RequestCompleted stores the records, passes
 * them to the window and reschedules. Scheduling hooks EditorApplication.update, which waits 30
 * seconds and then reloads without the loading view. Static flags drop overlapping requests and
 * let EnsureHistoryLoaded trigger a load only once per domain load.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RaldaVio.Common.Response;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Managers;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor
{
    /// <summary>
    /// Shape of each entry read from a successful response; Status decides whether polling
    /// continues.
    /// </summary>
    [Serializable]
    public class UploadHistoryRecord
    {
        public string Id;
        public string Name;
        public DateTime? Date;
        public RaldaVio.Bundles.CategoryType? Category;
        public StatusType Status;
        public string ErrorMessage;
        public string AdditionalInfo;
    }
    
    public class UploadHistoryManager
    {
        /// <summary>
        /// A response handled at timeSinceStartup 100 schedules the next reload for 130.
        /// </summary>
        private const double AUTO_REFRESH_INTERVAL_SECONDS = 30.0;

        [MenuItem("Dorranix SDK/Upload History", false, 5)]
        public static void OpenWindow()
        {
            // The window must exist first, because LoadHistoryRecords returns without a request
            // when UploadHistoryWindow.Instance is null.
            UploadHistoryWindow.ShowWindow();
            RefreshHistory();
        }
        
        public static void EnsureHistoryLoaded()
        {
            // The flag is set by every RefreshHistory call, even one whose load was skipped, so
            // this stays a no-op until statics reset on domain reload.
            if (_refreshRequestedInCurrentDomain)
            {
                return;
            }

            RefreshHistory();
        }

        public static void RefreshHistory()
        {
            _refreshRequestedInCurrentDomain = true;
            // Removing the pending poll first keeps a manual refresh and a scheduled one from both
            // firing.
            StopAutoRefresh();
            LoadHistoryRecords(true);
        }

        /// <summary>
        /// Set just before a request is sent and cleared only when RequestCompleted runs; while
        /// set, new loads are dropped.
        /// </summary>
        private static bool _requestInProgress = false;
        private static bool _refreshRequestedInCurrentDomain = false;
        private static double _nextAutoRefreshTime = 0.0;
        private static List<UploadHistoryRecord> _historyRecords = new List<UploadHistoryRecord>();

        private static void LoadHistoryRecords(bool showLoading)
        {
            if (_requestInProgress)
            {
                return;
            }

            UploadHistoryWindow window = UploadHistoryWindow.Instance;

            if (window == null)
            {
                return;
            }

            // Without a token no request is made and polling stops, so the window keeps this error
            // until a later refresh.
            if (!DataController.IsHaveToken)
            {
                StopAutoRefresh();
                window.ShowError("Sign in to synchronize the latest upload history from the server.");
                return;
            }

            _requestInProgress = true;

            if (showLoading)
            {
                window.ShowLoading();
            }

            NetworkManager.CreateGetRequest(
                UrlHelper.GetInfoRecords,
                RequestCompleted,
                DataController.Token,
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("<query-key>", "<query-value>")
                });
        }

        private static void RequestCompleted(ResponseObject response)
        {
            _requestInProgress = false;

            UploadHistoryWindow window = UploadHistoryWindow.Instance;
            
            switch (response.Status)
            {
                case ResponseStatus.SUCCESS:
                    // A null result becomes an empty list, so later Exists calls never see null.
                    _historyRecords = response.LoadAs<List<UploadHistoryRecord>>() ?? new List<UploadHistoryRecord>();
                    
                    if (window != null)
                    {
                        window.SetRecords(_historyRecords);
                        // Both branches reschedule; ScheduleAutoRefreshIfNeeded itself returns
                        // early when the window is gone. Statuses other than SUCCESS and ERROR
                        // leave records and schedule untouched.
                        ScheduleAutoRefreshIfNeeded();
                    }
                    else
                    {
                        ScheduleAutoRefreshIfNeeded();
                    }

                    break;
                case ResponseStatus.ERROR:
                    var errorMessage = response.Error?.GetMessage();
                    Debug.LogError(errorMessage);
                    
                    if (window != null)
                    {
                        window.ShowError(string.IsNullOrEmpty(errorMessage) ? "Failed to load upload history." : errorMessage);
                        ScheduleAutoRefreshIfNeeded();
                    }
                    else
                    {
                        ScheduleAutoRefreshIfNeeded();
                    }

                    break;
            }
        }

        private static void ScheduleAutoRefreshIfNeeded()
        {
            // Unsubscribing first matters because += on an event adds a duplicate handler if one
            // is already attached.
            StopAutoRefresh();

            if (UploadHistoryWindow.Instance == null)
            {
                return;
            }

            // Only Pending, Uploaded or Validated records can still change, so a list without them
            // schedules no poll.
            if (!_historyRecords.Exists(IsActiveRecord))
            {
                return;
            }

            _nextAutoRefreshTime = EditorApplication.timeSinceStartup + AUTO_REFRESH_INTERVAL_SECONDS;
            EditorApplication.update += AutoRefreshUpdate;
        }

        private static void AutoRefreshUpdate()
        {
            if (UploadHistoryWindow.Instance == null)
            {
                StopAutoRefresh();
                return;
            }

            if (EditorApplication.timeSinceStartup < _nextAutoRefreshTime)
            {
                return;
            }

            // Unsubscribed before loading so each schedule fires once; false skips the loading
            // view so the current list stays visible during background polls.
            StopAutoRefresh();
            LoadHistoryRecords(false);
        }

        public static void StopAutoRefresh()
        {
            // Removing a handler that is not attached has no effect, so repeated calls are
            // harmless.
            EditorApplication.update -= AutoRefreshUpdate;
            _nextAutoRefreshTime = 0.0;
        }

        private static bool IsActiveRecord(UploadHistoryRecord record)
        {
            // Null entries count as inactive.
            return record != null && (
                record.Status == StatusType.Pending ||
                record.Status == StatusType.Uploaded ||
                record.Status == StatusType.Validated);
        }
    }
}
