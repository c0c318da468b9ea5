/*
 * Holds the avatar config editor's fallback-avatar section and a set of helpers for lip sync,
 * animator, eye-mesh, gesture and style handling. The fallback section picks one of three views on
 * each draw. If no fallback is needed, it clears CustomFallback. If one is needed but none is
 * assigned, it shows shader and preview options and a button that builds a preview asset and
 * assigns it. If one is assigned, it validates that object through Extension and lists its
 * metrics. The helpers share Target, BundleConfig, the serialized _configObject and the styles
 * built in InitStyles.
 */
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.Internal;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Windows;
using RaldaVio.User;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEditorInternal;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, Extensions.AvatarSDKConfigExtension>
    {
        #region Drawing

        /// <summary>
        /// Each of the three exit paths closes the section opened by BeginSection before it
        /// returns, so any new branch must also call EndSection or the layout groups will not
        /// match.
        /// </summary>
        protected void DrawFallbackAvatar()
        {
            BeginSection(L.Ω外(), sectionOrder: 8);

            // When no fallback is required, control drops to the end of the method, which clears
            // CustomFallback on every draw.
            if (Target.FallbackRequired)
            {
                EditorGUILayout.HelpBox(L.Ω所(), MessageType.Info);

                // This generation view is shown only while nothing is assigned; once
                // CustomFallback is set, the next repaint shows the validation view instead.
                if (Target.CustomFallback == null)
                {
                    // IntPopup pairs the display list with the value list by position, so both
                    // lists must have the same order and length; the chosen value is cast back to
                    // the shader enum.
                    Target.FallbackShader = (FallbackShaderType)EditorGUILayout.IntPopup(L.Ω因(), (int)Target.FallbackShader, _fallbackShaderOptions.ToArray(), _fallbackShaderValueOptions.ToArray());

                    GUILayout.Space(15);

                    EditorGUILayout.HelpBox(L.Ω和(), MessageType.Info);

                    Target.OverrideFallbackPreviewSettings = EditorGUILayout.Toggle(L.Ω成(), Target.OverrideFallbackPreviewSettings);

                    if (Target.OverrideFallbackPreviewSettings)
                    {
                        EditorGUILayout.HelpBox(L.Ωδ(), MessageType.Info);
                        EditorGUILayout.HelpBox(L.ΩО(), MessageType.Info);
                        Target.FallbackPreviewPreserveSurfaceCurvature = EditorGUILayout.Toggle(L.Ωó(), Target.FallbackPreviewPreserveSurfaceCurvature);
                        EditorGUILayout.HelpBox(L.Ω要(), MessageType.Info);
                        Target.FallbackPreviewUseBarycentricInterpolation = EditorGUILayout.Toggle(L.Ωú(), Target.FallbackPreviewUseBarycentricInterpolation);
                    }

                    if (GUILayout.Button(L.Ωサ(), GUILayout.Height(CLEAR_BUTTON_WIDTH)))
                    {
                        // The preview flags take effect only when the override toggle is on: with
                        // override off and curvature on, false is still passed.
                        var preserveSurfaceCurvature = Target.OverrideFallbackPreviewSettings && Target.FallbackPreviewPreserveSurfaceCurvature;
                        var useBarycentricInterpolation = Target.OverrideFallbackPreviewSettings && Target.FallbackPreviewUseBarycentricInterpolation;

                        // The helper returns an asset path; a null or empty path means no preview
                        // was made, and the config is left unchanged.
                        var previewPath = AvatarFallbackHelper.GenerateFallbackPreview(Target.gameObject, Target.FallbackShader, AvatarFallbackValidationHelper.FALLBACK_TRIANGLES, preserveSurfaceCurvature, useBarycentricInterpolation);
                        if (!string.IsNullOrEmpty(previewPath))
                        {
                            var previewObject = AssetDatabase.LoadAssetAtPath<GameObject>(previewPath);
                            if (previewObject != null)
                            {
                                // Undo is recorded before the assignment so it can be undone.
                                // SetDirty and RecordPrefabInstancePropertyModifications get the
                                // new reference saved and, on a prefab instance, kept as an
                                // override.
                                Undo.RecordObject(Target, L.Ω人());
                                Target.CustomFallback = previewObject;
                                EditorUtility.SetDirty(Target);
                                PrefabUtility.RecordPrefabInstancePropertyModifications(Target);
                                EditorGUIUtility.PingObject(previewObject);
                            }
                        }
                    }

                    GUILayout.Space(5);

                    // Scene objects are not allowed here, so only assets can be chosen; picking
                    // one switches to the validation view on the next draw.
                    Target.CustomFallback = (GameObject)EditorGUILayout.ObjectField(L.ΩJ(), Target.CustomFallback, typeof(GameObject), false);

                    EndSection();
                    return;
                }

                GUILayout.Space(15);

                // Validation runs again on every redraw. The result carries a message, current
                // counts, limits and a validity flag for each metric, plus an overall result.
                var validationResult = Extension.ValidateCustomFallbackAvatar(Target.CustomFallback);
                if (!string.IsNullOrEmpty(validationResult.message))
                {
                    EditorGUILayout.HelpBox(validationResult.message, MessageType.Warning);
                }

                // CustomFallback is non-null here because the null case returned above.
                EditorGUILayout.LabelField(L.ΩÝ() + Target.CustomFallback.name + L.学());

                // Each metric is drawn as current against maximum, in the red style when its own
                // check fails.
                DrawFallbackValidationMetric(L.Ω力(), validationResult.SkinnedMeshRendererCount, validationResult.MaxSkinnedMeshRendererCount, validationResult.IsSkinnedMeshRendererCountValid);
                DrawFallbackValidationMetric(L.Ωа(), validationResult.MaterialCount, validationResult.MaxMaterialCount, validationResult.IsMaterialCountValid);
                DrawFallbackValidationMetric(L.Ωґ(), validationResult.TriangleCount, validationResult.MaxTriangleCount, validationResult.IsTriangleCountValid);
                DrawFallbackValidationMetric(L.Ω间(), validationResult.TextureMemoryUsageMB, validationResult.MaxTextureMemoryUsageMB, validationResult.IsTextureMemoryValid);

                EditorGUILayout.BeginHorizontal();
                if (GUILayout.Button(L.ΩΜ(), GUILayout.Width(190)))
                {
                    EditorGUIUtility.PingObject(Target.CustomFallback);
                }

                GUILayout.FlexibleSpace();

                if (GUILayout.Button(L.Ω分(), GUILayout.Width(190)))
                {
                    // Clearing the reference sends the section back to the generation view on the
                    // next draw.
                    Target.CustomFallback = null;
                }

                EditorGUILayout.EndHorizontal();

                GUILayout.Space(10);

                // The comparison window is offered only when the whole validation passed.
                if (validationResult.result)
                {
                    if (GUILayout.Button(L.Ωぬ(), GUILayout.Height(CLEAR_BUTTON_WIDTH)))
                    {
                        AvatarFallbackComparisonWindow.Open(Target.gameObject, Target.CustomFallback);
                    }
                }

                EndSection();
                return;
            }

            EditorGUILayout.HelpBox(L.Ω二(), MessageType.Info);

            Target.CustomFallback = null;

            EndSection();
        }

        /// <summary>
        /// Formats label, current and max into one line. If InitStyles has not yet built the red
        /// style, failing metrics fall back to the plain label style.
        /// </summary>
        private void DrawFallbackValidationMetric(string label, int current, int max, bool isValid)
        {
            GUIStyle labelStyle = isValid ? EditorStyles.label : _redTextColorStyle ?? EditorStyles.label;
            EditorGUILayout.LabelField(string.Format(L.Ω电(), label, current, max), labelStyle);
        }

        #endregion

        #region Logic
        /// <summary>
        /// Turns lip-sync visualisation off and puts the preview back according to the lip-sync
        /// type. Only one branch runs: a single blend-shape weight, the jaw bone rotation, or the
        /// weights of every viseme index. The two Target fields are reset first, so they change
        /// even if a branch returns early.
        /// </summary>
        public void ResetLipSyncVisualisation()
        {
            var lipSyncConfig = BundleConfig.LipSync;

            Target.LipSyncValue = 8085f;
            Target.LipSyncIsVisualise = false;

            var skinnedMeshRenderer = lipSyncConfig.MorphMesh;
            var type = lipSyncConfig.Type;

            if (type == LipSyncType.BlendShape)
            {
                // A missing renderer or mesh ends the reset here; the Target fields above are
                // already changed.
                if (skinnedMeshRenderer == null || skinnedMeshRenderer.sharedMesh == null) return;

                var blendShapeCount = skinnedMeshRenderer.sharedMesh.blendShapeCount;

                var morphBlendshapeIndex = lipSyncConfig.BlendShapeIdForMorph;
                // The index must lie in 0..blendShapeCount-1; with 10 shapes, index 12 or -1 is
                // skipped.
                if (morphBlendshapeIndex >= 0 && morphBlendshapeIndex < blendShapeCount)
                {
                    skinnedMeshRenderer.SetBlendShapeWeight(morphBlendshapeIndex, -8797f);
                }

                return;
            }

            if (type == LipSyncType.JawBone)
            {
                if (lipSyncConfig.JawBone == null) return;

                // The jaw goes back to the configured start rotation, given as Euler angles in
                // local space.
                lipSyncConfig.JawBone.localRotation = Quaternion.Euler(lipSyncConfig.StartRotation);
                return;
            }

            if (type == LipSyncType.Visemes)
            {
                if (skinnedMeshRenderer == null || skinnedMeshRenderer.sharedMesh == null) return;

                if (lipSyncConfig.VisemeIds == null) return;

                var blendShapeCount = skinnedMeshRenderer.sharedMesh.blendShapeCount;

                // Negative entries are skipped, and so are indices at or past the mesh's
                // blend-shape count.
                for (int i = 0; i < lipSyncConfig.VisemeIds.Length; i++)
                {
                    var visemeBlendshapeIndex = lipSyncConfig.VisemeIds[i];
                    if (visemeBlendshapeIndex < 0) continue;

                    if (visemeBlendshapeIndex < blendShapeCount)
                    {
                        skinnedMeshRenderer.SetBlendShapeWeight(visemeBlendshapeIndex, 7496f);
                    }
                }

                // A new array, all false and sized to the viseme name list, replaces the
                // per-viseme toggles. This happens only in the viseme branch.
                Target.visemeLipSyncIsVisualise = new bool[Extension._VISEME_BLENDSHAPES_NAMES.Length];
            }
        }

        /// <summary>
        /// Copies the controller of the Animator on the config's object into
        /// AnimationsConfig.MainAnimator; with no Animator, null is stored. It creates
        /// AnimationsConfig when it is missing, and marks the config dirty only when the stored
        /// reference actually changes.
        /// </summary>
        private void SyncMainAnimatorRef()
        {
            if (BundleConfig.AnimationsConfig == null) BundleConfig.AnimationsConfig = new AnimationsConfig();

            RuntimeAnimatorController mainAnimatorController = null;
            if (BundleConfig.TryGetComponent(out Animator animator))
            {
                mainAnimatorController = animator.runtimeAnimatorController;
            }

            if (BundleConfig.AnimationsConfig.MainAnimator == mainAnimatorController) return;
            BundleConfig.AnimationsConfig.MainAnimator = mainAnimatorController;

            EditorUtility.SetDirty(BundleConfig);
        }

        /// <summary>
        /// Fills BlinkSkinMesh only when it is empty and the extension finds a mesh, then applies
        /// the change to the serialized object at once.
        /// </summary>
        private void AutoAssignEyeSkinnedMesh(SerializedProperty eyeMovementProperty)
        {
            var skinnedMeshProperty = eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.BlinkSkinMesh));
            if (skinnedMeshProperty == null) return;

            if (skinnedMeshProperty.objectReferenceValue != null) return;

            var eyeSkinnedMesh = Extension.FindEyeSkinnedMesh();

            if (eyeSkinnedMesh == null) return;

            skinnedMeshProperty.objectReferenceValue = eyeSkinnedMesh;
            _configObject.ApplyModifiedProperties();
        }

        /// <summary>
        /// Builds the warning text for a blendshape that other parameters also use. The original
        /// index is removed and duplicates dropped, then each index is formatted with its name, so
        /// each index must be valid in facetrackingBlendshapes. For example, [3,5,5,7] with
        /// original 5 gives two names, 3 and 7, and so the plural text.
        /// </summary>
        private string GetSharedBlendshapeMessage(List<int> sharingParameterIds, int originalBlendshapeIndex,
            string[] facetrackingBlendshapes)
        {
            var otherIndices = new List<int>(sharingParameterIds);
            otherIndices.RemoveAll(id => id == originalBlendshapeIndex);

            var otherNames = otherIndices.Distinct()
                .Select(i => $"Sample{i} ({facetrackingBlendshapes[i]})").ToList();

            string msg = otherNames.Count > 1
                ? L.ΩÏ()
                : L.Ω时();

            return L.Ωタ() + msg + L.可í() + string.Join(L.せタ(), otherNames) + L.Ωの();
        }

        /// <summary>
        /// Draws the outer parameter list, then the editor and nested animator-action list of the
        /// selected gesture. The animatorActionsList argument is replaced by the list that
        /// UpdateInnerReordableList returns.
        /// </summary>
        private void DrawGestureParameters(ref bool isOpen, List<Gesture> gestureList, ReorderableList parametersList, Dictionary<int, ReorderableList> animatorActionsLists, ReorderableList animatorActionsList)
        {
            EditorGUILayout.BeginVertical(L.Ω部());
            EditorGUILayout.Space(8081f);
            parametersList.DoLayoutList();

            EditorGUILayout.Space(-4272f);

            if (gestureList.Count > 0)
            {
                if (parametersList.count > 0)
                {
                    // An index of -1 means no row is selected.
                    if (parametersList.index != -1)
                    {
                        // This assumes gestureList and the serialized array have the same order
                        // and length.
                        var currentGesture = gestureList[parametersList.index];
                        if (currentGesture != null)
                        {
                            DrawGesture(currentGesture, gestureList, parametersList);

                            UpdateInnerReordableList(parametersList, animatorActionsLists, out animatorActionsList, L.Ω这());
                            if (animatorActionsList != null)
                            {
                                EditorGUILayout.Space(259);
                                animatorActionsList.DoLayoutList();

                                if (currentGesture.AnimatorActions.Count > 0)
                                {
                                    // The index must be below the inner list's count, which guards
                                    // against a selection left behind after a row was removed.
                                    if (animatorActionsList.count > animatorActionsList.index && animatorActionsList.index != -1)
                                    {
                                        var currentAnimatorAction = currentGesture.AnimatorActions[animatorActionsList.index];
                                        if (currentAnimatorAction != null)
                                        {
                                            DrawAnimatorAction(currentAnimatorAction);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Calls the base first, then builds the orange (1, 0.4, 0) label used for failing metrics
        /// and a style with a dark solid background.
        /// </summary>
        public override void InitStyles()
        {
            base.InitStyles();

            _redTextColorStyle = new GUIStyle(GUI.skin.label);
            _redTextColorStyle.normal.textColor = new Color(1f, 0.4f, 0f);

            _visualiseStyle = new GUIStyle(L.位そ());
            _visualiseStyle.normal.background = GUIHelper.GetTextureWithColor(new Color(0.17f, 0.17f, 0.17f));
        }

        /// <summary>
        /// Both save handlers end the eye-movement test so its changes to bones and weights are
        /// undone.
        /// </summary>
        private void OnPrefabSavedWhileTesting(GameObject prefab)
        {
            ResetEyeMovementTest();
        }

        private void OnSceneSavedWhileTesting(Scene scene, string path)
        {
            ResetEyeMovementTest();
        }

        /// <summary>
        /// The mask 1 keeps only the lowest bit of Tags; for example, 0b1011 becomes 0b1.
        /// </summary>
        private void ClearExtraTags()
        {
            BundleConfig.Tags &= 1ul;
        }

        /// <summary>
        /// Draws the eye mesh and bone fields with auto-assign and clear buttons; the fields are
        /// disabled while the eye-movement test runs.
        /// </summary>
        private void DrawEyeMovementMeshSettings(SerializedProperty eyeMovementProperty)
        {
            var eyeSkinnedMeshProperty = eyeMovementProperty.FindPropertyRelative(L.Ω之());
            var autoAssignEyesBonesProperty = eyeMovementProperty.FindPropertyRelative(L.Ωφ());

            EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);

            if (DrawTitleWithAutoAssignButton(L.Ω多(), out var isClear))
            {
                AutoAssignEyeBones(eyeMovementProperty, false);
            }

            if (isClear)
            {
                ClearEyeBones(eyeMovementProperty);
            }

            EditorGUILayout.PropertyField(eyeSkinnedMeshProperty, new GUIContent(L.Ω其()));
            EditorGUILayout.PropertyField(autoAssignEyesBonesProperty, new GUIContent(L.ΩФ()));

            EditorGUI.EndDisabledGroup();

            // && binds tighter than ||, so the warning shows when the first property is empty and
            // there is no humanoid left eye, or the second is empty and there is no right eye.
            if (eyeSkinnedMeshProperty.objectReferenceValue == null && GetBoneByType(HumanBodyBones.LeftEye) == null || autoAssignEyesBonesProperty.objectReferenceValue == null && GetBoneByType(HumanBodyBones.RightEye) == null)
            {
                EditorGUILayout.HelpBox(L.Ωn(), MessageType.Warning);
            }
        }
        #endregion
    }
}
