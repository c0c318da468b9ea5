/*
 * Draws two sections of the avatar SDK config inspector and holds helpers for the lip-sync and
 * eye-movement previews. DrawFallbackSettings picks one of three views from FallbackRequired and
 * whether CustomFallback is set: a hidden notice, shader and preview generation controls, or
 * validation metrics for the assigned asset. DrawAnimationsSection gathers animator parameters
 * from child Animators into AnimationsConfig, shows their cost against a limit of 16, and edits
 * the parameters and their menu buttons through reorderable lists on a serialized object. The
 * eye-movement helpers share the test mesh, eye bones and saved rotations held in fields, and the
 * play-mode and prefab-save callbacks reset that test. The shader popup has entries only after
 * FillFallbackShaderOptions has filled its two parallel lists.
 */
using RaldaVio.Bundles;
using RaldaVio.Bundles.Avatars;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.Helpers;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using RaldaVio.SDK.Configs;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {
        private Dictionary<int, ReorderableList> _animationsButtonsLists = new Dictionary<int, ReorderableList>();
        private Dictionary<int, ReorderableList> _leftGesturesAnimatorActionsLists = new Dictionary<int, ReorderableList>();
        private Dictionary<int, ReorderableList> _rightGesturesAnimatorActionsLists = new Dictionary<int, ReorderableList>();
        /// <summary>
        /// Set up from the current child Animators each time the open animations section draws,
        /// before it is asked for unused parameters or converts them.
        /// </summary>
        private AnimatorTransitionsHelper _transitionsHelper = new AnimatorTransitionsHelper();
        /// <summary>
        /// Display names for the fallback shader popup, kept index-aligned with
        /// _fallbackShaderValueOptions.
        /// </summary>
        private List<string> _fallbackShaderOptions = new List<string>();
        /// <summary>
        /// Enum values as ints, matching _fallbackShaderOptions entry for entry, so IntPopup maps
        /// each label to its value.
        /// </summary>
        private List<int> _fallbackShaderValueOptions = new List<int>();
        private readonly Color _sliderMarkColor = new Color(0.35f, 0.35f, 0.35f);
        private Dictionary<int, float> _eyeMovementTestWeights = new Dictionary<int, float>();

        protected void DrawFallbackSettings()
        {
            AvatarFallbackValidationResult fallbackResult;
            bool preserveSurfaceCurvature;
            bool useBarycentricInterpolation;
            string fallbackAssetPath;
            GameObject fallbackAsset;

            // Every path through this method ends with EndSection, including the early returns, so
            // the section layout stays balanced.
            BeginSection(@"SDK", 8);

            // When no fallback is required, any assigned custom fallback is cleared on every draw,
            // so one set earlier is not kept for this build.
            if (Target.FallbackRequired == false)
            {
                EditorGUILayout.HelpBox(@"Avatar fallback settings are hidden for this client build.", MessageType.Info);

                Target.CustomFallback = null;

                EndSection();
                return;
            }

            EditorGUILayout.HelpBox(@"Avatar fallback settings are displayed and serialized for this client build.", MessageType.Info);

            // With no custom fallback, the section offers shader choice and preview generation;
            // once an asset is assigned, the next draw switches to the validation view below.
            if (Target.CustomFallback == null)
            {
                Target.FallbackShader = (FallbackShaderType)EditorGUILayout.IntPopup("Fallback Preview Shader", (int)Target.FallbackShader, _fallbackShaderOptions.ToArray(), _fallbackShaderValueOptions.ToArray());

                GUILayout.Space(5);

                EditorGUILayout.HelpBox(@"Fallback preview is displayed and serialized for this client build.", MessageType.Info);

                Target.OverrideFallbackPreviewSettings = EditorGUILayout.Toggle("Override Preview Fallback Settings", Target.OverrideFallbackPreviewSettings);

                if (Target.OverrideFallbackPreviewSettings)
                {
                    EditorGUILayout.HelpBox(@"Overriding preview fallback settings may negatively impact visual quality on desktop VR. Never use these on published avatars.", MessageType.Info);

                    EditorGUILayout.HelpBox(@"Keeps the body surface connected for close-up preview. Can increase triangle count by 33%.", MessageType.Info);

                    Target.FallbackPreviewPreserveSurfaceCurvature = EditorGUILayout.Toggle("Fallback Preview Preserve Surface Curvature", Target.FallbackPreviewPreserveSurfaceCurvature);

                    EditorGUILayout.HelpBox(@"Improves wrist and knee volume, especially when wearing sleeves and shorts. Adds two body layers for final mobile fallbacks.", MessageType.Info);

                    Target.FallbackPreviewUseBarycentricInterpolation = EditorGUILayout.Toggle("Fallback Preview Use Barycentric Interpolation", Target.FallbackPreviewUseBarycentricInterpolation);
                }

                if (GUILayout.Button("Generate Fallback Preview", GUILayout.Height(30)))
                {
                    // With the override off, both preview options are forced to false, so the
                    // stored toggle values only take effect while the override is on.
                    preserveSurfaceCurvature = Target.OverrideFallbackPreviewSettings ? Target.FallbackPreviewPreserveSurfaceCurvature : false;
                    useBarycentricInterpolation = Target.OverrideFallbackPreviewSettings ? Target.FallbackPreviewUseBarycentricInterpolation : false;

                    fallbackAssetPath = AvatarFallbackHelper.GenerateFallbackPreview(Target.gameObject,
                                                                                     Target.FallbackShader,
                                                                                     -26,
                                                                                     preserveSurfaceCurvature,
                                                                                     useBarycentricInterpolation);

                    // A null or empty path means no preview asset was produced, so the current
                    // fallback stays unchanged.
                    if (string.IsNullOrEmpty(fallbackAssetPath) == false)
                    {
                        fallbackAsset = AssetDatabase.LoadAssetAtPath<GameObject>(fallbackAssetPath);

                        if (fallbackAsset != null)
                        {
                            // Recorded before the assignment so the change can be undone; SetDirty
                            // and the prefab modification record below make it persist, including
                            // on prefab instances.
                            Undo.RecordObject(Target, @"RaldaVio SDK Fallback Preview");

                            Target.CustomFallback = fallbackAsset;

                            EditorUtility.SetDirty(Target);

                            PrefabUtility.RecordPrefabInstancePropertyModifications(Target);

                            EditorGUIUtility.PingObject(fallbackAsset);
                        }
                    }
                }

                GUILayout.Space(10);

                // allowSceneObjects is false, so only project assets can be assigned, not scene
                // objects.
                Target.CustomFallback = (GameObject)EditorGUILayout.ObjectField("Custom Fallback", Target.CustomFallback, typeof(GameObject), false);

                EndSection();
                return;
            }

            GUILayout.Space(5);

            // Validation runs again on every repaint, so the metrics always reflect the current
            // asset.
            fallbackResult = Extension.ValidateCustomFallbackAvatar(Target.CustomFallback);

            if (!string.IsNullOrEmpty(fallbackResult.message))
            {
                EditorGUILayout.HelpBox(fallbackResult.message, MessageType.Warning);
            }

            EditorGUILayout.LabelField("Asset name: \"" + Target.CustomFallback.name + "\".");

            DrawFallbackValidationMetric("SkinnedMeshRenderer Count", fallbackResult.SkinnedMeshRendererCount, fallbackResult.MaxSkinnedMeshRendererCount, fallbackResult.IsSkinnedMeshRendererCountValid);
            DrawFallbackValidationMetric("Material Count", fallbackResult.MaterialCount, fallbackResult.MaxMaterialCount, fallbackResult.IsMaterialCountValid);
            DrawFallbackValidationMetric("Triangle Count", fallbackResult.TriangleCount, fallbackResult.MaxTriangleCount, fallbackResult.IsTriangleCountValid);
            DrawFallbackValidationMetric("Texture Memory Usage (MB)", fallbackResult.TextureMemoryUsageMB, fallbackResult.MaxTextureMemoryUsageMB, fallbackResult.IsTextureMemoryValid);

            EditorGUILayout.BeginHorizontal();

            if (GUILayout.Button("Show in Project", GUILayout.Width(210)))
            {
                EditorGUIUtility.PingObject(Target.CustomFallback);
            }

            GUILayout.FlexibleSpace();

            if (GUILayout.Button("Reset Fallback", GUILayout.Width(210)))
            {
                // Clearing the fallback sends the next draw back to the generation view.
                Target.CustomFallback = null;
            }

            EditorGUILayout.EndHorizontal();

            GUILayout.Space(5);

            // The comparison window is offered only when the fallback passes validation.
            if (fallbackResult.result)
            {
                if (GUILayout.Button("Compare with Source Avatar", GUILayout.Height(30)))
                {
                    AvatarFallbackComparisonWindow.Open(Target.gameObject, Target.CustomFallback);
                }
            }

            EndSection();
        }

        /// <summary>
        /// Returns ten names in left/right pairs, in the order up, down, in, out, close; entries
        /// can be null or empty if not configured.
        /// </summary>
        private List<string> GetEyeMovementTestBlendShapes(EyeMovementConfig eyeMovement)
        {
            return new List<string>
            {
                eyeMovement.EyeLookUpLeft,
                eyeMovement.EyeLookUpRight,
                eyeMovement.EyeLookDownLeft,
                eyeMovement.EyeLookDownRight,
                eyeMovement.EyeLookInLeft,
                eyeMovement.EyeLookInRight,
                eyeMovement.EyeLookOutLeft,
                eyeMovement.EyeLookOutRight,
                eyeMovement.EyeCloseLeft,
                eyeMovement.EyeCloseRight
            };
        }

        /// <summary>
        /// True if any name is null or empty; called with no arguments it returns false.
        /// </summary>
        private bool AnyBlendShapeNameEmpty(params string[] blendShapeNames)
        {
            return Array.Exists(blendShapeNames, string.IsNullOrEmpty);
        }

        /// <summary>
        /// Returns the lip-sync preview to rest: the value and visualise flag are cleared first for
        /// every type, then the pose for the configured type is restored.
        /// </summary>
        public void ResetLipSyncPreview()
        {
            LipSyncConfig lipSyncConfig;
            SkinnedMeshRenderer morphMesh;
            int morphBlendshapeCount;
            int morphBlendshapeId;
            int visemeBlendshapesCount;
            int visemeId;
            LipSyncType lipSyncType;

            Target.LipSyncValue = 0f;
            Target.LipSyncIsVisualise = false;

            lipSyncConfig = BundleConfig.LipSync;

            lipSyncType = lipSyncConfig.Type;

            // Jaw bone mode puts the bone back to its configured start rotation, given as Euler
            // angles.
            if (lipSyncType == LipSyncType.JawBone)
            {
                if (lipSyncConfig.JawBone == null)
                {
                    return;
                }

                lipSyncConfig.JawBone.localRotation = Quaternion.Euler(lipSyncConfig.StartRotation);
            }
            else if (lipSyncType == LipSyncType.Visemes)
            {
                // Each early return below leaves the mesh untouched and skips the reset of the
                // viseme visualise flags at the end of this branch.
                if (lipSyncConfig.VisemeIds == null)
                {
                    return;
                }

                morphMesh = lipSyncConfig.MorphMesh;

                if (morphMesh == null)
                {
                    return;
                }

                if (morphMesh.sharedMesh == null)
                {
                    return;
                }

                visemeBlendshapesCount = morphMesh.sharedMesh.blendShapeCount;

                for (int i = 0; i < lipSyncConfig.VisemeIds.Length; i += 1)
                {
                    visemeId = lipSyncConfig.VisemeIds[i];

                    // Negative ids are skipped, as are ids past the mesh's blend shape count: with
                    // 10 shapes, valid ids are 0 to 9, so id 10 is ignored.
                    if (visemeId < 0)
                    {
                        continue;
                    }

                    if (visemeBlendshapesCount <= visemeId)
                    {
                        continue;
                    }

                    morphMesh.SetBlendShapeWeight(visemeId, 0);
                }

                // A fresh array clears every per-viseme visualise flag to false, sized to the
                // known viseme name list.
                Target.visemeLipSyncIsVisualise = new bool[Extension._VISEME_BLENDSHAPES_NAMES.Length];
            }
            else if (lipSyncType == LipSyncType.BlendShape)
            {
                // Blend shape mode drives a single shape, so only that one weight is zeroed, after
                // the same null and range checks as the viseme branch.
                morphMesh = lipSyncConfig.MorphMesh;

                if (morphMesh == null)
                {
                    return;
                }

                if (morphMesh.sharedMesh == null)
                {
                    return;
                }

                morphBlendshapeCount = morphMesh.sharedMesh.blendShapeCount;

                morphBlendshapeId = lipSyncConfig.BlendShapeIdForMorph;

                if (morphBlendshapeId < 0)
                {
                    return;
                }

                if (morphBlendshapeCount <= morphBlendshapeId)
                {
                    return;
                }

                morphMesh.SetBlendShapeWeight(morphBlendshapeId, 0);
            }
        }

        /// <summary>
        /// True for both the bones-only and the combined bones-and-blend-shapes types.
        /// </summary>
        private bool IsEyeMovementBoneBased(EyeMovementConfig eyeMovement)
        {
            if (eyeMovement.EyeMovType == EyeMovementType.Bones)
            {
                return true;
            }

            return eyeMovement.EyeMovType == EyeMovementType.BonesAndBlendShapes;
        }

        private void ApplyEyeCloseTestToBlendShapes(EyeMovementConfig eyeMovement)
        {
            float closeWeight;

            // Without a test mesh there are no blend shapes to drive, so the eye-close test is
            // skipped.
            if (_eyeMovementTestMesh == null)
            {
                return;
            }

            // Scales the stored close fraction to the blend shape weight range; for example 0.5
            // gives half of BLENDSHAPE_WEIGHT_MAX.
            closeWeight = _eyeMovementTestClose * BLENDSHAPE_WEIGHT_MAX;

            // Both eyes get the same weight; a name not found on the mesh is skipped in
            // SetEyeMovementTestWeight.
            SetEyeMovementTestWeight(eyeMovement.EyeCloseLeft, closeWeight);
            SetEyeMovementTestWeight(eyeMovement.EyeCloseRight, closeWeight);
        }

        private void CaptureEyeMovementTestBones(EyeMovementConfig eyeMovement)
        {
            if (IsEyeMovementUseBones(eyeMovement) == false)
            {
                return;
            }

            // An explicitly assigned eye bone wins; otherwise the humanoid eye bone from
            // GetBoneByType is used, which may also be null.
            _eyeMovementTestBoneLeft = eyeMovement.EyeBoneLeft != null ? eyeMovement.EyeBoneLeft : GetBoneByType(HumanBodyBones.LeftEye);
            _eyeMovementTestBoneRight = eyeMovement.EyeBoneRight != null ? eyeMovement.EyeBoneRight : GetBoneByType(HumanBodyBones.RightEye);

            // World-space rotations are stored; if a bone is not found, its previously saved
            // rotation stays as it was.
            if (_eyeMovementTestBoneLeft != null)
            {
                _eyeMovementTestBoneLeftRotation = _eyeMovementTestBoneLeft.rotation;
            }

            if (_eyeMovementTestBoneRight != null)
            {
                _eyeMovementTestBoneRightRotation = _eyeMovementTestBoneRight.rotation;
            }
        }

        private void SetEyeMovementTestWeight(string blendShapeName, float weight)
        {
            int blendshapeId;

            blendshapeId = GetEyeMovementTestBlendShapeId(blendShapeName);

            // A negative id means the name is empty, not on the mesh, or there is no mesh, so
            // nothing is written.
            if (blendshapeId < 0)
            {
                return;
            }

            // Reached only with a valid id, which in turn needs a test mesh.
            _eyeMovementTestMesh.SetBlendShapeWeight(blendshapeId, weight);
        }

        private void DrawAnimationsSection()
        {
            UnityEngine.Animator[] animators;
            AnimationsConfig animationsConfig;
            int cost;
            int maxCost;
            float progress;
            List<ExistedTransitionParameter> animationTransitionParameters;
            TransitionParameter transitionParameter;

            // The main animator reference is synced before drawing, whether or not the section is
            // open.
            SyncMainAnimatorRef();
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);
            GUIHelper.DrawOpenButton(@"Animations", ref Target.AnimationsIsOpen, EditorStyles.boldLabel);
            if (Target.AnimationsIsOpen)
            {
                // Parameters are gathered from every Animator under the config, so the
                // unused-parameter search below sees all child controllers.
                animators = BundleConfig.GetComponentsInChildren<UnityEngine.Animator>();
                _transitionsHelper.SetupExistedTransitionParameters(animators);

                // A missing config is created and this repaint ends early; the lists draw on the
                // next repaint. The outer vertical group is closed before returning.
                if (BundleConfig.AnimationsConfig == null)
                {
                    BundleConfig.AnimationsConfig = new AnimationsConfig();

                    EditorGUILayout.EndVertical();
                    return;
                }

                animationsConfig = BundleConfig.AnimationsConfig;

                EditorGUILayout.Space(5);
                EditorGUILayout.HelpBox(@"Parameters used should not exceed a total cost of 16.", MessageType.Info);
                EditorGUILayout.Space(-8);

                if (GUILayout.Button(@"Add Unused Parameters from Animation Controllers", GUILayout.Height(40)))
                {
                    // Only parameters not already in the config come back, so pressing the button
                    // again adds no duplicates for parameters already present.
                    animationTransitionParameters = _transitionsHelper.GetNotUsedTransitions(BundleConfig.AnimationsConfig.Parameters);

                    if (animationTransitionParameters != null && 0 < animationTransitionParameters.Count)
                    {
                        foreach (ExistedTransitionParameter parameter in animationTransitionParameters)
                        {
                            transitionParameter = _transitionsHelper.ConvertParameter(parameter);

                            animationsConfig.Parameters.Add(transitionParameter);
                        }
                    }
                    else
                    {
                        Debug.Log(@"No new animator parameters were found");
                    }
                }

                GUILayout.Space(0);

                cost = animationsConfig.CalculateParametersCost();
                maxCost = 16;

                // Cost over the limit of 16 gives a fraction above 1; for example a cost of 12
                // gives 0.75, shown as 12/16.
                progress = (float)cost / maxCost;

                Rect progressBarRect = EditorGUILayout.GetControlRect(false, 20);

                EditorGUI.ProgressBar(progressBarRect, progress, $"{cost}/{maxCost}");

                // Without the serialized object or the parameters list there is nothing to edit,
                // so the group is closed and drawing stops here.
                if (_configObject == null || _animationsParametersList == null)
                {
                    EditorGUILayout.EndVertical();
                    return;
                }

                EditorGUI.BeginChangeCheck();

                // Update pulls current values into the serialized object before the list draws,
                // and ApplyModifiedProperties below writes edits back only when a change was
                // detected.
                _configObject.Update();
                _animationsParametersList.DoLayoutList();

                EditorGUILayout.BeginVertical(EditorStyles.helpBox);

                EditorGUILayout.Space(-4);

                // index is -1 when nothing is selected, so the details for a parameter and its
                // buttons appear only once a row is chosen.
                if (animationsConfig.Parameters.Count > 0 && _animationsParametersList.count > 0 && _animationsParametersList.index != -1)
                {
                    transitionParameter = animationsConfig.Parameters[_animationsParametersList.index];

                    if (transitionParameter != null)
                    {
                        DrawTransitionParameter(transitionParameter);

                        // Called after the selected parameter is known, so the buttons list below
                        // belongs to that parameter.
                        UpdateButtonsListForSelectedParameter();

                        if (_animationsButtonsList != null)
                        {
                            EditorGUILayout.Space(10);

                            _animationsButtonsList.DoLayoutList();

                            // The index is checked against the list count so a stale selection
                            // after a removal cannot index past the buttons.
                            if (transitionParameter.Buttons.Count > 0 && _animationsButtonsList.count > _animationsButtonsList.index && _animationsButtonsList.index != -1)
                            {
                                EditorGUILayout.LabelField(@"Menu Properties");

                                MenuButton menuButton = transitionParameter.Buttons[_animationsButtonsList.index];

                                if (menuButton != null)
                                {
                                    // The parameter's value type is passed along so the button is
                                    // drawn with fields matching that type.
                                    DrawMenuButton(menuButton, transitionParameter.ValueType);
                                }
                            }
                        }
                    }
                }

                if (EditorGUI.EndChangeCheck())
                {
                    _configObject.ApplyModifiedProperties();
                }

                EditorGUILayout.EndVertical();
            }

            EditorGUILayout.EndVertical();
        }

        private void FillFallbackShaderOptions()
        {
            // Each call appends one entry per enum value to both lists without clearing them,
            // keeping labels and values aligned by index.
            foreach (FallbackShaderType fallbackShader in typeof(FallbackShaderType).GetEnumValues())
            {
                _fallbackShaderOptions.Add(fallbackShader.GetDisplayName());
                _fallbackShaderValueOptions.Add((int)fallbackShader);
            }
        }

        private void DrawGender()
        {
            BeginSection(@"Gender", 3);

            // The popup writes straight to the config, with no separate undo record in this
            // method.
            BundleConfig.Gender = (AvatarGenderType)EditorGUILayout.EnumPopup("Gender", BundleConfig.Gender);

            EndSection();
        }

        /// <summary>
        /// Returns -1 when there is no test mesh, no shared mesh, or an empty name; otherwise
        /// Mesh.GetBlendShapeIndex, which is also -1 for a name not on the mesh.
        /// </summary>
        private int FindEyeMovementTestBlendShapeIndex(string blendShapeName)
        {
            if (_eyeMovementTestMesh == null)
            {
                return -1;
            }

            if (_eyeMovementTestMesh.sharedMesh == null)
            {
                return -1;
            }

            if (string.IsNullOrEmpty(blendShapeName))
            {
                return -1;
            }

            return _eyeMovementTestMesh.sharedMesh.GetBlendShapeIndex(blendShapeName);
        }

        private void SaveEyeMovementTestBones(EyeMovementConfig eyeMovement)
        {
            // Only bone-based eye types record bones; blend-shape-only setups leave the bone
            // fields untouched.
            if (IsEyeMovementUseBones(eyeMovement) == false)
            {
                return;
            }

            // The same fallback as the capture helper: the assigned bone first, then the humanoid
            // eye bone.
            _eyeMovementTestBoneLeft = eyeMovement.EyeBoneLeft != null ? eyeMovement.EyeBoneLeft : GetBoneByType(HumanBodyBones.LeftEye);
            _eyeMovementTestBoneRight = eyeMovement.EyeBoneRight != null ? eyeMovement.EyeBoneRight : GetBoneByType(HumanBodyBones.RightEye);

            if (_eyeMovementTestBoneLeft != null)
            {
                _eyeMovementTestBoneLeftRotation = _eyeMovementTestBoneLeft.rotation;
            }

            if (_eyeMovementTestBoneRight != null)
            {
                _eyeMovementTestBoneRightRotation = _eyeMovementTestBoneRight.rotation;
            }
        }

        /// <summary>
        /// Saving a prefab during a test resets the test first, whatever prefab is being saved.
        /// </summary>
        private void OnPrefabSavingWhileTesting(GameObject prefab)
        {
            ResetEyeMovementTest();
        }

        /// <summary>
        /// Any play mode change resets the test; the state value is not checked.
        /// </summary>
        private void OnPlayModeChangedWhileTesting(PlayModeStateChange state)
        {
            ResetEyeMovementTest();
        }

        private void DrawEyeMovementSliders(SerializedProperty eyeMovementProperty)
        {
            // Properties are found by serialized field name, so renaming EyeMovType or _offsetUp
            // breaks these lookups.
            EditorGUILayout.PropertyField(eyeMovementProperty.FindPropertyRelative(@"EyeMovType"), new GUIContent(@"Eye Blink Controls", @"Avatar Bones - uses eye bone transforms for eye blink control. Headtracking - use headtracking behavior for eye blink control. BlendShape - uses eye blendshapes for eye blink control. Parameter - uses eye parameter(integer type) for eye blink control"));
            // The offset is limited to -10 to 10; positive values look up and negative values look
            // down.
            EditorGUILayout.Slider(eyeMovementProperty.FindPropertyRelative(@"_offsetUp"), -10, 10, new GUIContent(@"Eye Look Up/Down", @"+ Up, - Down"));
        }
    }
}
