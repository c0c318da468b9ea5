/*
 * Compares installed editor packages against a fixed list of required packages and a second list
 * from SupportedContent, logs required ones that are missing or outdated, and drives the manager
 * window. On editor load or from the menu, Init either requests the content notes first or goes
 * straight to the package query. The notes callback itself starts the package check, so both paths
 * end in the installed-package callback. That callback builds the required, supported and
 * additional lists and decides whether the window is shown, using static state shared between
 * calls: the window reference, the manual-open flag and the outdated flag set while the required
 * list is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.SDK.Tools.Data;
using UnityEditor;
using UnityEngine;
using PackageInfo = UnityEditor.PackageManager.PackageInfo;

namespace RaldaVio.SDK.Tools.Packages
{
    /// <summary>
    /// All members are static, so every caller shares one set of state; it is rebuilt each time the
    /// editor reloads scripts and CheckActualPackages runs again.
    /// </summary>
    public class PackagesManager
    {
        /// <summary>
        /// EditorPrefs keys; both preferences read as true until the user writes a value.
        /// </summary>
        private const string SHOW_AT_STARTUP_KEY = "PackagesManagerShowAtStartup";
        private const string SHOW_CONTENT_CHANGES_KEY = "PackagesManagerShowContentChanges";
        
        /// <summary>
        /// Window last shown by this class; while it is null, the computed lists are not handed to
        /// any window.
        /// </summary>
        private static PackagesManagerWindow _window;
        /// <summary>
        /// Set to true only inside GetInfoAboutRequiredPackages when a required package is missing
        /// or outdated; only CheckActualPackages clears it, so a later menu open keeps an earlier
        /// true value.
        /// </summary>
        private static bool _notActualPackagesState = false;
        /// <summary>
        /// True when the window was opened from the menu; the callback then leaves the window's
        /// visibility as it is.
        /// </summary>
        private static bool _openManualy = false;
        /// <summary>
        /// Fixed order of required packages; the same order is kept in the list passed to the
        /// window and in the log output.
        /// </summary>
        private static List<RequiredPackageShortInfo> _requiredPackages = new List<RequiredPackageShortInfo>
        {
            new RequiredPackageShortInfo() //0
            {
                Name = SupportedPackages.VRC_SDK_BASE_NAME,
                DisplayName = SupportedPackages.VRC_SDK_BASE_DISPLAY_NAME,
                RequiredVersion = SupportedPackages.VRC_SDK_BASE_REQUIRED_VERSION,
                Description = SupportedPackages.VRC_SDK_BASE_DESCRIPTION
            },
            new RequiredPackageShortInfo() //1
            {
                Name = SupportedPackages.UDON_NAME,
                DisplayName = SupportedPackages.UDON_DISPLAY_NAME,
                RequiredVersion = SupportedPackages.UDON_REQUIRED_VERSION,
                Description = SupportedPackages.UDON_DESCRIPTION
            },
            new RequiredPackageShortInfo() //2
            {
                Name = SupportedPackages.VRC_SDK_BASE_WORLDS_NAME,
                DisplayName = SupportedPackages.VRC_SDK_BASE_WORLDS_DISPLAY_NAME,
                RequiredVersion = SupportedPackages.VRC_SDK_BASE_WORLDS_REQUIRED_VERSION,
                Description = SupportedPackages.VRC_SDK_BASE_WORLDS_DESCRIPTION,
            },
            new RequiredPackageShortInfo() //3
            {
                Name = SupportedPackages.VRC_SDK_AVATARS,
                DisplayName = SupportedPackages.VRC_SDK_AVATARS_DISPLAY_NAME,
                RequiredVersion = SupportedPackages.VRC_SDK_AVATARS_REQUIRED_VERSION,
                Description = SupportedPackages.VRC_SDK_AVATARS_DESCRIPTION
            },
            new RequiredPackageShortInfo() //4
            {
                Name = SupportedPackages.VRC_SDK_WORLDS_NAME,
                DisplayName = SupportedPackages.VRC_SDK_WORLDS_NAME_DISPLAY_NAME,
                RequiredVersion = SupportedPackages.VRC_SDK_WORLDS_NAME_REQUIRED_VERSION,
                Description = SupportedPackages.VRC_SDK_WORLDS_NAME_DESCRIPTION
            },
            new RequiredPackageShortInfo() //5
            {
                Name = SupportedPackages.DORRANIX_UDON,
                DisplayName = SupportedPackages.DORRANIX_UDON_DISPLAY_NAME,
                RequiredVersion = SupportedPackages.DORRANIX_UDON_REQUIRED_VERSION,
                Description = SupportedPackages.DORRANIX_UDON_DESCRIPTION
            },
            new RequiredPackageShortInfo() //6
            {
                Name = SupportedPackages.DORRANIX_SHARED,
                DisplayName = SupportedPackages.DORRANIX_SHARED_DISPLAY_NAME,
                RequiredVersion = SupportedPackages.DORRANIX_SHARED_REQUIRED_VERSION,
                Description = SupportedPackages.DORRANIX_SHARED_DESCRIPTION
            },
            new RequiredPackageShortInfo() //7
            {
                Name = SupportedPackages.DORRANIX_AVATARS_SDK,
                DisplayName = SupportedPackages.DORRANIX_AVATARS_SDK_DISPLAY_NAME,
                RequiredVersion = SupportedPackages.DORRANIX_AVATARS_SDK_REQUIRED_VERSION,
                Description = SupportedPackages.DORRANIX_AVATARS_SDK_DESCRIPTION
            },
            new RequiredPackageShortInfo() //8
            {
                Name = SupportedPackages.DORRANIX_WORLDS_SDK,
                DisplayName = SupportedPackages.DORRANIX_WORLDS_SDK_DISPLAY_NAME,
                RequiredVersion = SupportedPackages.DORRANIX_WORLDS_SDK_REQUIRED_VERSION,
                Description = SupportedPackages.DORRANIX_WORLDS_SDK_DESCRIPTION
            },
            new RequiredPackageShortInfo() //9
            {
                Name = SupportedPackages.DORRANIX_EMOTES,
                DisplayName = SupportedPackages.DORRANIX_EMOTES_DISPLAY_NAME,
                RequiredVersion = SupportedPackages.DORRANIX_EMOTES_REQUIRED_VERSION,
                Description = SupportedPackages.DORRANIX_EMOTES_DESCRIPTION
            }
        };

        /// <summary>
        /// Replaced wholesale by each installed-package callback; empty until the first one
        /// arrives.
        /// </summary>
        private static List<PackageInfo> _installedPackages = new List<PackageInfo>();
        /// <summary>
        /// Null until the notes request returns; an empty result still counts as not loaded, so the
        /// next Init requests the notes again.
        /// </summary>
        private static string _contentNotesInfo;
        private const string LOADING_TEXT = "Loading...";
        // RALDAVIO_SERVER, when set, stands in for the scheme and host.
        private static readonly string CONTENT_URL = (Environment.GetEnvironmentVariable("RALDAVIO_SERVER")?.TrimEnd('/') ?? "https://content-api.example") + "/avatars/api/Rules/getContentNotes";

        /// <summary>
        /// Either branch ends in OnInstalledPackagesReseived: when notes are missing they are
        /// fetched first, and their callback runs the package check.
        /// </summary>
        private static void Init()
        {
            if (string.IsNullOrEmpty(_contentNotesInfo))
            {
                LoadPatchNotes();
            }
            else
            {
                CheckPackages();
            }
        }

        /// <summary>
        /// Runs automatically after the editor loads scripts; it clears both flags so this pass can
        /// open the window only by preference or because packages are out of date.
        /// </summary>
        [InitializeOnLoadMethod]
        public static void CheckActualPackages()
        {
            _notActualPackagesState = false;
            _openManualy = false;
            
            Init();
        }

        public static bool ShowWindowAtStartup 
        {
            // Defaults to true, so the window appears at startup until the user turns this off.
            get { return EditorPrefs.GetBool(SHOW_AT_STARTUP_KEY, true); }
            set { EditorPrefs.SetBool(SHOW_AT_STARTUP_KEY, value); }
        }

        public static bool ShowContentChangesAtStart 
        {
            // Stored and read through EditorPrefs with a default of true; nothing in this class
            // reads it.
            get { return EditorPrefs.GetBool(SHOW_CONTENT_CHANGES_KEY, true); }
            set { EditorPrefs.SetBool(SHOW_CONTENT_CHANGES_KEY, value); }
        }

        public static string ContentNotesInfo
        {
            get
            {
                // Hands the window placeholder text instead of null or empty while notes are not
                // loaded.
                if (string.IsNullOrEmpty(_contentNotesInfo))
                {
                    return LOADING_TEXT;
                }

                return _contentNotesInfo;
            }
        }

        /// <summary>
        /// Opens the window before the check and marks the open as manual, so the callback will not
        /// close it even when startup display is off.
        /// </summary>
        [MenuItem("Dorranix SDK/Packages Manager", false, 4)]
        public static void GetWindow()
        {
            _openManualy = true;
            _window = PackagesManagerWindow.ShowWindow();
            Init();
        }

        public static void CheckPackages()
        {
            // Asynchronous; results come back through OnInstalledPackagesReseived.
            PackagesController.GetInstalledPackages(OnInstalledPackagesReseived);
        }

        private static void OnInstalledPackagesReseived(List<UnityEditor.PackageManager.PackageInfo> installedPackages)
        {
            // Must be stored before the three builders run, because each of them reads this field
            // rather than the parameter.
            _installedPackages = installedPackages;
            // Built before the visibility check because building it is what sets
            // _notActualPackagesState.
            List<RequiredPackageInfo> requiredPackages = GetInfoAboutRequiredPackages();
            List<RequiredPackageInfo> supportedPackages = GetInfoAboutSupportedPackages();
            List<PackageInfo> additionalPackages = GetInfoAboutAdditionalPackages();

            if (!_openManualy)
            {
                // Example: startup display off and every required package actual closes the
                // window; the same setting with one missing package opens it anyway.
                if (_notActualPackagesState || ShowWindowAtStartup)
                {
                    _window = PackagesManagerWindow.ShowWindow();
                }
                else
                {
                    PackagesManagerWindow.CloseWindow();
                }
            }

            // Lists and notes go only to a window this class has a reference to.
            if (_window != null)
            {
                _window.SetupInfo(requiredPackages, supportedPackages, additionalPackages, ContentNotesInfo);
            }
        }

        /// <summary>
        /// Each entry starts in the Install state and keeps it when no installed package has the
        /// same name; a match records the installed version and compares it with the required one.
        /// </summary>
        private static List<RequiredPackageInfo> GetInfoAboutRequiredPackages()
        {
            List<RequiredPackageInfo> requiredPackages = new List<RequiredPackageInfo>();
            
            foreach (var requiredPackage in _requiredPackages)
            {
                RequiredPackageInfo currentPackage = new RequiredPackageInfo()
                {
                    Name = requiredPackage.Name,
                    DisplayName = requiredPackage.DisplayName,
                    RequiredVersion = requiredPackage.RequiredVersion,
                    Description = requiredPackage.Description,
                    PackageState = RequiredPackageStateType.Install
                };

                // Linear scan by exact name; the first match decides.
                foreach (var installedPackage in _installedPackages)
                {
                    if (requiredPackage.Name == installedPackage.name)
                    {
                        currentPackage.InstalledVersion = installedPackage.version;
                        currentPackage.PackageState = GetPackageState(installedPackage.version, requiredPackage.RequiredVersion);
                        break;
                    }
                }
                
                requiredPackages.Add(currentPackage);
            }

            // Separate logging pass over the finished list: Install logs an error, Update logs a
            // warning, and Actual logs nothing.
            foreach (var package in requiredPackages)
            {
                switch (package.PackageState)
                {
                    case RequiredPackageStateType.Install:
                        Debug.LogError(package.DisplayName + " package not installed. Press menu Dorranix SDK/Packages Manager to install it.");
                        _notActualPackagesState = true;
                        break;
                    case RequiredPackageStateType.Update:
                        Debug.LogWarning(package.DisplayName + " package is not actual. Press menu Dorranix SDK/Packages Manager to install actual version.");
                        _notActualPackagesState = true;
                        break;
                }
            }
            
            return requiredPackages;
        }
        
        /// <summary>
        /// Same name matching and state rules as the required list, but over
        /// SupportedContent.Packages, with no logging and without touching the outdated flag.
        /// </summary>
        private static List<RequiredPackageInfo> GetInfoAboutSupportedPackages()
        {
            List<RequiredPackageInfo> requiredPackages = new List<RequiredPackageInfo>();
            
            foreach (var requiredPackage in SupportedContent.Packages)
            {
                RequiredPackageInfo currentPackage = new RequiredPackageInfo()
                {
                    Name = requiredPackage.Name,
                    DisplayName = requiredPackage.DisplayName,
                    RequiredVersion = requiredPackage.RequiredVersion,
                    Description = requiredPackage.Description,
                    PackageState = RequiredPackageStateType.Install
                };
                
                foreach (var installedPackage in _installedPackages)
                {
                    if (requiredPackage.Name == installedPackage.name)
                    {
                        currentPackage.InstalledVersion = installedPackage.version;
                        currentPackage.PackageState = GetPackageState(installedPackage.version, requiredPackage.RequiredVersion);
                        break;
                    }
                }
                
                requiredPackages.Add(currentPackage);
            }
            
            return requiredPackages;
        }

        private static List<PackageInfo> GetInfoAboutAdditionalPackages()
        {
            List<PackageInfo> additionalPackages = new List<PackageInfo>();
            
            foreach (var installedPackage in _installedPackages)
            {
                // Only the fixed required list is checked by name, so an installed supported
                // package appears here too unless its type equals PACKAGES_TYPE.
                if (!_requiredPackages.Any(package => package.Name == installedPackage.name) &&
                    installedPackage.type != SupportedPackages.PACKAGES_TYPE)
                {
                    additionalPackages.Add(installedPackage);
                }
            }
            
            return additionalPackages;
        }

        /// <summary>
        /// Compares dot-separated integer parts from left to right, and the first differing part
        /// decides. Example: installed 3.4.1 against required 3.2.0 gives 3 = 3, then 4 &gt; 2, so
        /// Actual; installed 3.1.0 against 3.2 stops at 1 &lt; 2 and gives Update.
        /// </summary>
        private static RequiredPackageStateType GetPackageState(string installedVersion, string requiredVersion)
        {
            string[] splittedInstalledVersion = installedVersion.Split(new[] { '-', '+' })[0].Split('.');
            string[] splittedRequiredVersion = requiredVersion.Split(new[] { '-', '+' })[0].Split('.');

            // Walks only as many parts as the shorter version has, so length differences are
            // settled after the loop.
            for (int i = 0; i < splittedInstalledVersion.Length && i < splittedRequiredVersion.Length; i++)
            {
                int value = int.Parse(splittedInstalledVersion[i]);
                int differencePower = value.CompareTo(int.Parse(splittedRequiredVersion[i]));

                if (differencePower > 0)
                {
                    return RequiredPackageStateType.Actual;
                }

                if (differencePower < 0)
                {
                    return RequiredPackageStateType.Update;
                }
            }
            
            // All shared parts are equal here; a shorter installed version counts as older, so 2.0
            // against 2.0.0 gives Update, while 2.0.0 against 2.0 and equal versions give Actual.
            if (splittedInstalledVersion.Length < splittedRequiredVersion.Length)
            {
                return RequiredPackageStateType.Update;
            }

            return RequiredPackageStateType.Actual;
        }

        public static void LoadPatchNotes()
        {
            // Whatever text the callback receives becomes the notes, and the package check runs
            // afterwards, so the window gets the notes and the package lists in the same SetupInfo
            // call.
            NetworkManager.CreateGetRequestAsync(new Uri(CONTENT_URL), (result) =>
            {
                _contentNotesInfo = result;
                CheckPackages();
            });
        }
    }
}
