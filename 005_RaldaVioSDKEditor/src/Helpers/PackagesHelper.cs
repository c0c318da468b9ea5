/*
 * Keeps the stored versions of the render pipeline and XR packages in step with what the Unity
 * Package Manager reports, and adds packages on request. Each flow starts an asynchronous Package
 * Manager request, then polls it from EditorApplication.update until it completes and unhooks the
 * poller. Listing runs when the editor loads and once more after the next script compilation
 * finishes. Its results go to DataController.SetPackageVersion.
 */
using System.Collections.Generic;
using System.Linq;
using RaldaVio.Common.SDK;
using RaldaVio.SDK.Controllers;
using UnityEditor;
using UnityEditor.PackageManager;
using UnityEditor.PackageManager.Requests;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Helpers
{
    public class PackagesHelper
    {
        /// <summary>
        /// True only while a list request is in flight, so a second LoadPackagesInfo call cannot
        /// start an overlapping request.
        /// </summary>
        private static bool _isLoaded = false;
        private static ListRequest _request = null; 
        private static AddRequest _addRequest = null; 
        /// <summary>
        /// Package types whose installed version is looked up after each listing.
        /// </summary>
        private static List<PackagesType> _requiredPackages = new List<PackagesType>()
        {
            PackagesType.RENDER_PIPELINE,
            PackagesType.XR
        };
        
        [InitializeOnLoadMethod]
        private static void Init()
        {
            _isLoaded = false;
            
            // Removing before adding keeps a single subscription if Init runs again.
            UnityEditor.Compilation.CompilationPipeline.compilationFinished -= OnCompilationFinished;
            UnityEditor.Compilation.CompilationPipeline.compilationFinished += OnCompilationFinished;
            
            LoadPackagesInfo();
        }

        private static void OnCompilationFinished(object obj)
        {
            LoadPackagesInfo();
            // The handler unsubscribes itself, so only the first compilation after load triggers a
            // refresh.
            UnityEditor.Compilation.CompilationPipeline.compilationFinished -= OnCompilationFinished;
        }

        public static void AddPackage(string packageName, System.Action<StatusCode, Error> onAddedRequest)
        {
            Debug.Log(aa.ý.q说() + packageName);
            // Only one callback is held, and a later AddPackage call replaces it.
            _onAddedRequest = onAddedRequest;
            _addRequest = Client.Add(packageName);
            EditorApplication.update += OnAddPackage;
        }
        
        private static System.Action<StatusCode, Error> _onAddedRequest;

        private static void OnAddPackage()
        {
            if (!_addRequest.IsCompleted)
                return;
            
            // Runs once when the request completes, passing the final status and its error.
            _onAddedRequest?.Invoke(_addRequest.Status, _addRequest.Error);
            
            EditorApplication.update -= OnAddPackage;
        }
        
        private static void LoadPackagesInfo()
        {
            if (_isLoaded)
                return;

            _isLoaded = true;
            _request = Client.List();
            EditorApplication.update += OnGetVersionByName;
        }

        private static void OnGetVersionByName()
        {
            if (!_request.IsCompleted)
                return;

            if (_request.Status == StatusCode.Success)
            {
                foreach (var packageType in _requiredPackages)
                {
                    var info = _request.Result.ToList().Find(x => x.name.Equals(packageType.ToPackageName()));
                    if (info == null)
                    {
                        // A package that is not installed is stored with an empty version string.
                        DataController.SetPackageVersion(packageType, string.Empty);
                        continue;
                    }
                    DataController.SetPackageVersion(packageType, info.version);
                }
            }   
            else if (_request.Status >= StatusCode.Failure) Debug.LogError(_request.Error.message);
            // Unhooking the poller and clearing the flag lets the next LoadPackagesInfo call start
            // a new listing.
            EditorApplication.update -= OnGetVersionByName;
            _isLoaded = false;
        }
    }
}
