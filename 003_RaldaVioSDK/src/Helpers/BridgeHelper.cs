/*
 * Downloads the bridge archive, unpacks it into the project's Assets tree and reports the outcome
 * through one stored callback. LoadBridge keeps the caller's callback in a static field, resets
 * progress and starts an asynchronous GET that writes the archive to the project root.
 * NetworkManager then drives LoadBridgeProgressChanged and LoadBridgeCompleted. On a successful
 * download, LoadBridgeCompleted unpacks the archive and clears BridgeInstalling before invoking
 * the callback. The two public static fields are the shared state callers can read while a
 * download runs, and ClearInstalledBridge and GetVersion work on the same fixed paths afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using RaldaVio.Common;
using RaldaVio.Helpers;
using RaldaVio.SDK.Managers;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace RaldaVio.SDK.Helpers
{
    public static class BridgeHelper
    {
        /// <summary>
        /// Set true once the request has been started and reset to false on every completion path,
        /// before the callback runs.
        /// </summary>
        public static bool BridgeInstalling = false;
        public static float BridgeInstallingProgress = 0f;
        /// <summary>
        /// Only one callback is held, so a second LoadBridge call before completion replaces the
        /// first caller's callback.
        /// </summary>
        private static Action<bool, string> _onBridgeInstallationFinished;
        private const string ARCHIVE_NAME = "RaldaVio.Bridge.zip";
        private const string INSTALLED_FILES_FOLDER = "Plugins/RaldaVio/Bridge";
        private const string DLL_NAME = "RaldaVio.Bridge.dll";
        
        /// <summary>
        /// Start installation process and save resources to directory Plugins/RaldaVio/Bridge
        /// WARNING: The archive is downloaded from the RaldaVio server and then unpacked
        /// </summary>
        /// <param name="onDownloadFinished">Result</param>
        public static void LoadBridge(Action<bool, string> onDownloadFinished)
        {
            _onBridgeInstallationFinished = onDownloadFinished;

            BridgeInstallingProgress = 0;

            // The archive path is passed as the download target, so the file lands one level above
            // the Assets folder, outside the imported assets.
            NetworkManager.CreateGetRequestAsync(new Uri(UrlHelper.BridgeArchiveUrl), BridgeHelper.GetArchivePath, LoadBridgeProgressChanged, LoadBridgeCompleted);
            BridgeInstalling = true;
        }
        
        /// <summary>
        /// Start uninstall proccess
        /// </summary>
        public static void ClearInstalledBridge()
        {
            if (File.Exists(GetArchivePath))
                File.Delete(GetArchivePath);
            // A false result from DeleteDir is only logged; the archive deletion above is not
            // undone.
            if (!DirectoryHelper.DeleteDir(GetFolderPath, true, true))
                Debug.LogError(UtilS.bridgeClearError);
        }

        /// <summary>
        /// Get full archive file path
        /// </summary>
        public static string GetArchivePath => Path.Combine(GetProjectPath(), ARCHIVE_NAME);

        /// <summary>
        /// Get full directory path for archive content
        /// </summary>
        public static string GetFolderPath => Path.Combine(Application.dataPath, INSTALLED_FILES_FOLDER);

        /// <summary>
        /// Get full Bridge.dll path for content 
        /// </summary>
        public static string GetDllPath => Path.Combine(GetFolderPath, DLL_NAME);

        /// <summary>
        /// Unpack bridge archive file and save content to GetFolderPath()
        /// </summary>
        public static (bool,string) UnpackInstallationArchive()
        {
            try
            {
                // Any exception from extraction, such as a missing archive, is turned into a false
                // result carrying its message instead of propagating.
                ZipFile.ExtractToDirectory(GetArchivePath,GetFolderPath);
                return (true, string.Empty);
            }
            catch (Exception e)
            {
                return (false,UtilS.bridgeInstallationError +" " + e.Message);
            }
        }
        
        /// <summary>
        /// Get source bridge version
        /// </summary>
        public static VersionObject GetVersion()
        {
            return new VersionObject(FileVersionInfo.GetVersionInfo(GetDllPath).FileVersion.Remove(0,2),UtilS.currentSDKVersion);
        }

        #region Private
        private static void LoadBridgeProgressChanged(float progress)
        {
            BridgeInstallingProgress = progress;
        }
        private static void LoadBridgeCompleted(bool success, Exception error)
        {
            try
            {
                if (error!=null)
                    Debug.LogError(error);
            }
            catch (Exception e)
            {
                // ignored
            }
            // When success is false but error is null, the message ends with the base error text
            // and a trailing space.
            if (!success || error != null)
            {
                BridgeInstalling = false;
                _onBridgeInstallationFinished?.Invoke(false, UtilS.bridgeInstallationError + " " + error?.Message);
                return;
            }
            var unpackResult = UnpackInstallationArchive();
            // Cleared before the callback so the handler already sees the installation as
            // finished.
            BridgeInstalling = false;
            _onBridgeInstallationFinished?.Invoke(unpackResult.Item1, unpackResult.Item2);
        }
        
        private static string GetProjectPath()
        {
            // Application.dataPath is the Assets folder, so its parent is the project root.
            return Directory.GetParent(Application.dataPath).FullName;
        }
        #endregion
    }
}
