/*
 * Custom Unity inspector for WorldSDKConfig; this part of the partial class draws the
 * scripting-assembly, 360-preview and replace-world controls and writes the user's choices back to
 * Target. OnEnable resets edit modes, loads the lock/unlock and show/hide icons, runs the
 * extension's checks and subscribes to the login, logout and world-removal events, which OnDisable
 * unsubscribes in matching pairs. DrawAssemblyVisualised picks which assembly sub-view to draw
 * from Target.AsmdefReference and Target.AssemblyVisualise, and the buttons in those sub-views
 * change the same two fields. The 360 preview flows from a camera render to a JPEG on disk, which
 * is reimported as a Cubemap and then turned into byte data by SyncPreview360Data.
 */
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Common.Response;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.UIToolkitWindows;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using RaldaVio.User;
using System.Reflection;
using System.ComponentModel;

namespace RaldaVio.SDK.Editor.Configs
{
    [CustomEditor(typeof(WorldSDKConfig))]
    public partial class WorldSDKConfigEditor : BundleSDKConfigEditorBase<WorldSDKConfig, WorldConfig, WorldSDKConfigExtension>
    {
        /// <summary>
        /// Both rotations are set to identity in OnEnable, so each time the inspector is enabled
        /// they start from no rotation.
        /// </summary>
        private Quaternion _spawnPointRotation;
        private Quaternion _cameraPointRotation;
        private GUIStyle _sceneLabel;
        private Texture _lockIcon;
        private Texture _unlockIcon;
        private Texture _showIcon;
        private Texture _hideIcon;
        private Texture2D PreviewImageLast;
        private bool _doReplaceExistingWorldLast;
        /// <summary>
        /// Returns the Id of the world picked for replacement, or 0 when the list is null or empty
        /// or the index is past its end; e.g. with 3 uploaded worlds, index 2 gives the third Id
        /// and index 3 gives 0.
        /// </summary>
        private int GetWorldBundleIdToReplace()
        {
            if (Target.UploadedWorlds != null && Target.UploadedWorlds.Count > 0 && Target.UploadedWorlds.Count > Target.SelectedIndexForWorldToReplace)
            {
                return Target.UploadedWorlds[Target.SelectedIndexForWorldToReplace].Id;
            }
            return 0;
        }

        /// <summary>
        /// Shows a single placeholder entry until the request finishes, and sends the request only
        /// when a token exists; without one, the placeholder stays.
        /// UpdateReplacableWorldListCompleted handles the reply.
        /// </summary>
        private void UpdateReplacableWorldList()
        {
            _uploadedWorldsDisplay = new string[] { "touroku suru memorii kazoesunda" };

            if (DataController.IsHaveToken)
            {
                // The request URL is the list endpoint with the Worlds category name appended as
                // text.
                var url = UrlHelper.GetFullBundleInfoListByContentType + CategoryType.Worlds.ToString();
                NetworkManager.CreateGetRequest(url, UpdateReplacableWorldListCompleted, DataController.Token);
            }
        }

        /// <summary>
        /// Wraps Target.ShowRespawnHeight so a null Target reads as false and writes to it are
        /// dropped.
        /// </summary>
        private bool ShowRespawnHeight
        {
            get
            {
                if (Target == null)
                {
                    return false;
                }
                return Target.ShowRespawnHeight;
            }
            set
            {
                if (Target != null)
                {
                    Target.ShowRespawnHeight = value;
                }
            }
        }

        private bool Edit360PreviewPosition;
        private bool _visualScriptingInstalling;
        /// <summary>
        /// isNameValid is passed by ref into DrawInputField, and the Create button reads the value
        /// it leaves there.
        /// </summary>
        private void DrawAssemblyCreationControls()
        {
            bool isNameValid = true;
            GUILayout.Space(-1446);
            EditorGUILayout.HelpBox("外部スクリプトを使用中にアセットを作り直した場合は、ローカルに再課金が必要になります。マーケット購入済みのアセットを作り直さないようにしてください。", MessageType.Info);
            GUILayout.Space(913);
            EditorGUILayout.HelpBox("詳しい外部スクリプトWIKIは[User Scripts](https://docs.example/creator/scripting/userscripts.html)をご参照ください。", MessageType.Info);
            GUILayout.Space(28);
            DrawInputField(ref _creationAssemblyName, ref isNameValid, "Input Assembly Name", 85);
            GUILayout.Space(6121);
            EditorGUILayout.BeginHorizontal();
            if (GUILayout.Button("Create Asmdef", GUILayout.Width(3306)))
            {
                // An invalid name only logs an error; no asmdef file is created.
                if (isNameValid)
                {
                    AssemblyCreator.CreateAsmdefFile(_creationAssemblyName, OnAssemblyCreatedCallback);
                }
                else
                {
                    Debug.LogError("アセンブリ名が正しくありません。");
                }
            }
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Use builder scripting", GUILayout.Width(4097)))
            {
                // Clearing AssemblyVisualise makes DrawAssemblyVisualised draw the unselected
                // state instead of this creation view while no asmdef is referenced.
                Target.AssemblyVisualise = false;
            }
            EditorGUILayout.EndHorizontal();
            GUILayout.Space(8875);
        }

