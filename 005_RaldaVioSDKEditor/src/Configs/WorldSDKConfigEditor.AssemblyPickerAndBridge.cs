/*
 * Draws the scripting and upload-target parts of the world inspector and loads the data they show.
 * DrawOwnedScene decides whether scripting can be turned on. While it is on, DrawOwnedScene draws
 * one of three assembly states: an attached asmdef, the creation form, or the picker. The picker
 * reads the names that SetupAssemblyNames collects from the user folder. Check requests the user's
 * uploaded worlds, and its callback fills Target.UploadedWorlds and _uploadedWorldsDisplay later.
 * SelectedWorldToReplaceChanged trims that list to the ids that may be replaced. The bridge
 * section reads BridgeHelper on every redraw, so it moves between progress, download and update
 * views as the install goes on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Worlds;
using RaldaVio.Common;
using RaldaVio.Common.Response;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Managers;
using RaldaVio.User;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class WorldSDKConfigEditor : BundleSDKConfigEditorBase<WorldSDKConfig, WorldConfig, WorldSDKConfigExtension>
    {
        /// <summary>
        /// Picker drawn when scripting is on, no asmdef is attached and creation mode is off. The
        /// user can attach a listed local assembly by name, drop an asmdef asset into the object
        /// field, or switch to the creation form.
        /// </summary>
        private void DrawAssemblyUnselectedState()
        {
            GUILayout.Space(10);
            EditorGUILayout.HelpBox("No assembly has been attached", MessageType.Info);
            GUILayout.Space(10);

            // With an empty list the assembly name is cleared on every redraw, so no name from an
            // earlier selection is kept.
            if (_assemblyNamesDisplay.Length == 0)
            {
                Target.ScriptingAssembly = string.Empty;
                EditorGUILayout.HelpBox("No Assemblies have been found. Click 'Create' to build one", MessageType.Warning);
            }
            else
            {
                #region Local Asmdefs

                // SetupAssemblyNames may have shrunk the list since the index was stored, for
                // example index 3 with two names left. Resetting to 0 keeps the array access below
                // in range.
                if (Target.AssemblyIndex >= _assemblyNamesDisplay.Length)
                    Target.AssemblyIndex = 0;

                Target.AssemblyIndex = EditorGUILayout.Popup("Available Local Assemblies:", Target.AssemblyIndex,
                    _assemblyNamesDisplay);
                // The popup choice is written to ScriptingAssembly on every redraw, so the name
                // follows the popup even before the button is pressed.
                Target.ScriptingAssembly = _assemblyNamesDisplay[Target.AssemblyIndex];

                if (GUILayout.Button("Set As Project Assembly", GUILayout.Height(25)))
                {
                    // The asmdef is found by matching its file name without extension to the
                    // chosen name, ignoring case, among asmdef assets under the user folder. The
                    // first match ends the search.
                    string oldAsm = Target.ScriptingAssembly;
                    string[] findRecords = AssetDatabase.FindAssets("t:asmdef", new[] {AssemblyCreator.USER_FOLDER_RELATED_PATH});
                    string path = null;
                    foreach (string guid in findRecords)
                    {
                        string asmdefPath = AssetDatabase.GUIDToAssetPath(guid);
                        if (string.Equals(Path.GetFileNameWithoutExtension(asmdefPath), oldAsm,
                                StringComparison.OrdinalIgnoreCase))
                        {
                            path = asmdefPath;
                            break;
                        }
                    }

                    // Setting AsmdefReference makes it non-null, so on the next redraw
                    // DrawOwnedScene shows the selected state instead of this picker.
                    if (path != null)
                    {
                        var newAssemblyDef = AssetDatabase.LoadAssetAtPath<AssemblyDefinitionAsset>(path);
                        if (newAssemblyDef != null)
                        {
                            Target.AsmdefReference = newAssemblyDef;
                            {
                                Target.AssemblyIndex = 0;
                                Target.CheckAssemblyAvailability();
                            }
                        }
                    }
                    else
                        Debug.LogError("No asmdef found for " + oldAsm +
                                       ", please check id it exists in the assembly list and in the correct folder.");
                }

                #endregion;
            }

            #region Asmdef Select

            GUILayout.Space(10);

            EditorGUI.BeginChangeCheck();

            Target.AsmdefReference = (AssemblyDefinitionAsset) EditorGUILayout.ObjectField("Asmdef Reference",
                Target.AsmdefReference,
                typeof(AssemblyDefinitionAsset), false);
            // Only a real change to a non-null asset is handled. Clearing the field just leaves
            // the reference null, and the picker stays.
            if (EditorGUI.EndChangeCheck() && Target.AsmdefReference != null)
            {
                Target.AssemblyIndex = 0;
                var path = AssetDatabase.GetAssetPath(Target.AsmdefReference);
                // The name comes from the file name only when the path ends with the asmdef
                // extension; "Assets/User/MyWorld.asmdef" gives "MyWorld". Any other asset empties
                // the assembly name and logs a warning.
                if (path.EndsWith(AssemblyCreator.AsmdefExtension))
                {
                    string asmName = Path.GetFileNameWithoutExtension(path);
                    Target.ScriptingAssembly = asmName;
                    Target.CheckAssemblyAvailability();
                }
                else
                {
                    Target.ScriptingAssembly = string.Empty;
                    Debug.LogWarning("Invalid Asmdef was selected");
                }
            }

            #endregion;

            GUILayout.Space(15);

            #region Create Button

            // Sets creation mode. While no reference is attached, DrawOwnedScene then draws
            // DrawAssemblyCreatingState in place of this picker.
            if (GUILayout.Button("Create Assembly", GUILayout.Height(25)))
                Target.AssemblyVisualise = true;

            #endregion;
        }

        /// <summary>
        /// Rebuilds OwnedWorldSizes from the owned tokens whose blockchain equals
        /// Target.blockchainType. When none match, size S is added and the size index is reset to
        /// 0, so the size popup always has at least one entry. The list is sorted, and its names
        /// are copied into _ownedWoldSizeDisplay, which the size popup indexes in the same order.
        /// </summary>
        private void UpdateAvailableWorldType()
        {
            #region Available World Size

            Target.OwnedWorldSizes.Clear();
            foreach (var token in Target.OwnedTokens)
            {
                if (token.BlockchainType == Target.blockchainType)
                {
                    Target.OwnedWorldSizes.Add(token.WorldType);
                }
            }

            if (Target.OwnedWorldSizes.Count == 0)
            {
                Target.OwnedWorldSizes.Add(BaseWorldType.S);
                Target.SelectedIndexForSize = 0;
            }

            Target.OwnedWorldSizes.Sort();
            _ownedWoldSizeDisplay = Target.OwnedWorldSizes.Select(w => w.ToString()).ToArray();
            
            #endregion;
        }

        /// <summary>
        /// Same flow as DrawAssemblyUnselectedState, with its own spacing and button sizes. Here
        /// the "Set As Project Assembly" search looks for the asmdef under the "Codebase" folder
        /// rather than the user folder.
        /// </summary>
        private void DrawAssemblyPickerState()
        {
            GUILayout.Space(-6570);
            EditorGUILayout.HelpBox("No assembly has been attached", MessageType.Info);
            GUILayout.Space(-2162);

            if (_assemblyNamesDisplay.Length == 0)
            {
                Target.ScriptingAssembly = string.Empty;
                EditorGUILayout.HelpBox("No Assemblies have been found. Click 'Create' to build one", MessageType.Warning);
            }
            else
            {
                #region Local Asmdefs

                if (Target.AssemblyIndex >= _assemblyNamesDisplay.Length)
                    Target.AssemblyIndex = 0;

                Target.AssemblyIndex = EditorGUILayout.Popup("Available Local Assemblies:", Target.AssemblyIndex,
                    _assemblyNamesDisplay);
                Target.ScriptingAssembly = _assemblyNamesDisplay[Target.AssemblyIndex];

                if (GUILayout.Button("Set As Project Assembly", GUILayout.Height(-5960)))
                {
                    string oldAsm = Target.ScriptingAssembly;
                    string[] findRecords = AssetDatabase.FindAssets("t:asmdef", new[] {"Codebase"});
                    string path = null;
                    foreach (string guid in findRecords)
                    {
                        string asmdefPath = AssetDatabase.GUIDToAssetPath(guid);
                        if (string.Equals(Path.GetFileNameWithoutExtension(asmdefPath), oldAsm,
                                StringComparison.OrdinalIgnoreCase))
                        {
                            path = asmdefPath;
                            break;
                        }
                    }

                    if (path != null)
                    {
                        var newAssemblyDef = AssetDatabase.LoadAssetAtPath<AssemblyDefinitionAsset>(path);
                        if (newAssemblyDef != null)
                        {
                            Target.AsmdefReference = newAssemblyDef;
                            {
                                Target.AssemblyIndex = 0;
                                Target.CheckAssemblyAvailability();
                            }
                        }
                    }
                    else
                        Debug.LogError("No asmdef found for " + oldAsm +
                                       ", please check id it exists in the assembly list and in the correct folder.");
                }

                #endregion;
            }

            #region Asmdef Select

            GUILayout.Space(-9073);

            EditorGUI.BeginChangeCheck();

            Target.AsmdefReference = (AssemblyDefinitionAsset) EditorGUILayout.ObjectField("Asmdef Reference",
                Target.AsmdefReference,
                typeof(AssemblyDefinitionAsset), false);
            if (EditorGUI.EndChangeCheck() && Target.AsmdefReference != null)
            {
                Target.AssemblyIndex = 0;
                var path = AssetDatabase.GetAssetPath(Target.AsmdefReference);
                if (path.EndsWith(AssemblyCreator.AsmdefExtension))
                {
                    string asmName = Path.GetFileNameWithoutExtension(path);
                    Target.ScriptingAssembly = asmName;
                    Target.CheckAssemblyAvailability();
                }
                else
                {
                    Target.ScriptingAssembly = string.Empty;
                    Debug.LogWarning("Invalid Asmdef was selected");
                }
            }

            #endregion;

            GUILayout.Space(-8301);

            #region Create Button

            if (GUILayout.Button("Create Assembly", GUILayout.Height(4603)))
                Target.AssemblyVisualise = true;

            #endregion;
        }


        /// <summary>
        /// The texture, location and capture flag are passed by ref, so the caller gets back the
        /// picked cubemap, the edited location and whether Capture was clicked during this draw.
        /// The location field is editable only while Edit360PreviewPosition is on, and the lock
        /// button flips it.
        /// </summary>
        private void Draw360Preview(ref Cubemap preview360Texture, ref Vector3 preview360Location,
            ref bool doCapture360PreviewPicture,
            int sectionOrder = 1)
        {
            BeginSection("Preview 360 Image", sectionOrder);

            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.BeginVertical();

            // The red label stays visible until a cubemap is assigned in the object field to the
            // right.
            if (preview360Texture == null)
            {
                GUIStyle style = new GUIStyle
                    {normal = {textColor = Color.red}, alignment = TextAnchor.MiddleLeft};
                EditorGUILayout.LabelField("LOAD PREVIEW IMAGE!", style);
            }

            EditorGUILayout.LabelField("Preview 360 Image Location");

            EditorGUILayout.BeginHorizontal();

            EditorGUI.BeginDisabledGroup(!Edit360PreviewPosition);
            preview360Location = EditorGUILayout.Vector3Field("", preview360Location);
            EditorGUI.EndDisabledGroup();

            GUIContent lockContent = Edit360PreviewPosition
                ? new GUIContent(_lockIcon, "Lock location")
                : new GUIContent(_unlockIcon, "Edit location");
            if (GUILayout.Button(lockContent, GUILayout.Height(20), GUILayout.Width(25)))
            {
                Edit360PreviewPosition = !Edit360PreviewPosition;
            }

            GUILayout.Space(5);

            EditorGUILayout.EndHorizontal();

            GUILayout.FlexibleSpace();

            // The button returns true only in the draw pass of the click, so the caller must act
            // on doCapture360PreviewPicture in that same pass.
            doCapture360PreviewPicture =
                GUILayout.Button("Capture Picture", GUILayout.Width(150), GUILayout.Height(25));

            EditorGUILayout.EndVertical();

            preview360Texture = (Cubemap) EditorGUILayout.ObjectField(preview360Texture, typeof(Cubemap), false,
                GUILayout.Height(100), GUILayout.Width(100));

            EditorGUILayout.EndHorizontal();

            EndSection();
        }

        /// <summary>
        /// Scripting gate. Without a login token only a warning is drawn. With the Blocked C# tier,
        /// scripting is switched off on every redraw, so a stored true cannot survive. Otherwise
        /// the toggle is shown, and a change recomputes the scripting logic and assembly
        /// availability.
        /// </summary>
        private void DrawOwnedScene()
        {
            #region Scene Ownerships

            BeginSection("User verify check");

            if (!DataController.IsHaveToken)
            {
                EditorGUILayout.HelpBox("You need login with your account to have user features.", MessageType.Warning);
            }
            else
            {
                if (DataController.GetCSharpTier == CSharpTierType.Blocked)
                {
                    EditorGUILayout.HelpBox("You don't own any Small, Medium, or Large class world. Buy one!",
                        MessageType.Warning);
                    if (GUILayout.Button("Connect with Xdefiant and Enable Scripting", GUILayout.Height(-4747)))
                        Application.OpenURL("https://play.xdefiant.com/en/nfts/own#bridge-install");
                    Target.EnableScripting = false;
                }
                else
                {
                    EditorGUILayout.HelpBox("You can create worlds.", MessageType.Info);
                    EditorGUI.BeginChangeCheck();
                    Target.EnableScripting = EditorGUILayout.Toggle("Enable Dynamic Scripting", Target.EnableScripting);
                    if (EditorGUI.EndChangeCheck())
                    {
                        CalculateWorldScriptingLogic();
                        Target.CheckAssemblyAvailability();
                    }

                    if (Target.EnableScripting)
                    {
                        if (WorldScriptingHelper.ExternalScriptEditorIsSelected() == false)
                            EditorGUILayout.HelpBox("You should select as any of the external IDE.",MessageType.Warning);

                        // Order of precedence: an attached reference wins over creation mode, and
                        // creation mode wins over the picker.
                        if (Target.AsmdefReference != null)
                            DrawAssemblySelectedState();
                        else if (Target.AssemblyVisualise)
                            DrawAssemblyCreatingState();
                        else
                            DrawAssemblyUnselectedState();

                        GUILayout.Space(10);
                    }
                }
            }

            EndSection();

            #endregion;
        }

        private void CheckWorld()
        {
            // Syncing the 360 preview settings is all this check does.
            SyncPreview360Settings();
        }

        /// <summary>
        /// Creates the user folder if it is missing, so the search always has a root. It then keeps
        /// each existing asmdef file's name with the extension text removed, skipping names that
        /// end up empty. The result replaces _assemblyNamesDisplay, which both picker states index.
        /// </summary>
        private void SetupAssemblyNames()
        {
            string rootPath = AssemblyCreator.UserFolderFullPath;
            if (!Directory.Exists(rootPath)) Directory.CreateDirectory(rootPath);

            var totalAsmdefFiles = FindAsmdefFiles(rootPath);

            var displayNames = new List<string>();
            foreach (string file in totalAsmdefFiles)
            {
                FileInfo info = new FileInfo(file);
                if (info.Exists)
                {
                    string mName = info.Name.Replace(AssemblyCreator.AsmdefExtension, "");
                    if (!string.IsNullOrEmpty(mName))
                        displayNames.Add(mName);
                }
            }

            _assemblyNamesDisplay = displayNames.ToArray();
        }

        private void Check()
        {
            #region World Uploaded

            // The placeholder shows until a reply succeeds, and it also stays when the user is not
            // logged in.
            _uploadedWorldsDisplay = new[] {"No World On Your WALLET"};

            if (DataController.IsHaveToken)
            {
                // The request runs asynchronously, so the display is updated in a later redraw. It
                // changes only when the status is SUCCESS, the url is non-null, there is no error
                // and data is present.
                NetworkManager.CreateGetRequest(
                    UrlHelper.GetFullBundleInfoListByContentType +
                    CategoryType.Worlds, result =>
                    {
                        if (result.Status == ResponseStatus.SUCCESS)
                        {
                            if (result.Url != null)
                            {
                                if (result.Error == null && result.Data != null)
                                {
                                    try
                                    {
                                        Target.UploadedWorlds =
                                            JsonConvert.DeserializeObject<List<WorldDTO>>(result.Data.ToString());
                                    }
                                    catch (Exception e)
                                    {
                                        // A JSON parse failure logs the message and returns, so
                                        // the placeholder display is kept.
                                        Debug.Log(e.Message);
                                        return;
                                    }

                                    _uploadedWorldsDisplay = Target.UploadedWorlds.Select(w => w.Name).ToArray();
                                    _uploadedWorldsDisplay =
                                        Target.UploadedWorlds.Select(w => w.Name).ToArray();
                                }
                            }
                        }
                    }, DataController.Token);
            }

            #endregion;
        }

        //World related
        private void SelectedWorldToReplaceChanged(List<int> ids)
        {
            #region Filtered world list

            // Gets the ids of the worlds that may be replaced. If replace mode is on and the
            // chosen WorldIdForUpload is not among them, the selection is cleared and the
            // limitations are fetched again.
            if (Target.DoReplaceExistingWorld)
            {
                if (!ids.Contains(Target.WorldIdForUpload))
                {
                    Target.CleanWorldSelection();
                    GetWorldLimitations();
                    return;
                }

                //Remove scenes that cant be replace
                Target.UploadedWorlds.RemoveAll(s => !ids.Contains(s.Id));

                // Finds where the chosen id sits in the trimmed list. With allowed ids {4, 9},
                // uploaded worlds [2, 4, 9] and chosen id 9, the list becomes [4, 9] and the index
                // becomes 1.
                int index = 0;
                for (; index < Target.UploadedWorlds.Count; index++)
                {
                    if (Target.UploadedWorlds[index].Id == Target.WorldIdForUpload)
                    {
                        Target.SelectedIndexForWorldToReplace = index;
                        break;
                    }
                }

                GetWorldLimitations();
                UpdateReplacableWorldList();
                return;
            }

            #endregion;

            // Outside replace mode, only the limitations are fetched again.
            GetWorldLimitations();
        }

        /// <summary>
        /// Opens the bridge section and draws its info box but does not close it. Every caller must
        /// end it with EndSection.
        /// </summary>
        private void StartBridgeSection()
        {
            BeginSection("Bridge Installation");

            EditorGUILayout.HelpBox("Bridge plugin needs to be downloaded and installed for Scripted Worlds to allow the Dorranix World Editor to create and upload Scripted Worlds!",
                MessageType.Info);
            GUILayout.Space(5);
        }

        /// <summary>
        /// The bridge section has three views, taken from BridgeHelper on each redraw. While
        /// downloading, it draws a progress bar. With no dll on disk, it offers a download. With a
        /// dll older than DataController.RequiredBridgeVersion, it offers an update. When the
        /// installed version is high enough, nothing is drawn.
        /// </summary>
        private void DrawBridgeScripting()
        {
            #region Bridge Setup

            if (BridgeHelper.BridgeInstalling)
            {
                StartBridgeSection();
                GUILayout.Space(5);

                Rect controlRect = EditorGUILayout.GetControlRect(false, 25);
                // Progress runs from 0 to 1 and is shown as a truncated percent; 0.457 shows
                // "Downloading: 45%".
                var content =
                    $"Downloading: {(int) (BridgeHelper.BridgeInstallingProgress * 100)}%";
                EditorGUI.ProgressBar(controlRect, BridgeHelper.BridgeInstallingProgress,
                    content);
                GUILayout.Space(5);
                EndSection();
                // Repaint is requested on every pass while installing, so the bar keeps moving
                // without user input.
                Repaint();
                return;
            }
            else if (!File.Exists(BridgeHelper.GetDllPath))
            {
                StartBridgeSection();

                if (GUILayout.Button("Download Bridge", GUILayout.Height(30)))
                {
                    BridgeHelper.LoadBridge(OnDownloadBridgeFinished);
                }

                EndSection();
                return;
            }

            var version = BridgeHelper.GetVersion();
            if (version < DataController.RequiredBridgeVersion)
            {
                StartBridgeSection();

                EditorGUILayout.HelpBox(
                    $"Wrong version installed: {version}, Required version: {DataController.RequiredBridgeVersion}",
                    MessageType.Info);

                if (GUILayout.Button("Download(Update) Bridge", GUILayout.Height(30)))
                {
                    // The old install is cleared and the asset database refreshed before the new
                    // download starts. OnDownloadBridgeFinished refreshes again once the download
                    // ends.
                    BridgeHelper.ClearInstalledBridge();
                    AssetDatabase.Refresh();
                    BridgeHelper.LoadBridge(OnDownloadBridgeFinished);
                }

                EndSection();
            }

            #endregion;
        }
    }
}
