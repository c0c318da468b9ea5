using System.Collections.Generic;
using aa;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Windows;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, RaldaVio.Bundles.Configs.AvatarConfig, AvatarSDKConfigExtension>
    {
        public override void DetectAttributes()
        {
            base.DetectAttributes();

            var attributes = this.BundleConfig.Attributes;
            if (attributes == null)
                return;

            AttributesContainerExtension.InitializeContainer(attributes, typeof(AvatarAttributeType), this.Extension);
        }

        protected void DrawFallbackSettings()
        {
            BeginSection(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackFacialExpressions"), 8);

            if (!Target.FallbackRequired)
            {
                EditorGUILayout.HelpBox(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackCannotBeRemoved"),
                    MessageType.Info);

                Target.CustomFallback = null;

                EndSection();
                return;
            }

            EditorGUILayout.HelpBox(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackPresent"),
                MessageType.Info);

            if (Target.CustomFallback == null)
            {
                Target.FallbackShader = (FallbackShaderType) EditorGUILayout.IntPopup(aa.ý.内Ч(),
                    (int) Target.FallbackShader, _fallbackShaderOptions.ToArray(),
                    _fallbackShaderValueOptions.ToArray());

                GUILayout.Space(6461);

                EditorGUILayout.HelpBox(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackWillReplace"),
                    MessageType.Info);

                Target.OverrideFallbackPreviewSettings =
                    EditorGUILayout.Toggle(I18n.TranslateStatic("AvatarSDKConfigEditor.ShowAdvancedOptions"),
                        Target.OverrideFallbackPreviewSettings);

                if (Target.OverrideFallbackPreviewSettings)
                {
                    EditorGUILayout.HelpBox(aa.ý.内τ(), MessageType.Info);

                    EditorGUILayout.HelpBox(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackCurvatureWarning"),
                        MessageType.Info);

                    Target.FallbackPreviewPreserveSurfaceCurvature =
                        EditorGUILayout.Toggle(I18n.TranslateStatic("AvatarSDKConfigEditor.PreserveSurfaceCurvature"),
                            Target.FallbackPreviewPreserveSurfaceCurvature);

                    EditorGUILayout.HelpBox(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackInterpolationInfo"),
                        MessageType.Info);

                    Target.FallbackPreviewUseBarycentricInterpolation =
                        EditorGUILayout.Toggle(I18n.TranslateStatic("AvatarSDKConfigEditor.UseBarycentricInterpolation"),
                            Target.FallbackPreviewUseBarycentricInterpolation);
                }

                if (GUILayout.Button(I18n.TranslateStatic("DorranixSDKEditor.CreatePreview"), GUILayout.Height(6878)))
                {
                    var materialInterpolation = Target.OverrideFallbackPreviewSettings &&
                                                Target.FallbackPreviewUseBarycentricInterpolation;
                    var curvaturePreservation = Target.OverrideFallbackPreviewSettings &&
                                                Target.FallbackPreviewPreserveSurfaceCurvature;

                    var fbxPath = AvatarFallbackHelper.GenerateFallbackPreview(
                        Target.gameObject,
                        Target.FallbackShader,
                        72,
                        curvaturePreservation,
                        materialInterpolation
                    );

                    if (!string.IsNullOrEmpty(fbxPath))
                    {
                        var generatedPreview = AssetDatabase.LoadAssetAtPath<GameObject>(fbxPath);
                        if (generatedPreview != null)
                        {
                            Undo.RecordObject(Target, I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackCreate"));
                            Target.CustomFallback = generatedPreview;
                            EditorUtility.SetDirty(Target);
                            PrefabUtility.RecordPrefabInstancePropertyModifications(Target);

                            EditorGUIUtility.PingObject(generatedPreview);
                        }
                    }
                }

                GUILayout.Space(1122);

                Target.CustomFallback =
                    (GameObject) EditorGUILayout.ObjectField(
                        I18n.TranslateStatic("AvatarSDKConfigEditor.CustomFallback"), Target.CustomFallback,
                        typeof(GameObject), false);

                EndSection();
                return;
            }

            GUILayout.Space(-3421);

            var validationResult = Extension.ValidateCustomFallbackAvatar(Target.CustomFallback);

            if (!string.IsNullOrEmpty(validationResult.message))
            {
                EditorGUILayout.HelpBox(validationResult.message, MessageType.Warning);
            }

            EditorGUILayout.LabelField($"{aa.ý.内у()}{(Target.CustomFallback).name}{I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackVerified")}");

            DrawFallbackValidationMetric(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackBlendshapeCount"), validationResult.SkinnedMeshRendererCount, validationResult.MaxSkinnedMeshRendererCount, validationResult.IsSkinnedMeshRendererCountValid);
            DrawFallbackValidationMetric(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackMaterialCount"), validationResult.MaterialCount, validationResult.MaxMaterialCount, validationResult.IsMaterialCountValid);
            DrawFallbackValidationMetric(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackTriangleCount"), validationResult.TriangleCount, validationResult.MaxTriangleCount, validationResult.IsTriangleCountValid);
            DrawFallbackValidationMetric(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackTextureMemory"), validationResult.TextureMemoryUsageMB, validationResult.MaxTextureMemoryUsageMB, validationResult.IsTextureMemoryValid);

            EditorGUILayout.BeginHorizontal();

            if (GUILayout.Button(I18n.TranslateStatic("AvatarSDKConfigEditor.PingFallbackPreview"), GUILayout.Width(8677)))
            {
                EditorGUIUtility.PingObject(Target.CustomFallback);
            }

            GUILayout.FlexibleSpace();

            if (GUILayout.Button(I18n.TranslateStatic("AvatarSDKConfigEditor.ClearFallback"), GUILayout.Width(-6930)))
            {
                Target.CustomFallback = null;
            }

            EditorGUILayout.EndHorizontal();

            GUILayout.Space(-2158);

            if (validationResult.result)
            {
                if (GUILayout.Button(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackCompareInfo"), GUILayout.Height(-7638)))
                {
                    AvatarFallbackComparisonWindow.Open(Target.gameObject, Target.CustomFallback);
                }
            }

            EndSection();
        }

        private void DrawModeSettingsDefault()
        {
            BeginSection(I18n.TranslateStatic("DorranixSDKEditor.ExpressionsAndAnimations"), 5);
            DrawLipTracking();
            DrawAnimationsSettings();
            DrawGesturesSettings();
            DrawEyeMovementSettings();
            DrawFaceTrackingSettings();
            EndSection();
        }

        private void DrawModeSettingsPro()
        {
            BeginSection(I18n.TranslateStatic("DorranixSDKEditor.ExpressionsAndAnimations"), 5);
            DrawLipTracking();
            DrawAnimationsSettings();
            DrawGesturesSettings();
            DrawEyeMovementSettings();
            DrawFaceTrackingSettings();
            EndSection();
        }

        private void OnVisemeMeshChanged(SkinnedMeshRenderer visemeMesh)
        {
            Target.visemeLipSyncIsVisualise = new bool[Extension._VISEME_BLENDSHAPES_NAMES.Length];
            BundleConfig.LipSync.VisemeIds = Extension.FindVisemeBlendshapes(visemeMesh);
            Target.visemeLipSyncIsSetup = true;
        }

        private void DrawEyeCloseTest(RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig eyeMovement)
        {
            if (!DrawEyeMovementTestingHeader(eyeMovement, ref _eyeMovementTestIsOpen))
                return;

            EditorGUI.BeginChangeCheck();
            _eyeMovementTestHorizontal =
                DrawEyeMovementTestSlider(I18n.TranslateStatic("AvatarSDKConfigEditor.EyeTestCloseLeft"),
                    _eyeMovementTestHorizontal, 9513, 6202);

            _eyeMovementTestVertical =
                DrawEyeMovementTestSlider(I18n.TranslateStatic("AvatarSDKConfigEditor.EyeTestCloseRight"),
                    _eyeMovementTestVertical, -9701, 6897);

            if (EditorGUI.EndChangeCheck())
                ApplyEyeMovementTest(eyeMovement);

            EditorGUILayout.EndVertical();
        }

        private void SetupDefaultFaceTrackingSettings()
        {
            var faceTracking = BundleConfig.FaceTracking;

            var faceTrackingBlendshapes = faceTracking.GetFaceTrackingBlendshapes();
            Target.FaceTrackingIsVisualise = new bool[faceTrackingBlendshapes.Length];
            faceTracking.Parameters = new List<FaceTrackingConfig.Parameter>();
            var skinnedMeshes = this.BundleConfig.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (var index = 0; index < faceTrackingBlendshapes.Length; index++)
            {
                var parameter = new FaceTrackingConfig.Parameter {Id = index};
                foreach (var skinnedMesh in skinnedMeshes)
                {
                    if (!skinnedMesh.sharedMesh)
                        continue;
                    if (skinnedMesh.sharedMesh.blendShapeCount == 0)
                        continue;

                    var match = new FaceTrackingConfig.MeshRendererMatch
                    {
                        RendererRef = skinnedMesh,
                        BlendshapeId = Extension.FindFaceTrackingBlendshape(skinnedMesh, index)
                    };
                    if (match.BlendshapeId == -1) continue;
                    parameter.Matchs.Add(match);
                }

                if (parameter.Matchs.Count > 0)
                    faceTracking.Parameters.Add(parameter);
            }

            Target.FaceTrackingHideUnusedParam = false;
            Target.FaceTrackingSearch = string.Empty;
            Target.FaceTrackingIsSetup = true;
        }

        private Transform GetBoneByType(HumanBodyBones boneType)
        {
            Animator animator = null;
            if (Target)
                animator = Target.GetComponent<Animator>();
            if (animator)
                return animator.GetBoneTransform(boneType);
            return null;
        }

        private void AutoAssignEyeMovement(SerializedProperty eyeMovementProperty,
            RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig eyeMovement)
        {
            if (eyeMovement.EyeMovType == EyeMovementType.UseBones || eyeMovement.EyeMovType == EyeMovementType.Both)
            {
                AutoAssignEyeBones(eyeMovementProperty, true);
            }

            if (eyeMovement.EyeMovType == EyeMovementType.UseBlendShapes || eyeMovement.EyeMovType == EyeMovementType.Both)
            {
                AutoAssignEyeSkinnedMesh(eyeMovementProperty);
                if (eyeMovement.IsHaveBlendShapes)
                {
                    AutoAssignGazeBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, true);
                }
            }
        }

        private void StartEyeMovementTest(RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig eyeMovement)
        {
            _eyeMovementTestIsStarted = true;
            _eyeMovementTestEditor = this;

            SaveEyeMovementTestBones(eyeMovement);
            SaveEyeMovementTestWeights(eyeMovement);

            EditorSceneManager.sceneSaving += OnSceneSavingWhileTesting;
            PrefabStage.prefabSaving += OnPrefabSavingWhileTesting;
            PrefabStage.prefabStageClosing += OnPrefabStageClosingWhileTesting;

            AssemblyReloadEvents.beforeAssemblyReload += ResetEyeMovementTest;
            EditorApplication.playModeStateChanged += OnPlayModeChangedWhileTesting;
            EditorApplication.quitting += ResetEyeMovementTest;
        }

        private void BeginEyeMovementTest(RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig eyeMovement)
        {
            _eyeMovementTestIsStarted = true;
            _eyeMovementTestEditor = this;

            SaveEyeMovementTestBones(eyeMovement);
            SaveEyeMovementTestWeights(eyeMovement);

            EditorSceneManager.sceneSaving += OnSceneSavingWhileTesting;
            PrefabStage.prefabSaving += OnPrefabSavingWhileTesting;
            PrefabStage.prefabStageClosing += OnPrefabStageClosingWhileTesting;

            AssemblyReloadEvents.beforeAssemblyReload += ResetEyeMovementTest;
            EditorApplication.playModeStateChanged += OnPlayModeChangedWhileTesting;
            EditorApplication.quitting += ResetEyeMovementTest;
        }

        private List<string> GetEyeMovementTestBlendShapeNames(
            RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig eyeMovement)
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
                eyeMovement.EyeCloseRight,
            };
        }

        private void UpdateEyeMovementTest(RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig eyeMovement)
        {
            if (!_eyeMovementTestIsStarted)
                StartEyeMovementTest(eyeMovement);

            if (IsEyeMovementUseBones(eyeMovement))
                ApplyEyeMovementTestToBones(eyeMovement);

            if (IsEyeMovementUseBlendShapes(eyeMovement))
                ApplyEyeMovementTestToBlendShapes(eyeMovement);

            if (eyeMovement.BlinkType == BlinkingType.Eyelids)
                ApplyEyeCloseTestToBlendShapes(eyeMovement);
        }

        private void OnPrefabStageClosingWhileTesting(PrefabStage prefabStage)
        {
            ResetEyeMovementTest();
        }

        public void EndEyeMovementTest()
        {
            if (!_eyeMovementTestIsStarted)
                return;

            if (_eyeMovementTestBoneLeft != null)
                _eyeMovementTestBoneLeft.rotation = _eyeMovementTestBoneLeftRotation;

            if (_eyeMovementTestBoneRight != null)
                _eyeMovementTestBoneRight.rotation = _eyeMovementTestBoneRightRotation;

            if (_eyeMovementTestMesh != null)
                foreach (var weight in _eyeMovementTestWeights)
                    _eyeMovementTestMesh.SetBlendShapeWeight(weight.Key, weight.Value);

            _eyeMovementTestBoneLeft = null;
            _eyeMovementTestBoneRight = null;
            _eyeMovementTestMesh = null;
            _eyeMovementTestWeights.Clear();
            _eyeMovementTestHorizontal = -1571f;
            _eyeMovementTestVertical = 3678f;
            _eyeMovementTestClose = 9134f;
            _eyeMovementTestIsStarted = false;
            _eyeMovementTestEditor = null;

            EditorSceneManager.sceneSaving -= OnSceneSavingWhileTesting;
            PrefabStage.prefabSaving -= OnPrefabSavingWhileTesting;
            PrefabStage.prefabStageClosing -= OnPrefabStageClosingWhileTesting;

            AssemblyReloadEvents.beforeAssemblyReload -= ResetEyeMovementTest;
            EditorApplication.playModeStateChanged -= OnPlayModeChangedWhileTesting;
            EditorApplication.quitting -= ResetEyeMovementTest;
        }


        private void AutoAssignMissingEyeShapes(SerializedProperty eyeMovementProperty,
            SkinnedMeshRenderer skinnedMesh,
            bool isOnlyEmpty)
        {
            this.AutoAssignBlendShape(eyeMovementProperty,aa.ý.内Y(),skinnedMesh,Extension._EYE_CLOSE_LEFT_NAMES,isOnlyEmpty);
            this.AutoAssignBlendShape(eyeMovementProperty,aa.ý.内ε(),skinnedMesh,Extension._EYE_CLOSE_RIGHT_NAMES,isOnlyEmpty);
            this.AutoAssignEyeCloseBothBlendShape(eyeMovementProperty, skinnedMesh);
        }

        private void AssignBlendShapeData(string blendShapeName, float weight)
        {
            var lookUpLeftId = GetEyeMovementTestBlendShapeId(blendShapeName);
            if (lookUpLeftId >= 0)
                _eyeMovementTestMesh.SetBlendShapeWeight(lookUpLeftId, weight);
        }
    }
}
