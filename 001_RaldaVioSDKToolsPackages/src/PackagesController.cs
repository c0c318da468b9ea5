/*
 * Starts package manager requests to remove, add or list packages, then watches each one to
 * completion by hooking a polling method into the editor update loop. Each public method stores
 * its request, and any callback, in static fields and subscribes its matching handler. The handler
 * checks the request every editor frame. Once the request is done, the handler logs success or the
 * error and unsubscribes itself. Adding reports back through a callback whether or not it
 * succeeded, listing reports back only on success, and removing reports only through the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEditor.PackageManager;
using UnityEditor.PackageManager.Requests;
using UnityEngine;
using PackageInfo = UnityEditor.PackageManager.PackageInfo;

namespace RaldaVio.SDK.Tools.Packages
{
    public class PackagesController
    {
        #region Variables

        /// <summary>
        /// The update handlers take no arguments, so the pending requests sit in static fields
        /// where the handlers can read them.
        /// </summary>
        private static ListRequest _listRequest;
        private static AddRequest _addRequest;

        private static RemoveRequest _removeRequest;
        private static event Action<List<PackageInfo>> _onInstalledPackagesReseived;

        /// <summary>
        /// AddPackage sets this and OnAddPackage invokes it when the add request finishes; if it is
        /// null, no one is told.
        /// </summary>
        private static Action<AddRequest> _addRequestCallback;

        /// <summary>
        /// Adds requested while another add is still unreported, started in order once it is reported.
        /// </summary>
        private static readonly Queue<Action> _pendingAdds = new Queue<Action>();

        #endregion

        public static void RemovePackage(string packageName)
        {
            Debug.Log("[DorranixSDK] RemovingPackage: " + packageName);
            _removeRequest = Client.Remove(packageName);
            // After this subscription, OnRemovePackage runs every editor frame until the request
            // completes and it removes itself.
            EditorApplication.update += OnRemovePackage;
        }

        private static void OnRemovePackage()
        {
            if (_removeRequest.IsCompleted)
            {
                if (_removeRequest.Status == StatusCode.Success)
                {
                    Debug.Log("[DorranixSDK] Removed: " + _removeRequest.PackageIdOrName);
                }
                else if (_removeRequest.Status >= StatusCode.Failure)
                {
                    Debug.LogError(_removeRequest.Error.message);
                }

                EditorApplication.update -= OnRemovePackage;
            }
        }

        public static void AddPackage(string packageName, string packageVersion, Action<AddRequest> callback = null)
        {
            if (_addRequest != null)
            {
                _pendingAdds.Enqueue(() => AddPackage(packageName, packageVersion, callback));
                return;
            }
            Debug.Log("[DorranixSDK] AddingPackage: "+ packageName + "@" + packageVersion);
            _addRequestCallback = callback;
            _addRequest = Client.Add(packageName + "@" + packageVersion);
            EditorApplication.update += OnAddPackage;
        }

        private static void OnAddPackage()
        {
            if (_addRequest.IsCompleted)
            {
                if (_addRequest.Status == StatusCode.Success)
                {
                    Debug.Log("[DorranixSDK] Added: " + _addRequest.Result.packageId);              
                }
                else if (_addRequest.Status >= StatusCode.Failure)
                {
                    Debug.LogError(_addRequest.Error.message);
                }

                // This runs on failure too, so the callback must check the request's Status before
                // reading Result.
                _addRequestCallback?.Invoke(_addRequest);
                EditorApplication.update -= OnAddPackage;
                _addRequest = null;
                if (_pendingAdds.Count > 0)
                {
                    _pendingAdds.Dequeue()();
                }
            }
        }

        public static void GetInstalledPackages(Action<List<PackageInfo>> onInstalledPackagesReseived)
        {
            // Plain assignment replaces whatever handler an earlier call set.
            _onInstalledPackagesReseived = onInstalledPackagesReseived;
            _listRequest = Client.List();
            EditorApplication.update += OnInstalledPackagesReseived;
        }

        private static void OnInstalledPackagesReseived()
        {
            if (_listRequest.IsCompleted)
            {
                if (_listRequest.Status == StatusCode.Success)
                {
                    _onInstalledPackagesReseived?.Invoke(_listRequest.Result.ToList());
                }
                else if (_listRequest.Status >= StatusCode.Failure)
                {
                    Debug.LogError(_listRequest.Error.message);
                }

                EditorApplication.update -= OnInstalledPackagesReseived;
            }
        }
    }
}
