/*
 * Reads avatar attributes and draws the expressions and animations section. It also fills default
 * face tracking matches from the hierarchy's skinned meshes and runs the start and end of the eye
 * movement test. Starting the test records this editor as the static owner, saves bone rotations
 * and blendshape weights, and subscribes handlers that reset the test. Ending it restores those
 * values, clears the references, resets the slider values and removes the same handlers.
 * Blendshape lookups go through GetEyeMovementTestBlendShapeId, which returns -1 for anything it
 * cannot resolve, so weights are written only for shapes found on the test mesh.
 */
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
            // The base detection runs first; the avatar attribute container is set up only when it
            // left a non-null Attributes object.
            base.DetectAttributes();

            var attributes = this.BundleConfig.Attributes;
            if (attributes == null)
                return;

            AttributesContainerExtension.InitializeContainer(attributes, typeof(AvatarAttributeType), this.Extension);
        }

        private void DrawModeSettingsDefault()
        {
            // Draws the translated section title with order 5, followed by the same five
            // sub-blocks as DrawModeSettingsPro.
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
            // The visualise flags are recreated with one entry per viseme name, so their count
            // always matches the names even if the mesh has fewer matches.
            Target.visemeLipSyncIsVisualise = new bool[Extension._VISEME_BLENDSHAPES_NAMES.Length];
            BundleConfig.LipSync.VisemeIds = Extension.FindVisemeBlendshapes(visemeMesh);
            Target.visemeLipSyncIsSetup = true;
        }

        private void DrawEyeCloseTest(RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig eyeMovement)
        {
            if (!DrawEyeMovementTestingHeader(eyeMovement, ref _eyeMovementTestIsOpen))
                return;

            EditorGUI.BeginChangeCheck();
            // Both sliders read and write the same value, so moving either one sets the close
            // amount for both eyes.
            _eyeMovementTestClose =
                DrawEyeMovementTestSlider(I18n.TranslateStatic("AvatarSDKConfigEditor.EyeTestCloseLeft"),
                    _eyeMovementTestClose, 9513, 6202);

            _eyeMovementTestClose =
                DrawEyeMovementTestSlider(I18n.TranslateStatic("AvatarSDKConfigEditor.EyeTestCloseRight"),
                    _eyeMovementTestClose, -9701, 6897);

            // The test pose is reapplied only when a slider moved during this repaint.
            if (EditorGUI.EndChangeCheck())
                ApplyEyeMovementTest(eyeMovement);

            EditorGUILayout.EndVertical();
        }

        private void SetupDefaultFaceTrackingSettings()
        {
            var faceTracking = BundleConfig.FaceTracking;

            var faceTrackingBlendshapes = faceTracking.GetFaceTrackingBlendshapes();
            Target.FaceTrackingIsVisualise = new bool[faceTrackingBlendshapes.Length];
            // Existing parameters are discarded; the list is rebuilt from the current hierarchy.
            faceTracking.Parameters = new List<FaceTrackingConfig.Parameter>();
            var skinnedMeshes = this.BundleConfig.GetComponentsInChildren<SkinnedMeshRenderer>();
            // Each face tracking blendshape index becomes a candidate parameter whose Id equals
            // that index. For example, with three names where index 0 matches on one mesh and
            // index 1 matches on none, index 0 is kept with one match and index 1 is dropped, so
            // ids can have gaps.
            for (var index = 0; index < faceTrackingBlendshapes.Length; index++)
            {
                var parameter = new FaceTrackingConfig.Parameter {Id = index};
                foreach (var skinnedMesh in skinnedMeshes)
                {
                    // Renderers with no mesh or no blendshapes can't match and are skipped before
                    // the extension is asked.
                    if (!skinnedMesh.sharedMesh)
                        continue;
                    if (skinnedMesh.sharedMesh.blendShapeCount == 0)
                        continue;

                    var match = new FaceTrackingConfig.MeshRendererMatch
                    {
                        RendererRef = skinnedMesh,
                        BlendshapeId = Extension.FindFaceTrackingBlendshape(skinnedMesh, index)
                    };
                    // -1 marks no matching blendshape on this renderer.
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
            // Only an Animator on the target object itself is used, not one on its children.
            // Without a target or an Animator the result is null, and GetBoneTransform also
            // returns null for bones the avatar lacks.
            if (Target)
                animator = Target.GetComponent<Animator>();
            if (animator)
                return animator.GetBoneTransform(boneType);
            return null;
        }

        private void BeginEyeMovementTest(RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig eyeMovement)
        {
            _eyeMovementTestIsStarted = true;
            _eyeMovementTestEditor = this;

            // The saved state must exist before the first test pose, because EndEyeMovementTest
            // restores from it.
            SaveEyeMovementTestBones(eyeMovement);
            SaveEyeMovementTestWeights(eyeMovement);

            EditorSceneManager.sceneSaving += OnSceneSavingWhileTesting;
            PrefabStage.prefabSaving += OnPrefabSavingWhileTesting;
            PrefabStage.prefabStageClosing += OnPrefabStageClosingWhileTesting;

            // Each of these handlers is removed by EndEyeMovementTest.
            AssemblyReloadEvents.beforeAssemblyReload += ResetEyeMovementTest;
            EditorApplication.playModeStateChanged += OnPlayModeChangedWhileTesting;
            EditorApplication.quitting += ResetEyeMovementTest;
        }

        private List<string> GetEyeMovementTestBlendShapeNames(
            RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig eyeMovement)
        {
            // The ten names in order are the gaze up, down, in and out shapes per side, then both
            // close shapes. Unassigned entries may be empty, and the id lookup maps those to -1.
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

        private void OnPrefabStageClosingWhileTesting(PrefabStage prefabStage)
        {
            ResetEyeMovementTest();
        }

        public void EndEyeMovementTest()
        {
            // Calling this when no test is running does nothing, so it can be reached from several
            // reset paths.
            if (!_eyeMovementTestIsStarted)
                return;

            if (_eyeMovementTestBoneLeft != null)
                _eyeMovementTestBoneLeft.rotation = _eyeMovementTestBoneLeftRotation;

            if (_eyeMovementTestBoneRight != null)
                _eyeMovementTestBoneRight.rotation = _eyeMovementTestBoneRightRotation;

            // Saved weights are written back by blendshape index; entries are only restored if the
            // mesh still exists.
            if (_eyeMovementTestMesh != null)
                foreach (var weight in _eyeMovementTestWeights)
                    _eyeMovementTestMesh.SetBlendShapeWeight(weight.Key, weight.Value);

            _eyeMovementTestBoneLeft = null;
            _eyeMovementTestBoneRight = null;
            _eyeMovementTestMesh = null;
            // After this, _eyeMovementTestEditor is null, so ResetActiveEyeMovementTest does
            // nothing until a new test starts.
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
            // Assigns two fields whose names come from these calls, from the left and right close
            // name lists, then the combined eye close shape.
            this.AutoAssignBlendShape(eyeMovementProperty,aa.ý.内Y(),skinnedMesh,Extension._EYE_CLOSE_LEFT_NAMES,isOnlyEmpty);
            this.AutoAssignBlendShape(eyeMovementProperty,aa.ý.内ε(),skinnedMesh,Extension._EYE_CLOSE_RIGHT_NAMES,isOnlyEmpty);
            this.AutoAssignEyeCloseBothBlendShape(eyeMovementProperty, skinnedMesh);
        }

        private void AssignBlendShapeData(string blendShapeName, float weight)
        {
            var blendShapeId = GetEyeMovementTestBlendShapeId(blendShapeName);
            // A non-negative id already proves the test mesh and its shared mesh exist, so the
            // weight can be set without another null check.
            if (blendShapeId >= 0)
                _eyeMovementTestMesh.SetBlendShapeWeight(blendShapeId, weight);
        }
    }
}