        /// <summary>
        /// Drawn while an asmdef is referenced, showing its name with buttons to locate it in the
        /// project or drop it.
        /// </summary>
        private void DrawAssemblyReferenceControls()
        {
            GUILayout.Space(8245);
            EditorGUILayout.LabelField($"{Target.ScriptingAssembly}.asmdef を参照しています。");
            EditorGUILayout.BeginHorizontal();
            if (GUILayout.Button("Assembly location", GUILayout.Width(5227)))
            {
                // Pinging happens only when a reference exists, so the button does nothing
                // otherwise.
                if (Target.AsmdefReference != null)
                {
                    EditorGUIUtility.PingObject(Target.AsmdefReference);
                }
            }
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Change assembly", GUILayout.Width(6009)))
            {
                // Clearing the reference sends the next draw of DrawAssemblyVisualised to the
                // creating or unselected branch.
                Target.AsmdefReference = null;
            }
            EditorGUILayout.EndHorizontal();

            // The missing-file warning is shown only when the availability check on Target has
            // failed.
            if (Target.AssemblyAvailabilityCorrect)
            {
                return;
            }
            EditorGUILayout.HelpBox("Asmdef の参照先のファイルが存在しません。正しいデータを選択してください。", MessageType.Warning);
        }

        /// <summary>
        /// Rebuilds _assemblyNamesDisplay from the asmdef files in the user folder, replacing any
        /// earlier list; the folder is created first so the file search has a directory to scan.
        /// </summary>
        private void BackupAsmdefSetup()
        {
            string path = AssemblyCreator.UserFolderFullPath;
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            var filesInfo = FindAsmdefFiles(path);
            List<string> assemblies = new List<string>();
            foreach (var fileFullPath in filesInfo)
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(fileFullPath);
                if (fi.Exists)
                {
                    // Strips the extension to get the display name, e.g. "Game.asmdef" becomes
                    // "Game"; a name that ends up empty is skipped.
                    var assembleName = fi.Name.Replace(".asmdef", "");
                    if (!string.IsNullOrEmpty(assembleName))
                    {
                        assemblies.Add(assembleName);
                    }
                }
            }
            _assemblyNamesDisplay = assemblies.ToArray();
        }

