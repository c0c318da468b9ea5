/*
 * Custom Unity inspector for AvatarSDKConfig assets. OnEnable loads the icon textures, fills in
 * any null sub-configs of the bundle config, runs the extension's checks and, when the target
 * component is active, builds the reorderable lists for animation parameters and each hand's
 * gestures. The eye movement test reads the horizontal and vertical slider values and turns them
 * into look-direction blendshape weights, one side per axis, on the test SkinnedMeshRenderer held
 * in the _eyeMovementTest fields. Lip sync and face tracking helpers reset the per-blendshape
 * visualise flags and zero the blendshape weights on the matched renderers.
 */
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.CustomGUI;
using RaldaVio.SDK.Editor.Helpers;
using System.Collections.Generic;
using System;
using RaldaVio.Bundles.Avatars;
using System.Linq;
using RaldaVio.Helpers;

namespace RaldaVio.SDK.Editor.Configs
{
    [CustomEditor(typeof(AvatarSDKConfig))]
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, Extensions.AvatarSDKConfigExtension>
    {
        #region Fields
        // resources
        Texture _lockIcon;
        /// <summary>
        /// Lock and unlock icons, loaded from AssetsDir in OnEnable; every texture field here stays
        /// null until OnEnable runs.
        /// </summary>
        Texture _unlockIcon;

        /// <summary>
        /// Parameter status icons, loaded from AssetsDir with the UIEditorName segment removed.
        /// </summary>
        Texture _correctParameterIcon;
        Texture _inconnectParameterIcon;

        /// <summary>
        /// Plain and selected icons for each hand, loaded in OnEnable.
        /// </summary>
        Texture _handILeftIcon;
        Texture _handILeftSelectedIcon;
        Texture _handRightIcon;
        Texture _handRightSelectedIcon;

        /// <summary>
        /// Show and hide icons, loaded in OnEnable.
        /// </summary>
        Texture _showIcon;
        Texture _hideIcon;

        #region Styles
        GUIStyle _redTextColorStyle;
        GUIStyle _visualiseStyle;

        /// <summary>
        /// Slider fields created fresh on each OnEnable, so they must not be used before it.
        /// </summary>
        CustomSliderField _lipTrackingVisualiseValue;
        CustomSliderField _lipTrackingAngleValue;
        CustomSliderField _faceTrackingVisualiseValue;

        #endregion

        bool _isEditCameraViewOffset = false;
        Texture2D LastPreviewImage;
        bool LastActiveState;

        #region Member
        // cached editor property
        private SerializedObject _configObject;
        // animations
        private ReorderableList _animationsParametersList;
        private ReorderableList _animationsButtonsList;
        // gestures
        private ReorderableList _leftGesturesParametersList;
        private ReorderableList _leftGesturesAnimatorActionsList;

        private ReorderableList _rightGesturesParametersList;
        private ReorderableList _rightGesturesAnimatorActionsList;
        #endregion

        private enum Hand
        {
            Left,
            Right
        }

        /// <summary>
        /// Hand whose gestures are shown; starts on the right hand.
        /// </summary>
        private Hand _selectedHand = Hand.Right;

        string[] _tagNames;

        private const string EYE_MOVEMENT_FIELD = "EyeMovement";
        private const float MISSING_BLENDSHAPE_LABEL_WIDTH = 90f;
        private const float AUTO_ASSIGN_BUTTON_WIDTH = 120f;

        private const float CLEAR_BUTTON_WIDTH = 22f;
        private const float SLIDER_MARK_WIDTH = 1f;
        private const float SLIDER_FIELD_WIDTH = 50f;
        private const float SLIDER_FIELD_SPACING = 5f;
        private const float STANDARD_HUMAN_VALUE = 1f;
        private const float EYE_TEST_VALUE_MIN = -1f;
        private const float EYE_TEST_VALUE_MAX = 1f;
        private const float EYE_CLOSE_TEST_VALUE_MIN = 0f;
        private const float EYE_CLOSE_TEST_VALUE_MAX = 1f;
        private const float BLENDSHAPE_WEIGHT_MAX = 100f;
        /// <summary>
        /// Halves the configured gaze range: a slider value of 1 gives a weight of half the range.
        /// </summary>
        private const float GAZE_ANGLE_TO_SIDE = 0.5f;

        /// <summary>
        /// Static, so it is shared by every instance of this editor rather than held per inspector.
        /// </summary>
        private static AvatarSDKConfigEditor _eyeMovementTestEditor;
        private bool _eyeMovementTestIsOpen;
        private bool _eyeBlinkTestIsOpen;
        private bool _eyeMovementTestIsStarted;
        private float _eyeMovementTestHorizontal;
        private float _eyeMovementTestVertical;
        private float _eyeMovementTestClose;
        /// <summary>
        /// Eye bones used by the test, with their rotations stored alongside.
        /// </summary>
        private Transform _eyeMovementTestBoneLeft;
        private Transform _eyeMovementTestBoneRight;
        private Quaternion _eyeMovementTestBoneLeftRotation;
        private Quaternion _eyeMovementTestBoneRightRotation;
        /// <summary>
        /// Mesh whose blendshapes the eye movement test drives; while it is null, no direction
        /// weights are applied and GetBlendShapeId returns -1.
        /// </summary>
        private SkinnedMeshRenderer _eyeMovementTestMesh;
        #endregion


        private void DrawEyeMovementTestControls(SerializedProperty eyeMovementProperty)
        {
            // Negative space pulls the following sliders up by the width of the slider mark.
            GUILayout.Space(-SLIDER_MARK_WIDTH);
            DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative("StandardHuman"),
                STANDARD_HUMAN_VALUE, 0f, new GUIContent(Localization.Standard));
            DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative("StandardAnime"),
                STANDARD_HUMAN_VALUE, 0f, new GUIContent(Localization.StandardAnime));
            EditorGUILayout.Slider(eyeMovementProperty.FindPropertyRelative("EyeMovementTest"), EYE_TEST_VALUE_MAX, EYE_TEST_VALUE_MIN,
                new GUIContent(Localization.EyeMovementCheck, Localization.EyeMovementCheckDescription),
                Array.Empty<GUILayoutOption>());
        }

        /// <summary>
        /// Opens a boxed vertical group and draws the open toggle. It returns true only when the
        /// section is open, and then the caller must close the group with
        /// EditorGUILayout.EndVertical. When it is closed, this method ends the group itself. A
        /// null config returns false before any group is opened.
        /// </summary>
        private bool DrawEyeMovementTestToggle(EyeMovementConfig eyeMovement, ref bool isOpen)
        {
            if (eyeMovement is null)
            {
                return false;
            }

            EditorGUILayout.BeginVertical("box", Array.Empty<GUILayoutOption>());
            EditorGUI.BeginChangeCheck();
            GUIHelper.DrawOpenButton(Localization.CheckMovement, ref isOpen, EditorStyles.miniBoldLabel);

            // The test is reset only when the toggle was changed on this frame and is now closed;
            // a section that simply stays closed triggers no reset.
            if (EditorGUI.EndChangeCheck() && !isOpen)
            {
                ResetEyeMovementTest();
            }

            if (!isOpen)
            {
                EditorGUILayout.EndVertical();
                return false;
            }

            GUILayout.Space(-SLIDER_MARK_WIDTH);
            return true;
        }

        /// <summary>
        /// Applies the test only after it has been started and while a config exists.
        /// </summary>
        private void TryApplyEyeMovementTest(EyeMovementConfig eyeMovement)
        {
            if (!_eyeMovementTestIsStarted || eyeMovement is null)
            {
                return;
            }

            ApplyEyeMovementTest(eyeMovement);
        }

        private void ApplyEyeMovementDirectionTest(EyeMovementConfig eyeMovement)
        {
            if (_eyeMovementTestMesh is null)
            {
                return;
            }

            ApplyHorizontalEyeMovement(eyeMovement);
            ApplyVerticalEyeMovement(eyeMovement);
        }

        /// <summary>
        /// The slider sign picks the side and its magnitude sets the weight. For example, a value
        /// of -0.6 with GazeRangeHorizontal 40 gives 0.6 * 40 * 0.5 = 12. Because -0.6 &lt;= 0,
        /// EyeLookInRight and EyeLookOutLeft get 12 and the other two get 0. A value of exactly 0
        /// counts as a left-side gaze with weight 0.
        /// </summary>
        private void ApplyHorizontalEyeMovement(EyeMovementConfig eyeMovement)
        {
            float horizontalValue = GetEyeMovementTestHorizontal();
            float horizontalAngle = Mathf.Abs(horizontalValue) *
                                    eyeMovement.GazeRangeHorizontal *
                                    GAZE_ANGLE_TO_SIDE;
            // Looking left turns the right eye inward and the left eye outward; looking right is
            // the opposite pairing.
            bool isLeftSideGaze = horizontalValue <= 0.0f;

            SetEyeMovementTestWeight(eyeMovement.EyeLookInRight,
                isLeftSideGaze ? horizontalAngle : 0.0f);
            SetEyeMovementTestWeight(eyeMovement.EyeLookOutRight,
                isLeftSideGaze ? 0.0f : horizontalAngle);
            SetEyeMovementTestWeight(eyeMovement.EyeLookInLeft,
                isLeftSideGaze ? 0.0f : horizontalAngle);
            SetEyeMovementTestWeight(eyeMovement.EyeLookOutLeft,
                isLeftSideGaze ? horizontalAngle : 0.0f);
        }

        /// <summary>
        /// Down and up use separate ranges, x for down and y for up. With GazeRangeVertical (30,
        /// 20) and a value of 0.4, the gaze is up, so y is used: 0.4 * 20 * 0.5 = 4 goes to both
        /// look-up shapes and 0 to both look-down shapes.
        /// </summary>
        private void ApplyVerticalEyeMovement(EyeMovementConfig eyeMovement)
        {
            bool isDownGaze = _eyeMovementTestVertical <= 0.0f;
            float verticalRange = isDownGaze
                ? eyeMovement.GazeRangeVertical.x
                : eyeMovement.GazeRangeVertical.y;
            float verticalAngle = Mathf.Abs(_eyeMovementTestVertical) *
                                  verticalRange *
                                  GAZE_ANGLE_TO_SIDE;

            SetEyeMovementTestWeight(eyeMovement.EyeLookUpRight,
                isDownGaze ? 0.0f : verticalAngle);
            SetEyeMovementTestWeight(eyeMovement.EyeLookDownRight,
                isDownGaze ? verticalAngle : 0.0f);
            SetEyeMovementTestWeight(eyeMovement.EyeLookUpLeft,
                isDownGaze ? 0.0f : verticalAngle);
            SetEyeMovementTestWeight(eyeMovement.EyeLookDownLeft,
                isDownGaze ? verticalAngle : 0.0f);
        }

        /// <summary>
        /// Draws a label at the standard label width and a bare horizontal slider in the rest of
        /// the row, and returns the slider's new value for the caller to store.
        /// </summary>
        private float DrawStandardValueSlider(string label, float value, float minValue, float maxValue)
        {
            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.LabelField(label,
                GUILayout.Width(EditorGUIUtility.labelWidth));

            Rect rect = GUILayoutUtility.GetRect(GUIContent.none, GUI.skin.horizontalSlider);

            // The mark is requested only for ranges that go below zero. Passing 0.5 places it at
            // the midpoint, which is 0 for the symmetric -1..1 test range.
            if (minValue < 0.0f)
            {
                DrawSliderMark(rect, 0.5f, minValue, maxValue);
            }

            float currentValue = GUI.HorizontalSlider(rect, value, minValue, maxValue);
            EditorGUILayout.EndHorizontal();

            return currentValue;
        }

        /// <summary>
        /// Empties the named string field when it exists; names that are not found are ignored.
        /// </summary>
        private void SetInitialValue(SerializedProperty eyeMovementProperty, string fieldName)
        {
            SerializedProperty property = eyeMovementProperty.FindPropertyRelative(fieldName);

            if (!(property is null))
            {
                property.stringValue = string.Empty;
            }
        }

        /// <summary>
        /// True for every eye movement type except Bones and None.
        /// </summary>
        private bool ShouldShowHumanEyeMovementTest(EyeMovementConfig eyeMovement)
        {
            return eyeMovement.EyeMovType != EyeMovementType.Bones &&
                   eyeMovement.EyeMovType != EyeMovementType.None;
        }

        private bool ShouldShowAnimeEyeMovementTest(EyeMovementConfig eyeMovement)
        {
            return eyeMovement.EyeMovType != EyeMovementType.Bones &&
                   eyeMovement.EyeMovType != EyeMovementType.None;
        }

        /// <summary>
        /// Adds one display name and one int value per enum member in the same order, so index i of
        /// both lists describes the same shader.
        /// </summary>
        private void SetupFallbackShaderOptions()
        {
            foreach (FallbackShaderType fallbackShader in typeof(FallbackShaderType).GetEnumValues())
            {
                _fallbackShaderOptions.Add(fallbackShader.GetDisplayName());
                _fallbackShaderValueOptions.Add((int)fallbackShader);
            }
        }

        /// <summary>
        /// Runs left then right; the bool is true for the left eye, and isOnlyEmpty is passed
        /// through to each call.
        /// </summary>
        private void AutoAssignEyeBone(SerializedProperty eyeMovementProperty, bool isOnlyEmpty)
        {
            AutoAssignEyeBone(eyeMovementProperty, Localization.EyeMovementLeft,
                HumanBodyBones.LeftEye, true, isOnlyEmpty);
            AutoAssignEyeBone(eyeMovementProperty, Localization.EyeMovementRight,
                HumanBodyBones.RightEye, false, isOnlyEmpty);
        }

        private void AutoAssignHumanEyeBone(SerializedProperty eyeMovementProperty, bool isOnlyEmpty)
        {
            AutoAssignEyeBone(eyeMovementProperty, Localization.EyeMovementLeftHuman,
                HumanBodyBones.LeftEye, true, isOnlyEmpty);
            AutoAssignEyeBone(eyeMovementProperty, Localization.EyeMovementRightHuman,
                HumanBodyBones.RightEye, false, isOnlyEmpty);
        }

        /// <summary>
        /// Clears a blendshape by writing an empty name into the named string field, if that field
        /// exists.
        /// </summary>
        private void ClearBlendShape(SerializedProperty eyeMovementProperty, string fieldName)
        {
            SerializedProperty property = eyeMovementProperty.FindPropertyRelative(fieldName);

            if (!(property is null))
            {
                property.stringValue = string.Empty;
            }
        }

        /// <summary>
        /// Shows the gender enum popup and writes the selection straight to the bundle config.
        /// </summary>
        private void DrawDefaultInspectorContent()
        {
            BeginSection(Localization.BundleType, 3);
            BundleConfig.Gender = (AvatarGenderType)EditorGUILayout.EnumPopup(Localization.BundleType, BundleConfig.Gender);
            EndSection();
        }

        /// <summary>
        /// Face-related sections are drawn in this fixed order inside one section.
        /// </summary>
        private void DrawAdvanceTab()
        {
            BeginSection(Localization.FaceAnimation, 5);
            DrawLipTracking();
            DrawAnimationsSettings();
            DrawGesturesSettings();
            DrawEyeMovementSettings();
            DrawFaceTrackingSettings();
            EndSection();
        }

        /// <summary>
        /// Returns -1 when there is no test mesh, the name is null or empty, or the mesh has no
        /// shared mesh; otherwise it returns Unity's blendshape index, which is also -1 for an
        /// unknown name.
        /// </summary>
        private int GetBlendShapeId(string blendShapeName)
        {
            if (_eyeMovementTestMesh is null || string.IsNullOrEmpty(blendShapeName))
            {
                return -1;
            }

            return _eyeMovementTestMesh.sharedMesh is null
                ? -1
                : _eyeMovementTestMesh.sharedMesh.GetBlendShapeIndex(blendShapeName);
        }

        /// <summary>
        /// Stops face tracking preview: all visualise flags become false at the same array length,
        /// the shared value goes to 0, and every matched renderer blendshape gets weight 0. A null
        /// flags array stays null.
        /// </summary>
        public void ResetFaceTrackingVisualization()
        {
            if (Target.FaceTrackingIsVisualise != null)
            {
                Target.FaceTrackingIsVisualise = new bool[Target.FaceTrackingIsVisualise.Length];
            }

            FaceTrackingConfig faceTrackingConfig = BundleConfig.FaceTracking;
            Target.FaceTrackingBlendshapeValue = 0;

            foreach (FaceTrackingConfig.Parameter parameter in faceTrackingConfig.Parameters)
            {
                foreach (FaceTrackingConfig.MeshRendererMatch match in parameter.Matchs)
                {
                    match.RendererRef.SetBlendShapeWeight(match.BlendshapeId, 0);
                }
            }
        }

        /// <summary>
        /// Attributes are detected first, then general model info, then the lip tracking object's
        /// parent is checked.
        /// </summary>
        private void CheckAvatar()
        {
            DetectAttributes();
            Extension.DetectModelGeneralInfo();
            CheckLipTrackingObjParent();
        }

        /// <summary>
        /// Makes one fresh false visualise flag per viseme name, looks up viseme ids on the given
        /// mesh, and marks lip sync as set up.
        /// </summary>
        private void LoadLipSyncViseme(SkinnedMeshRenderer visemeMesh)
        {
            Target.visemeLipSyncIsVisualise = new bool[Extension._VISEME_BLENDSHAPES_NAMES.Length];

            BundleConfig.LipSync.VisemeIds = Extension.FindVisemeBlendshapes(visemeMesh);
            Target.visemeLipSyncIsSetup = true;
        }

        private void SetupLipSyncViseme(SkinnedMeshRenderer visemeMesh)
        {
            Target.visemeLipSyncIsVisualise = new bool[Extension._VISEME_BLENDSHAPES_NAMES.Length];

            BundleConfig.LipSync.VisemeIds = Extension.FindVisemeBlendshapes(visemeMesh);
            Target.visemeLipSyncIsSetup = true;
        }

        /// <summary>
        /// The base validation runs before the avatar-specific checks for toe bones and AudioSource
        /// play-on-awake and loop settings.
        /// </summary>
        public override void ValidateBundleConfig()
        {
            base.ValidateBundleConfig();

            Extension.ToesBonesIsMissing();
            Extension.AudioSourcePlayOnAwakeIsOff();
            Extension.AudioSourceLoopIsOff();
        }

        /// <summary>
        /// Resets the eye movement test when the prefab is about to unload.
        /// </summary>
        private void OnPrefabWillUnload(GameObject prefab)
        {
            ResetEyeMovementTest();
        }

        public override void OnEnable()
        {
            base.OnEnable();

            #region Load Resources
            // load icons
            _lockIcon = (Texture)EditorGUIUtility.Load(AssetsDir + "lock.png");
            _unlockIcon = (Texture)EditorGUIUtility.Load(AssetsDir + "unlock.png");

            // Parameter status icons load from AssetsDir with the UIEditorName part removed.
            string editorAssets = AssetsDir.Replace(UIEditorName, string.Empty);
            _correctParameterIcon = (Texture)EditorGUIUtility.Load(editorAssets + "correct.png");
            _inconnectParameterIcon = (Texture)EditorGUIUtility.Load(editorAssets + "warning.png");

            _handILeftIcon = (Texture)EditorGUIUtility.Load(AssetsDir + "handLeft.png");
            _handILeftSelectedIcon = (Texture)EditorGUIUtility.Load(AssetsDir + "handLeftSelected.png");
            _handRightIcon = (Texture)EditorGUIUtility.Load(AssetsDir + "handRight.png");
            _handRightSelectedIcon = (Texture)EditorGUIUtility.Load(AssetsDir + "handRightSelected.png");

            _showIcon = (Texture)EditorGUIUtility.Load(AssetsDir + "show.png");
            _hideIcon = (Texture)EditorGUIUtility.Load(AssetsDir + "hide.png");
            #endregion

            #region Initialize Bundle Config Content
            // gender was not set then set to default
            if (BundleConfig.Gender == AvatarGenderType.Undefined)
            {
                // Undefined gender falls back to the RaldaVio type.
                BundleConfig.Gender = AvatarGenderType.RaldaVio;
            }

            // render path was not set the set render path from project setting
            if (BundleConfig.RenderingPath == 0)
            {
                // A rendering path of 0 is treated as unset and copied from the project's stereo
                // rendering path.
                BundleConfig.RenderingPath = (int)PlayerSettings.stereoRenderingPath;
            }

            // lip sync was not set then initialize
            if (BundleConfig.LipSync == null)
            {
                // Each null sub-config below gets a new default instance, so drawing code can read
                // these members without null checks.
                BundleConfig.LipSync = new LipSyncConfig();
            }

            // animations
            if (BundleConfig.AnimationsConfig == null)
            {
                BundleConfig.AnimationsConfig = new AnimationsConfig();
            }

            // gestures
            if (BundleConfig.GesturesConfig == null)
            {
                BundleConfig.GesturesConfig = new GesturesConfig();
            }

            if (BundleConfig.EyeMovement == null)
            {
                BundleConfig.EyeMovement = new EyeMovementConfig();
            }

            if (BundleConfig.EyeTracking == null)
            {
                BundleConfig.EyeTracking = new EyeTrackingConfig();
            }

            if (BundleConfig.CustomAnimation == null)
            {
                BundleConfig.CustomAnimation = new AnimationConfig();
            }

            if (BundleConfig.FaceTracking == null)
            {
                BundleConfig.FaceTracking = new FaceTrackingConfig();
            }

            if (BundleConfig.Attributes == null)
            {
                BundleConfig.Attributes = new AttributesContainer();
                // Attributes are detected only when the container was just created; existing
                // attributes are kept as they are.
                DetectAttributes();
            }
            #endregion

            #region Check Config
            // if missing values or something change
            Extension.CheckImportSettings();
            // A zero camera view offset is treated as unset and replaced by the extension's
            // default position.
            if (BundleConfig.CameraViewOffset == Vector3.zero)
            {
                Extension.SetupDefalutCameraViewPosition();
            }

            Extension.DetectModelGeneralInfo();

            // The serialized config and all reorderable lists are built only for an active target;
            // otherwise those fields stay null.
            if (Target.isActiveAndEnabled)
            {
                _configObject = new SerializedObject(Target.Config);

                // animations
                DrawAnimationParametersList();

                // gestures
                List<Gesture> leftGestures = BundleConfig.GesturesConfig.LeftHandGestures;
                if (leftGestures != null)
                {
                    // Each hand gets its own parameter list and animator actions list. The string
                    // is the property path of that hand's gesture list, and a null gesture list
                    // means no list is built for that hand.
                    DrawGesturesParametersList(ref _leftGesturesParametersList,
                        _leftGesturesAnimatorActionsLists, out _leftGesturesAnimatorActionsList,
                        leftGestures, "GesturesConfig.LeftHandGestures");
                }

                List<Gesture> rightGestures = BundleConfig.GesturesConfig.RightHandGestures;
                if (rightGestures != null)
                {
                    DrawGesturesParametersList(ref _rightGesturesParametersList,
                        _rightGesturesAnimatorActionsLists, out _rightGesturesAnimatorActionsList,
                        rightGestures, "GesturesConfig.RightHandGestures");
                }
            }
            #endregion

            // lip tracking settings fields
            _lipTrackingVisualiseValue = new CustomSliderField();
            _lipTrackingAngleValue = new CustomSliderField();
            _faceTrackingVisualiseValue = new CustomSliderField();

            // Appends to the fallback shader option lists on each OnEnable.
            SetupFallbackShaderOptions();
        }

        /// <summary>
        /// Builds a label naming the other blendshapes that share a parameter. The input is copied,
        /// the original index is removed, duplicates are dropped, and each remaining id is mapped
        /// to a name, so every id must be a valid index into facetrackingBlendshapes. For example,
        /// ids [2, 5, 5, 7] with original 2 leave [5, 7], giving two names and the plural
        /// "Blendshapes connected to …". A single remaining name uses "Blendshape".
        /// </summary>
        private string GetFacetrackingBlendshapeNames(List<int> sharingParameterIds, int originalBlendshapeIndex, string[] facetrackingBlendshapes)
        {
            List<int> distinctSharingParameterIds = sharingParameterIds.ToList();
            distinctSharingParameterIds.RemoveAll(id => id == originalBlendshapeIndex);
            List<string> names = distinctSharingParameterIds.Distinct().Select(id => facetrackingBlendshapes[id]).ToList();
            string blendshapeNames = names.Count > 1 ? "Blendshapes" : "Blendshape";
            return $"{blendshapeNames} connected to {string.Join(", ", names)}";
        }
    }

}
