/*
 * A generic Unity inspector for bundle config components. It draws numbered layout sections for
 * name and description, preview picture, attributes and tags, and runs a chained build-and-upload
 * flow. The flow goes from the button press through the active-object check, login and SDK version
 * checks, a server permission request, the maintenance and bundle-limit checks and config
 * validation, and ends in the build window's InitBuilder. OnEnable must run first, because it
 * caches Target, BundleConfig, Category and Extension, which every later method reads.
 * OnInspectorGUI rebuilds the styles before each DrawGUI pass, and the section helpers depend on
 * those styles. BuildWindow is shared state across the asynchronous steps, and any failing step
 * closes it.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Common;
using RaldaVio.Common.Response;
using RaldaVio.Common.SizeConvert;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.UIToolkitWindows;
using RaldaVio.SDK.Editor.Validation;
using RaldaVio.SDK.Managers;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;
using Font = UnityEngine.Font;
using GUI = UnityEngine.GUI;
using Path = System.IO.Path;

#endregion

namespace RaldaVio.SDK.Editor.Configs
{
    /// <summary>
    /// Base inspector with three type parameters: the wrapper component being inspected, the bundle
    /// config it wraps, and the extension that validates it and draws bounds. The extension type
    /// needs a parameterless constructor because OnEnable creates it with new.
    /// </summary>
    public class BundleSDKConfigEditorBase<SDKConfigType, BundleConfigType, ConfigExtension> : UnityEditor.Editor
        where SDKConfigType : SDKConfigWrapper<BundleConfigType>
        where BundleConfigType : BundleObjectConfig
        where ConfigExtension : BundleSDKConfigExtension<SDKConfigType, BundleConfigType>, new()
    {
        public SDKConfigType Target;

        public ConfigExtension Extension;
        /// <summary>
        /// Snapshot of "animatorName_controllerName" entries from the last
        /// AnimatorSettingsAreChanged call; a later call compares its new list against this one.
        /// </summary>
        private List<string> _usedAnimatorsInfo = new List<string>();

        public BundleConfigType BundleConfig;

        public CategoryType Category { get; private set; }

        protected Texture2D _headerIcon;
        protected Texture2D _helpIcon;
        /// <summary>
        /// Row background for attribute rows, chosen per editor skin in DrawAttributes and copied
        /// into boxStyle by InitStyles.
        /// </summary>
        private Texture2D _attributeColor;
        private Texture2D _toggleTrueIcon;
        private Texture2D _toggleFalseIcon;
        private Texture2D _toggleTrueColor;
        private Texture2D _toggleFalseColor;
        private GUIStyle boxStyle;
        private GUIStyle _attributeName;
        private Color32 _sectionNumberColor = new Color32(103, 73, 135, 255);
        /// <summary>
        /// Kept so IsSdkUpToDate can close the check-only version window that
        /// BuildAndUploadCheckLoginAndVersion opened.
        /// </summary>
        private WindowUpdateSDK WindowUpdateSDKRef;

        /// <summary>
        /// Quality passed to the JPEG capture of preview pictures.
        /// </summary>
        public const int JPG_QUALITY = 95;
        public const int CUBEMAP_RESOLUTION = 1024;

        /// <summary>
        /// Toggled by the "?" button of the preview section to show or hide its help box.
        /// </summary>
        private bool _previewHelpIsOpen;

        /// <summary>
        /// Also used as the pixel width of the name header label in DrawCommonInfosSection.
        /// </summary>
        private const int NAME_INFO_MAX_CHARACTERS = 40;
        private const int DESCRIPTION_INFO_MAX_CHARACTERS = 300;
        private const int DESCRIPTION_INFO_MAX_LINES = 10;
        /// <summary>
        /// Relative to the project root, the parent of Application.dataPath. It is used both for
        /// file writes and for AssetDatabase loads.
        /// </summary>
        private const string PREVIEW_PICTURES_PATH = "Assets/#User/Preview Pictures";
        private Texture2D _sectionBackgroundIcon;
        private Texture2D _sectionCircleIcon;
        private GUIStyle _sectionStyle;
        private GUIStyle _sectionNumberStyle;
        private GUIStyle _infoInputWarningLabelStyle;
        private GUIStyle _charactersUsingStyle;
        private GUIStyle _descriptionWrapStyle;

        /// <summary>
        /// Created or fetched when upload permission is requested, and closed by each step of the
        /// flow that stops the upload.
        /// </summary>
        protected WindowBuildAndUpload BuildWindow;


        /// <summary>
        /// Returns true only when the user presses OK; Cancel or closing the dialog gives false.
        /// </summary>
        public bool DislayWarningDialog(string message)
        {
            return EditorUtility.DisplayDialog(Texts.Warning, message, Texts.Ok, Texts.Cancel);
        }

        /// <summary>
        /// The caller must keep previewTextureLast between inspector passes, because the image size
        /// is checked only when the field's texture differs from the last one.
        /// doCapturePreviewPicture is true only in the pass in which the capture button was
        /// clicked.
        /// </summary>
        protected void DrawPreviewPictureSection(ref Texture2D previewTexture, ref Texture2D previewTextureLast,
            ref bool doCapturePreviewPicture, int sectionOrder = 1)
        {
            BeginSection(Texts.PreviewPicture, sectionOrder, () => { _previewHelpIsOpen = !_previewHelpIsOpen; });
            if (_previewHelpIsOpen)
            {
                EditorGUILayout.HelpBox(Texts.PreviewPictureHelp, MessageType.Info);
            }

            EditorGUILayout.BeginHorizontal();

            {
                EditorGUILayout.BeginVertical();
                if (previewTexture == null)
                {
                    // The red notice is shown only while no preview texture is assigned.
                    var style = new GUIStyle {normal = {textColor = Color.red}, alignment = TextAnchor.MiddleLeft};
                    EditorGUILayout.LabelField(Texts.PreviewPictureOfDistrict, style);
                }

                GUILayout.FlexibleSpace();
                doCapturePreviewPicture = GUILayout.Button(Texts.CapturePreview, GUILayout.Width(80), GUILayout.Height(20));
                EditorGUILayout.EndVertical();
            }

            previewTexture = (Texture2D) EditorGUILayout.ObjectField(previewTexture, typeof(Texture2D), false,
                GUILayout.Height(100), GUILayout.Width(153));

            EditorGUILayout.EndHorizontal();
            EndSection();

            if (previewTexture != null)
            {
                // Skipping unchanged textures avoids reading the image file from disk on every
                // repaint.
                if (previewTextureLast != previewTexture)
                {
                    if (!BundleHelper.IsImageSizeValid(BundleHelper.GetObjectAssetAbsolutePath(previewTexture),
                        BundleHelper.PreviewPictureSize))
                    {
                        // A texture of the wrong size is cleared at once, so the field rejects it
                        // and previewTextureLast ends up null below.
                        previewTexture = null;
                        WindowPopUpInfo.ShowWarning(Texts.Warning, Texts.PreviewPictureImageMustBe +
                                                                   BundleHelper.PreviewPictureSize.x +
                                                                   " px width and height "
                                                                   + BundleHelper.PreviewPictureSize.y);
                    }
                }
            }

            previewTextureLast = previewTexture;
        }

        /// <summary>
        /// Runs after the permission check succeeds. A MaxCount of 0 means the account type cannot
        /// upload this category at all. Otherwise Count at or above MaxCount blocks the upload; for
        /// example, Count 5 with MaxCount 5 stops here, and Count 4 goes on to validation.
        /// Underscores in the category name are shown as spaces in the dialog.
        /// </summary>
        protected virtual void CheckBundlesLimit(BundlesLimitationDTO bundlesLimitation)
        {
            if (bundlesLimitation.MaxCount.Equals(0))
            {
                if (BuildWindow != null)
                {
                    BuildWindow.Close();
                }

                EditorUtility.DisplayDialog(Texts.Warning,
                    "Your current account type don't allow upload your " + Category.ToString().Replace("_", " ") +
                    " bundle", Texts.Ok);
                return;
            }

            if (bundlesLimitation.Count >= bundlesLimitation.MaxCount)
            {
                if (BuildWindow != null)
                {
                    BuildWindow.Close();
                }

                EditorUtility.DisplayDialog(Texts.Warning,
                    "You reached limit of your bundles (" + bundlesLimitation.Count + " " +
                    Category.ToString().Replace("_", " ") + " bundles of " + bundlesLimitation.MaxCount + ")",
                    Texts.Ok);
                return;
            }


            BuildAndUploadValidateAndRunWindow();
        }


        /// <summary>
        /// The gate after the active check. A user who is not logged in gets the main window and a
        /// warning. An up-to-date SDK goes straight to the permission request. An unchecked version
        /// opens a check-only window whose result comes back through IsSdkUpToDate. Any other
        /// status is treated as outdated and opens the update window.
        /// </summary>
        private void BuildAndUploadCheckLoginAndVersion()
        {
            if (!LoginController.IsLoggedIn)
            {
                WindowDorranixMain.GetOrCreateWindow();
                WindowPopUpInfo.ShowWarning(Texts.Warning, Texts.YouNeedToLogInFirst);
                return;
            }

            if (UpdateSDKController.VersionCheckStatus == UpdateSDKController.VersionCheck.VERSION_UP_TO_DATE)
            {
                CheckUploadPermission();
                return;
            }

            if (UpdateSDKController.VersionCheckStatus ==
                UpdateSDKController.VersionCheck.VERSION_NOT_CHECKED)
            {
                WindowUpdateSDKRef = WindowUpdateSDK.CheckVersionOnlyWindow(IsSdkUpToDate);
                return;
            }

            WindowPopUpInfo.ShowWarning(Texts.Warning, Texts.SDK_Outdated);
            WindowUpdateSDK.ShowWindow();
        }

        /// <summary>
        /// Every BeginSection overload opens a box vertical, a horizontal and an inner vertical
        /// group, the last two padded by 6 px. EndSection closes them in reverse, so each call must
        /// be paired with EndSection in the same GUI pass or the layout groups will not match.
        /// </summary>
        protected void BeginSection(string title, int sectionOrder)
        {
            GUILayout.Space(10);
            DrawSectionHeader(title, sectionOrder);
            EditorGUILayout.BeginVertical("box");
            EditorGUILayout.BeginHorizontal();
            GUILayout.Space(6);
            EditorGUILayout.BeginVertical();
            GUILayout.Space(6);
        }

        /// <summary>
        /// Callback of the check-only version window. It closes that window through the stored
        /// reference and continues to the permission request; if the SDK is outdated, the window
        /// stays open and a warning is shown.
        /// </summary>
        private void IsSdkUpToDate(bool IsUpToDate)
        {
            if (IsUpToDate)
            {
                WindowUpdateSDKRef.Close();
                CheckUploadPermission();
                return;
            }

            WindowPopUpInfo.ShowWarning(Texts.Warning, Texts.SDK_Outdated);
        }

        /// <summary>
        /// The inspected object must be an SDKConfigType, or Target is null and the next lines
        /// throw. When the wrapper has no config assigned, it takes the BundleConfigType component
        /// from the same GameObject.
        /// </summary>
        public virtual void OnEnable()
        {
            Target = target as SDKConfigType;
            Extension = new ConfigExtension();

            if (Target.Config == null)
            {
                Target.Config = Target.GetComponent<BundleConfigType>();
            }

            Category = Target.Config.Category;
            BundleConfig = Target.Config;

            Extension.Init(Target);

            _toggleTrueIcon = (Texture2D) EditorGUIUtility.Load("Icons/icon_toggle_true.png");
            _toggleFalseIcon = (Texture2D) EditorGUIUtility.Load("Icons/icon_toggle_false.png");
            _helpIcon = (Texture2D) EditorGUIUtility.Load("Icons/icon_help.png");


            _toggleTrueColor = GUIHelper.GetTextureWithColor(new Color32(51, 204, 102, 255));
            _toggleFalseColor = GUIHelper.GetTextureWithColor(new Color32(56, 56, 56, 255));

            _headerIcon = (Texture2D) EditorGUIUtility.Load(ResourcesPaths.GetHeaderPath(BundleConfig.Category));
            _sectionBackgroundIcon = (Texture2D) EditorGUIUtility.Load("overlay.png");
            _sectionCircleIcon = (Texture2D) EditorGUIUtility.Load("dorranix-editors/circle_notes_icon.png");

            // Subscribes so the extension can draw bounds in the Scene view. OnDisable removes the
            // handler, so repeated enables do not stack handlers.
            SceneView.duringSceneGui += SceneGUI;
        }

        /// <summary>
        /// The base guarantees an attributes container and resets its list to empty, dropping any
        /// earlier entries.
        /// </summary>
        public virtual void DetectAttributes()
        {
            if (BundleConfig.Attributes == null)
            {
                BundleConfig.Attributes = new AttributesContainer();
            }

            BundleConfig.Attributes.Container = new List<AttributeDTO>();
        }

        protected void BeginSection(string title)
        {
            GUILayout.Space(10);
            EditorGUILayout.LabelField(title, EditorStyles.boldLabel);
            EditorGUILayout.BeginVertical("box");
            EditorGUILayout.BeginHorizontal();
            GUILayout.Space(6);
            EditorGUILayout.BeginVertical();
            GUILayout.Space(6);
        }

        /// <summary>
        /// Uses a plain bold title instead of the numbered header, with a "?" button that runs the
        /// optional callback when clicked.
        /// </summary>
        protected void BeginSection(string title, System.Action onInfoClicked)
        {
            GUILayout.Space(10);

            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.LabelField(title, EditorStyles.boldLabel);
            if (GUILayout.Button("?", GUILayout.Width(18), GUILayout.Height(18)))
            {
                onInfoClicked?.Invoke();
            }

            EditorGUILayout.EndHorizontal();

            EditorGUILayout.BeginVertical("box");
            EditorGUILayout.BeginHorizontal();
            GUILayout.Space(6);
            EditorGUILayout.BeginVertical();
            GUILayout.Space(6);
        }

        protected void BeginSection(string title, int sectionOrder, System.Action onInfoClicked)
        {
            GUILayout.Space(10);

            EditorGUILayout.BeginHorizontal();
            DrawSectionHeader(title, sectionOrder);
            if (GUILayout.Button("?", GUILayout.Width(18), GUILayout.Height(18)))
            {
                onInfoClicked?.Invoke();
            }

            EditorGUILayout.EndHorizontal();

            EditorGUILayout.BeginVertical("box");
            EditorGUILayout.BeginHorizontal();
            GUILayout.Space(6);
            EditorGUILayout.BeginVertical();
            GUILayout.Space(6);
        }

        protected void EndSection()
        {
            GUILayout.Space(6);
            EditorGUILayout.EndVertical();
            GUILayout.Space(6);
            EditorGUILayout.EndHorizontal();
            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Building requires the config object to be active and enabled. If it is not, the issue
        /// list is replaced by one error whose action activates the object, and this method is
        /// handed back as the DisplayIssues callback so the check can run again.
        /// </summary>
        private void BuildAndUploadCheckActiveState()
        {
            if (Target.isActiveAndEnabled)
            {
                BuildAndUploadCheckLoginAndVersion();
            }
            else
            {
                IssuesCollector.Clear();
                IssuesCollector.AddIssue(new IssueInfo(
                    Texts.UnableToBuildObject,
                    Texts.ConfigForObject +
                    BundleConfig.name +
                    Texts.IsNotActiveInScene +
                    CategoryTypeHelper.GetConfigName(BundleConfig.Category) +
                    Texts.ObjectToTheBuild,
                    IssueType.Error,
                    Target.gameObject,
                    ActivateObject
                ));
                IssuesCollector.DisplayIssues(BuildAndUploadCheckActiveState);
            }
        }

        private void ActivateObject()
        {
            // Unity's overloaded null check also covers a destroyed GameObject.
            if (Target.gameObject == null)
            {
                return;
            }

            Target.gameObject.SetActive(true);
        }

        /// <summary>
        /// Validation fills IssuesCollector. If it finds issues, the build window is closed and
        /// InitBuildWindow is passed to DisplayIssues as the callback. With no issues, the builder
        /// starts in the window opened during the permission check.
        /// </summary>
        protected void BuildAndUploadValidateAndRunWindow()
        {
            ValidateBundleConfig();

            if (IssuesCollector.HasIssues())
            {
                if (BuildWindow != null)
                {
                    BuildWindow.Close();
                }

                IssuesCollector.DisplayIssues(InitBuildWindow);
                return;
            }

            if (BuildWindow != null)
            {
                BuildWindow.InitBuilder();
            }
        }

        /// <summary>
        /// Fetches or recreates the build window, because the issue path closed it.
        /// </summary>
        private void InitBuildWindow()
        {
            BuildWindow = WindowBuildAndUpload.GetOrCreateWindow(Category, Target.gameObject);

            if (BuildWindow != null)
            {
                BuildWindow.InitBuilder();
            }
        }

        public virtual void OnDisable()
        {
            SceneView.duringSceneGui -= SceneGUI;
        }

        /// <summary>
        /// Draws the extension's maximum mesh bounds only while the Display Bounds toggle on the
        /// target is on.
        /// </summary>
        protected virtual void SceneGUI(SceneView obj)
        {
            if (Target.BoundsIsDisplay)
            {
                Extension.DrawMeshBounds(Extension.MaxMeshBounds);
            }
        }

        /// <summary>
        /// Hook that runs right before the build-and-upload chain starts; the base does nothing
        /// here.
        /// </summary>
        protected virtual void OnBuildAndUploadPressed()
        {
        }

        private void DrawSectionHeader(string title, int sectionOrder)
        {
            // The rect is reserved on every event so layout and repaint passes agree on sizes;
            // drawing happens only on Repaint.
            var rect = GUILayoutUtility.GetRect(new GUIContent(title), _sectionStyle,
                GUILayout.ExpandWidth(true));

            if (Event.current.type != EventType.Repaint)
            {
                return;
            }

            GUI.Label(rect, title, _sectionStyle);

            // The number circle sits 15 px into the header and is centred vertically. With the
            // style's fixed height of 20 and a size of 24, the offset is (20-24)/2 = -2, so the
            // circle overhangs by 2 px above and below. The 50 px left padding of the title keeps
            // the text clear of the circle, which spans x+15 to x+39.
            float size = 24f;
            GUI.Label(new Rect(rect.x + 15, rect.y + (rect.height - size) / 2, size, size), sectionOrder.ToString(),
                _sectionNumberStyle);
        }

        /// <summary>
        /// Called on every inspector pass, so the styles are rebuilt each time. boxStyle takes
        /// _attributeColor as DrawAttributes last set it.
        /// </summary>
        public virtual void InitStyles()
        {
            boxStyle = new GUIStyle(GUI.skin.box);
            boxStyle.normal.background = _attributeColor;

            _attributeName = new GUIStyle(GUI.skin.textArea) {fontStyle = FontStyle.Bold};

            _sectionStyle = new GUIStyle(EditorStyles.label)
            {
                normal = {background = _sectionBackgroundIcon, textColor = Color.white},
                border = new RectOffset(10, 10, 10, 10),
                alignment = UnityEngine.TextAnchor.MiddleLeft,
                padding = new RectOffset(50, 0, 0, 2),
                font = (Font) EditorGUIUtility.Load("PUSAB_____.otf"),
                fontSize = 17,
                fixedHeight = 20
            };

            _sectionNumberStyle = new GUIStyle(EditorStyles.label)
            {
                normal =
                {
                    background = _sectionCircleIcon,
                    textColor = _sectionNumberColor
                },
                alignment = UnityEngine.TextAnchor.MiddleCenter,
                padding = new RectOffset(1, 0, 0, 2),
                font = (Font) EditorGUIUtility.Load("PUSAB_____.otf"),
                fontSize = 22
            };

            _infoInputWarningLabelStyle = new GUIStyle
            {
                normal =
                {
                    textColor = Color.red
                },
                alignment = TextAnchor.MiddleLeft
            };
            _charactersUsingStyle = new GUIStyle(EditorStyles.textField)
            {
                alignment = TextAnchor.MiddleCenter,
            };
            _descriptionWrapStyle = new GUIStyle(EditorStyles.textArea)
            {
                wordWrap = true
            };
        }

        /// <summary>
        /// The read-only counter shows usage such as "[12/40]" for 12 of 40 characters, with the
        /// red warning text between the header and the counter.
        /// </summary>
        private void DrawHeaderForCommonInfoInputField(string header, int width, string warning, int charactersCount,
            int maxCharactersCount)
        {
            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.LabelField(header, GUILayout.Width(width));
            EditorGUILayout.LabelField(warning, _infoInputWarningLabelStyle);
            GUILayout.FlexibleSpace();
            EditorGUI.BeginDisabledGroup(true);
            EditorGUILayout.TextField(
                "[" + $"{charactersCount}/{maxCharactersCount}" + "]", _charactersUsingStyle,
                GUILayout.Width(60));
            EditorGUI.EndDisabledGroup();
            EditorGUILayout.EndHorizontal();
        }

        /// <summary>
        /// Both strings must be non-null, because their Length is read before drawing. The limits
        /// are applied only when the user edits a field, not on values loaded from elsewhere.
        /// </summary>
        protected void DrawCommonInfosSection(ref string assetName, ref string assetDescription, int sectionOrder = 1)
        {
            BeginSection(Texts.CommonInformation, sectionOrder);

            var nameWarning = assetName.Length != 0 ? string.Empty : Texts.RequiredField;
            DrawHeaderForCommonInfoInputField(Texts.NameInformation, NAME_INFO_MAX_CHARACTERS, nameWarning,
                assetName.Length, NAME_INFO_MAX_CHARACTERS);

            EditorGUI.BeginChangeCheck();

            assetName = EditorGUILayout.TextField(assetName);
            if (EditorGUI.EndChangeCheck())
            {
                // Forbidden characters are removed before the length cut, so the 40-character
                // limit counts only the characters that remain.
                assetName = RaldaVio.SDK.Helpers.BundleHelper.BundleNameRemoveForbidenCharacters(assetName);

                if (assetName.Length > NAME_INFO_MAX_CHARACTERS)
                {
                    assetName = assetName.Substring(0, NAME_INFO_MAX_CHARACTERS);
                    WindowPopUpInfo.ShowInfo(Texts.InformationAboutLength,
                        string.Format(Texts.YourBundleNameCantHaveMoreThanCharacters, NAME_INFO_MAX_CHARACTERS));
                }
            }

            EditorGUILayout.Space(4f);

            // Empty gives the required-field warning. A length under the extension's minimum gives
            // the minimum-length message. Anything else shows no warning.
            var descriptionWarning =
                assetDescription.Length == 0
                    ? Texts.RequiredField
                    : assetDescription.Length < Extension.DescriptionInfoMinCharacters
                        ? string.Format(Texts.DescriptionRequiredInfo, Extension.DescriptionInfoMinCharacters)
                        : string.Empty;

            DrawHeaderForCommonInfoInputField(Texts.DescriptionInformation, 70, descriptionWarning,
                assetDescription.Length, DESCRIPTION_INFO_MAX_CHARACTERS);

            EditorGUI.BeginChangeCheck();
            assetDescription = EditorGUILayout.TextArea(assetDescription, _descriptionWrapStyle);

            if (EditorGUI.EndChangeCheck())
            {
                // Characters are cut to 300 first and lines to 10 after, so a long text can
                // trigger both notices in one edit.
                if (assetDescription.Length > DESCRIPTION_INFO_MAX_CHARACTERS)
                {
                    assetDescription = assetDescription.Substring(0, DESCRIPTION_INFO_MAX_CHARACTERS);
                    WindowPopUpInfo.ShowInfo(Texts.InformationAboutLength,
                        string.Format(Texts.YourBundleDescriptionCantHaveMoreThan, DESCRIPTION_INFO_MAX_CHARACTERS));
                }

                if (RaldaVio.SDK.Helpers.BundleHelper.CountLines(assetDescription) > DESCRIPTION_INFO_MAX_LINES)
                {
                    assetDescription =
                        RaldaVio.SDK.Helpers.BundleHelper.LimitLines(assetDescription, DESCRIPTION_INFO_MAX_LINES);

                    WindowPopUpInfo.ShowInfo(Texts.InformationAboutLength,
                        string.Format(Texts.YourBundleDescriptionCantHaveMoreThanLines, DESCRIPTION_INFO_MAX_LINES));
                }
            }

            EndSection();
        }

        /// <summary>
        /// The original background colour is restored after the button, so only this button is
        /// drawn green.
        /// </summary>
        protected void DrawBuildAndUploadButton()
        {
            var oldColor = GUI.backgroundColor;
            var buildStyle = new GUIStyle(GUI.skin.button);
            buildStyle.fontSize = 18;

            GUILayout.Space(0);
            GUI.backgroundColor = Color.green;
            if (GUILayout.Button(Texts.BuildAndUploadToDorranix, buildStyle, GUILayout.Height(40)))
            {
                // A new build cannot start while an upload is running; the user gets the
                // in-progress notice instead.
                if (AssetBundleBuilder.IsUploadInProgress)
                {
                    AssetBundleBuilder.ShowUploadInProgress();
                }
                else
                {
                    OnBuildAndUploadPressed();

                    BuildAndUploadCheckActiveState();
                }
            }

            GUI.backgroundColor = oldColor;
        }

        /// <summary>
        /// The absolute path is the project root joined with the relative asset path. The camera
        /// copies the pose of the last active Scene view when one exists, so the picture matches
        /// what the user is looking at. The result is loaded back through the AssetDatabase with
        /// the relative path.
        /// </summary>
        protected void CapturePreviewPicture(Camera camera, ref Texture2D outImageTexture)
        {
            var previewFilePath = GetPreviewPictureRelativeFilePath("PreviewPicture");
            var absFilePath = Path.Combine(Directory.GetParent(Application.dataPath).FullName, previewFilePath);
            CreateDirectoryIfDoNotExist(absFilePath);

            if (Directory.Exists(Path.GetDirectoryName(absFilePath)))
            {
                var sceneView = SceneView.lastActiveSceneView;
                if (sceneView != null)
                {
                    camera.transform.position = sceneView.camera.transform.position;

                    camera.transform.rotation = sceneView.camera.transform.rotation;
                }

                EditorCameraCapture.RenderCameraToJpeg(camera, BundleHelper.PreviewPictureSize, JPG_QUALITY, absFilePath);
            }

            outImageTexture = (Texture2D) AssetDatabase.LoadAssetAtPath(previewFilePath, typeof(Texture2D));
        }

        protected void CreateDirectoryIfDoNotExist(string absFilePath)
        {
            var directory = Path.GetDirectoryName(absFilePath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// Rows whose trait type equals Texts.Save are skipped. Each other row shows the trait name
        /// next to a coloured cell: green with the true icon and tooltip "Yes" when GetValue is
        /// true, dark with the false icon and "No" otherwise.
        /// </summary>
        protected void DrawAttributes(int sectionOrder = 1)
        {
            BeginSection(Texts.NFT_Attributes, sectionOrder);

            // Text and row colours are chosen by editor skin on every draw. On the light skin the
            // second branch sets the final text colour.
            if (EditorGUIUtility.isProSkin)
            {
                _attributeName.normal.textColor = new Color32(182, 182, 182, 255);
            }
            else
            {
                _attributeName.normal.textColor = new Color32(22, 22, 22, 255);
            }

            if (EditorGUIUtility.isProSkin)
            {
                _attributeColor =
                    GUIHelper.GetTextureWithColor(new Color32(18, 24, 31, 255));
            }
            else
            {
                _attributeName.normal.textColor = new Color32(217, 217, 217, 255);
                _attributeColor = GUIHelper.GetTextureWithColor(Color.gray);
            }

            EditorGUILayout.BeginVertical();

            for (int i = 0; i < BundleConfig.Attributes.Container.Count; i++)
            {
                if (BundleConfig.Attributes.Container[i].Trait_type == Texts.Save)
                {
                    continue;
                }

                var attribute = BundleConfig.Attributes.Container[i];

                EditorGUILayout.BeginHorizontal(boxStyle, GUILayout.Height(24));
                {
                    GUILayout.Space(10);

                    EditorGUILayout.BeginVertical();
                    GUILayout.FlexibleSpace();

                    EditorGUILayout.LabelField(attribute.Trait_type, _attributeName, GUILayout.Height(22));

                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndVertical();
                }

                // The shared boxStyle background is swapped for the toggle cell and reset after
                // the row, so the next row starts with the row colour again.
                boxStyle.normal.background =
                    attribute.GetValue() ? _toggleTrueColor : _toggleFalseColor;
                EditorGUILayout.BeginVertical(boxStyle);
                GUILayout.Label(
                    new GUIContent(attribute.GetValue() ? _toggleTrueIcon : _toggleFalseIcon,
                        attribute.GetValue() ? "Yes" : "No"), GUILayout.Width(18), GUILayout.Height(18));
                EditorGUILayout.EndVertical();

                EditorGUILayout.EndHorizontal();
                boxStyle.normal.background = _attributeColor;
            }

            EditorGUILayout.EndVertical();
            EndSection();
        }

        /// <summary>
        /// Returns whether the ordered list of animator and controller names differs from the
        /// previous call, and stores the new list. A first call on an object that has animators
        /// with controllers returns true; animators without a controller are ignored. A mere
        /// reordering of children also counts as a change.
        /// </summary>
        protected bool AnimatorSettingsAreChanged()
        {
            var newAnimatorInfoUsed = new List<string>();

            foreach (var animator in BundleConfig.GetComponentsInChildren<Animator>())
            {
                var controller = animator.runtimeAnimatorController;
                if (controller != null)
                {
                    newAnimatorInfoUsed.Add(animator.name + "_" + controller.name);
                }
            }

            bool changed = !_usedAnimatorsInfo.SequenceEqual(newAnimatorInfoUsed);
            _usedAnimatorsInfo = newAnimatorInfoUsed;
            return changed;
        }

        protected string GetPreviewPictureRelativeFilePath(string prefix)
        {
            // The timestamp has one-second resolution, so two captures within the same second use
            // the same file name.
            var assetFilename = prefix + "_" + DateTime.Now.ToString("yyyyMMddTHHmmss") + ".jpg";
            return Path.Combine(PREVIEW_PICTURES_PATH, assetFilename);
        }

        /// <summary>
        /// Clears collected issues first so only this run's results remain, then runs the
        /// extension's three checks in order.
        /// </summary>
        public virtual void ValidateBundleConfig()
        {
            IssuesCollector.Clear();

            Extension.ValidateMainRequirements();
            Extension.ValidateConfigSettings();

            Extension.ValidateSettingsInComponents();
        }

        public virtual void DrawGUI()
        {
        }

        /// <summary>
        /// Draws nothing beyond the version message when the Unity version check fails. Otherwise
        /// it rebuilds styles, draws the derived GUI, records the target for Undo and marks it
        /// dirty when any GUI value changed so the edits are saved.
        /// </summary>
        public override void OnInspectorGUI()
        {
            if (!UnityVersionIsActual(Application.unityVersion))
            {
                return;
            }

            InitStyles();
            DrawGUI();

            Undo.RecordObject(Target, "Update Bundle Preview Config " + Target.GetInstanceID());

            if (GUI.changed)
            {
                EditorUtility.SetDirty(Target);
            }
        }


        /// <summary>
        /// Takes the text before the first 'f' of the Unity version, so a version string without an
        /// 'f' fails at once. The major and minor parts must equal the required ones and the patch
        /// must be at least the required patch. For example, if the conversion yields 2021.3.16 and
        /// the required version is 2021.3.10, the major and minor match and 16 &gt;= 10 passes,
        /// while 2021.4.0 fails on the minor.
        /// </summary>
        private static bool UnityVersionIsActual(string installedUnityVersionRaw)
        {
            var requiredVersion = DataController.RequiredUnityVersion;

            var indexOfFChar = installedUnityVersionRaw.IndexOf('f');

            if (indexOfFChar == -1)
            {
                Debug.LogError("Required unity version: ");
                GUIHelper.CenterLabel(GetRequiredVersionInfo(requiredVersion));
                return false;
            }

            installedUnityVersionRaw = installedUnityVersionRaw.Substring(0, indexOfFChar);

            var installedUnityVersion = (VersionObject) installedUnityVersionRaw;


            if (installedUnityVersion.Major == requiredVersion.Major)
            {
                bool isMinorEquals = installedUnityVersion.Minor == requiredVersion.Minor;
                bool isPatchEquals = installedUnityVersion.Patch >= requiredVersion.Patch;

                if (isMinorEquals && isPatchEquals)
                {
                    return true;
                }
            }

            GUIHelper.CenterLabel(GetRequiredVersionInfo(requiredVersion));
            return false;
        }

        private static string GetRequiredVersionInfo(VersionObject requiredVersion)
        {
            return Texts.ThisVersionIsCompatibleWithUntilUnitySub1 + requiredVersion.Major + "." +
                   requiredVersion.Minor +
                   Texts.ThisVersionIsCompatibleWithUntilUnitySub2 + requiredVersion.Patch +
                   Texts.ThisVersionIsCompatibleWithUntilUnitySub3;
        }

        protected void DrawTitlePicture()
        {
            GUILayout.Label(_headerIcon, GUILayout.Width(512), GUILayout.Height(64));
        }

        protected void DrawLastBuildSize()
        {
            // A size of -1 marks a target that has never been built.
            if (Target.LastBuildSizeBytes == -1)
            {
                EditorGUILayout.LabelField(Texts.LastBuildSize, Texts.HasNotBeenBuiltYet);
            }
            else
            {
                var result = SizeConverter.FormatSize(Target.LastBuildSizeBytes);
                EditorGUILayout.LabelField(Texts.LastBuildSize, result + "");
            }
        }


        /// <summary>
        /// The build window is opened before the request so the later steps can close it or start
        /// the builder in it. The category is appended to the permission URL, and the token is sent
        /// with the request.
        /// </summary>
        private void CheckUploadPermission()
        {
            BuildWindow = WindowBuildAndUpload.GetOrCreateWindow(Category, Target.gameObject);

            NetworkManager.CreateGetRequest(
                UrlHelper.CheckUploadPermission + Category, CheckUploadPermissionSuccess,
                DataController.Token);
        }

        private void CheckUploadPermissionSuccess(ResponseObject response)
        {
            // Only SUCCESS and ERROR are handled; any other status ends the flow without a message
            // and leaves the build window open.
            switch ((ResponseStatus) response)
            {
                case ResponseStatus.SUCCESS:
                    CheckUploadPermissionSuccess(response.LoadAs<UploadPermissionDTO>());
                    break;
                case ResponseStatus.ERROR:
                    if (BuildWindow != null)
                    {
                        BuildWindow.Close();
                    }

                    WindowPopUpInfo.ShowError(Texts.Error, Texts.ErrorOccured + response?.Error?.GetMessage());
                    break;
            }
        }

        private void CheckUploadPermissionSuccess(UploadPermissionDTO uploadPermission)
        {
            // During maintenance the window is closed and the version status is reset to not
            // checked, so the next attempt runs the version check again.
            if (uploadPermission.Maintenance)
            {
                if (BuildWindow != null)
                {
                    BuildWindow.Close();
                }

                UpdateSDKController.VersionCheckStatus = UpdateSDKController.VersionCheck.VERSION_NOT_CHECKED;

                EditorUtility.DisplayDialog(Texts.Warning, Texts.UnabelToUploadMaintenance, Texts.Ok);
                return;
            }

            CheckBundlesLimit(uploadPermission.BundlesLimitation);
        }

        protected void DrawTags(int sectionOrder = 1)
        {
            BeginSection(Texts.Tags, sectionOrder);

            DrawTagsInternal();

            // Assigns only on a real change, so the extension's IsNSFW setter runs only when the
            // user flips the toggle.
            bool newNSFWValue = EditorGUILayout.Toggle("Display warring (NSFW)", Extension.IsNSFW);
            if (newNSFWValue != Extension.IsNSFW)
            {
                Extension.IsNSFW = newNSFWValue;
            }

            EndSection();
        }

        protected virtual void DrawTagsInternal()
        {
        }


        protected void DisplayBounds()
        {
            Target.BoundsIsDisplay = EditorGUILayout.Toggle("Display Bounds", Target.BoundsIsDisplay);
        }


        /// <summary>
        /// Returns true only in the pass where the button was clicked, after flipping the caller's
        /// flag.
        /// </summary>
        protected bool HelpButton(ref bool toggle)
        {
            if (GUILayout.Button("?", GUILayout.Width(18), GUILayout.Height(18)))
            {
                toggle = !toggle;
                return true;
            }

            return false;
        }

        /// <summary>
        /// A temporary URP camera with post-processing, NaN stopping, high-quality SMAA and
        /// dithering renders the picture. It is destroyed right after the capture so no camera
        /// object stays in the scene.
        /// </summary>
        protected void CapturePreviewPictureWithTempCamera(ref Texture2D outImageTexture)
        {
            var camera = new GameObject("SDKTempPreviewPictureCamera").AddComponent<Camera>();
            camera.nearClipPlane = 0.03f;
            camera.farClipPlane = 2000f;
            camera.GetUniversalAdditionalCameraData().renderPostProcessing = true;
            camera.GetUniversalAdditionalCameraData().stopNaN = true;
            camera.GetUniversalAdditionalCameraData().antialiasing = AntialiasingMode.SubpixelMorphologicalAntiAliasing;
            camera.GetUniversalAdditionalCameraData().antialiasingQuality = AntialiasingQuality.High;
            camera.GetUniversalAdditionalCameraData().dithering = true;

            CapturePreviewPicture(camera, ref outImageTexture);

            UnityEngine.Object.DestroyImmediate(camera.gameObject);
        }
    }
}