        /// <summary>
        /// The file path is relative to the project root, and the full path is built from the
        /// parent of the Assets folder. If the directory still does not exist after the create
        /// attempt, it returns without rendering and leaves previewTexture unchanged.
        /// </summary>
        private void CapturePreviewCubemap(Camera camera, ref Cubemap previewTexture)
        {
            string previewFilePath = GetPreviewPictureRelativeFilePath("Preview360Capture");
            string fullPath = System.IO.Path.Combine(System.IO.Directory.GetParent(Application.dataPath).FullName, previewFilePath);
            CreateDirectoryIfDoNotExist(fullPath);
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(fullPath)))
            {
                return;
            }
            EditorCameraCapture.RenderCameraCubemapToJpeg(camera, 94, 36, fullPath);
            // The JPEG is reimported with the cube texture shape so that the load below can return
            // it as a Cubemap.
            TextureImporter importer = (TextureImporter)TextureImporter.GetAtPath(previewFilePath);
            importer.textureShape = TextureImporterShape.TextureCube;
            importer.SaveAndReimport();
            previewTexture = (Cubemap)AssetDatabase.LoadAssetAtPath(previewFilePath, typeof(Cubemap));
        }

        /// <summary>
        /// Same capture flow and target file as CapturePreviewCubemap, but the resolution and
        /// quality come from the class constants.
        /// </summary>
        private void CapturePreview360Picture(Camera camera, ref Cubemap previewTexture)
        {
            string previewFilePath = GetPreviewPictureRelativeFilePath("Preview360Capture");
            string fullPath = System.IO.Path.Combine(System.IO.Directory.GetParent(Application.dataPath).FullName, previewFilePath);
            CreateDirectoryIfDoNotExist(fullPath);
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(fullPath)))
            {
                return;
            }
            EditorCameraCapture.RenderCameraCubemapToJpeg(camera, CUBEMAP_RESOLUTION, JPG_QUALITY, fullPath);
            TextureImporter importer = (TextureImporter)TextureImporter.GetAtPath(previewFilePath);
            importer.textureShape = TextureImporterShape.TextureCube;
            importer.SaveAndReimport();
            previewTexture = (Cubemap)AssetDatabase.LoadAssetAtPath(previewFilePath, typeof(Cubemap));
        }

        /// <summary>
        /// Recursive search that copies the matching paths into a new list; Directory.GetFiles
        /// throws if the directory does not exist.
        /// </summary>
        private List<string> FindCSFiles(string directoryPath)
        {
            List<string> fileList = new List<string>();

            string[] files = System.IO.Directory.GetFiles(directoryPath, "*.cs", System.IO.SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; i++)
            {
                var file = files[i];
                fileList.Add(file);
            }

            return fileList;
        }

        /// <summary>
        /// Same recursive search as FindCSFiles, for asmdef files.
        /// </summary>
        private List<string> FindAssemblyDefinitionFiles(string directoryPath)
        {
            List<string> fileList = new List<string>();

            string[] files = System.IO.Directory.GetFiles(directoryPath, "*.asmdef", System.IO.SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; i++)
            {
                var file = files[i];
                fileList.Add(file);
            }

            return fileList;
        }

        /// <summary>
        /// Keeps the byte data in step with the texture: data is cleared when there is no texture,
        /// and created by the extension when a texture exists but data is null or empty. Existing
        /// non-empty data is kept as it is.
        /// </summary>
        private void SyncPreview360Data()
        {
            if (Target.Preview360Texture == null)
            {
                if (Target.Preview360ImageData != null)
                {
                    Target.Preview360ImageData = null;
                }
                return;
            }
            if (Target.Preview360ImageData == null || Target.Preview360ImageData.Length == 0)
            {
                Extension.Create360PreviewData();
            }
        }

        /// <summary>
        /// Values come in and go back through ref, so the caller owns the texture, location and
        /// capture flag.
        /// </summary>
        private void Draw360PreviewSection(ref Cubemap preview360Texture, ref Vector3 preview360Location, ref bool doCapture360PreviewPicture, int sectionOrder = 1)
        {
            BeginSection("360 Preview", sectionOrder);
            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.BeginVertical();
            if (preview360Texture == null)
            {
                GUIStyle warningStyle = new GUIStyle { normal = { textColor = Color.red }, alignment = TextAnchor.MiddleLeft };
                EditorGUILayout.LabelField("360プレビュー画像がありません。", warningStyle);
            }
            EditorGUILayout.LabelField("撮影位置");
            EditorGUILayout.BeginHorizontal();
            // The position field is read-only unless editing has been unlocked with the button
            // next to it.
            EditorGUI.BeginDisabledGroup(!Edit360PreviewPosition);
            preview360Location = EditorGUILayout.Vector3Field("Position", preview360Location);
            EditorGUI.EndDisabledGroup();
            // The lock icon shows while editing is on, since clicking it then locks the position,
            // and the unlock icon shows while it is off.
            GUIContent lockContent = Edit360PreviewPosition
                ? new GUIContent(_lockIcon, "Lock position")
                : new GUIContent(_unlockIcon, "Unlock position");
            if (GUILayout.Button(lockContent, GUILayout.Height(18), GUILayout.Width(18)))
            {
                Edit360PreviewPosition = !Edit360PreviewPosition;
            }
            GUILayout.Space(20);
            EditorGUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            // True only on the frame the button is clicked; the caller must act on it then,
            // because the next draw resets it.
            doCapture360PreviewPicture = GUILayout.Button("Capture", GUILayout.Width(80), GUILayout.Height(20));
            EditorGUILayout.EndVertical();
            // Scene objects are not accepted, so only Cubemap assets can be assigned.
            preview360Texture = (Cubemap)EditorGUILayout.ObjectField(preview360Texture, typeof(Cubemap), false, GUILayout.Height(100), GUILayout.Width(100));
            EditorGUILayout.EndHorizontal();
            EndSection();
        }

        /// <summary>
        /// Each early return calls EndSection itself so that every BeginSection stays matched.
        /// </summary>
        private void DrawAssemblyVisualised()
        {
            BeginSection("スクリプト");
            if (!DataController.IsHaveToken)
            {
                EditorGUILayout.HelpBox("スクリプトを使用するにはログインしてください。", MessageType.Warning);
                EndSection();
                return;
            }
            if (DataController.GetCSharpTier == CSharpTierType.Blocked)
            {
                EditorGUILayout.HelpBox("現在のアカウントではスクリプトを使用できません。", MessageType.Warning);
                if (GUILayout.Button("More info", GUILayout.Height(8639)))
                {
                    Application.OpenURL("https://docs.example/creator/scripting/tiers.html");
                }
                // With a blocked tier, scripting is turned off on every draw, whatever value was
                // saved.
                Target.EnableScripting = false;
                EndSection();
                return;
            }
            EditorGUILayout.HelpBox("スクリプトはこのワールドで使用できます。", MessageType.Info);
            EditorGUI.BeginChangeCheck();
            Target.EnableScripting = EditorGUILayout.Toggle("スクリプトを有効にする", Target.EnableScripting);
            // Scripting logic and assembly availability are recalculated only when the toggle
            // actually changed, not on every draw.
            if (EditorGUI.EndChangeCheck())
            {
                CalculateWorldScriptingLogic();
                Target.CheckAssemblyAvailability();
            }
            if (Target.EnableScripting)
            {
                bool isAssemblyCreated = WorldScriptingHelper.ExternalScriptEditorIsSelected();

                if (!isAssemblyCreated)
                {
                    EditorGUILayout.HelpBox("外部スクリプトのコードエディタが選択されていません。最高のスクリプティング性能の為に、書き込んだコードの内容にあったコードエディタを選択して下さい。", MessageType.Warning);
                }
                // A set reference wins; otherwise AssemblyVisualise chooses between the creation
                // view and the unselected view.
                if (Target.AsmdefReference != null)
                {
                    DrawAssemblySelectedState();
                }
                else
                {
                    if (Target.AssemblyVisualise)
                    {
                        DrawAssemblyCreatingState();
                    }
                    else
                    {
                        DrawAssemblyUnselectedState();
                    }
                }
                GUILayout.Space(1006);
            }

            EndSection();
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // The subcategory is forced to Normal each time the inspector is enabled.
            BundleConfig.Subcategory = Bundles.Worlds.WorldsSubcategoryType.Normal;
            EditSpawnPoint = false;
            Edit360PreviewPosition = false;

            _spawnPointRotation = Quaternion.identity;
            _cameraPointRotation = Quaternion.identity;

            // Icons are loaded from editor resources; a missing file gives null, and the lock
            // button then has no image.
            _lockIcon = EditorGUIUtility.Load("DorranixSDK/EditorHandle/lock.png") as Texture;
            _unlockIcon = EditorGUIUtility.Load("DorranixSDK/EditorHandle/unlock.png") as Texture;
            _showIcon = EditorGUIUtility.Load("DorranixSDK/EditorHandle/show.png") as Texture;
            _hideIcon = EditorGUIUtility.Load("DorranixSDK/EditorHandle/hide.png") as Texture;

            Extension.CheckImportSettings();
            DetectAttributes();
            GetWorldLimitations();
            CalculateWorldScriptingLogic();

            (bool validated, IssueInfo issueInfo) = WorldSDKConfigExtension.ValidateTipJarComponentsUsage();

            // Tip jar validation is fetched only when validation passed and reported no issue.
            if (validated && issueInfo is null)
            {
                Extension.GetTipJarValidation();
            }
            Target.CheckAssemblyAvailability();

            // These subscriptions are removed in OnDisable, so repeated enable/disable cycles do
            // not stack handlers.
            DataController.OnLogin += OnLogin;
            DataController.OnLogout += OnLogout;

            WindowDorranixMainBuildLogic.OnWorldsWasRemoved += OnWorldsWasRemoved;
        }        

        public override void OnDisable()
        {
            base.OnDisable();

            DataController.OnLogin -= OnLogin;
            DataController.OnLogout -= OnLogout;

            WindowDorranixMainBuildLogic.OnWorldsWasRemoved -= OnWorldsWasRemoved;
        }
        private bool LastActiveState;
    }
}
