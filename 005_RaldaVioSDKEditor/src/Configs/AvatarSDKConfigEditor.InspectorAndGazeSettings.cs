/*
 * Draws the avatar inspector and its gaze section, fills eye settings automatically when the gaze
 * type changes, records blend shape weights for the gaze test, and puts lip sync and face tracking
 * previews back to their start values. DrawGUI runs the sections in a fixed order. The gaze
 * section writes the serialized type right away so that the C# EyeMovementConfig it branches on
 * holds the new value in the same frame. The two weight-caching methods fill
 * _eyeMovementTestWeights and _eyeMovementTestMesh, which the gaze test reads, while the reset
 * methods write weights and rotations straight onto scene objects.
 */
using RaldaVio.Bundles.Avatars;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using System;
using System.Linq;
using UnityEditor;
using UnityEngine;
using static RaldaVio.Bundles.Configs.Avatar.FaceTrackingConfig;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {
        /// <summary>
        /// Each section is drawn in call order, so that order is the inspector layout from top to
        /// bottom.
        /// </summary>
        override public void DrawGUI()
        {
            bool isPictureChanged = false;

            DrawTitlePicture();
            DrawCommonInfosSection(ref Target.AssetName, ref Target.AssetDescription);

            DrawPreviewPictureSection(ref Target.PreviewTexture, ref LastPreviewImage, ref isPictureChanged);
            // The preview section raises isPictureChanged through its ref argument, and only then
            // is a new picture captured into Target.PreviewTexture.
            if (isPictureChanged) CapturePreviewPictureWithTempCamera(ref Target.PreviewTexture);

            DrawGender();
            DrawCameraPosition();

            DrawAdvanceTab();
            DrawAttributes();
            DrawTags();
            DrawFallbackAvatar();

            DisplayBounds();

            DrawLastBuildSize();
            DrawBuildAndUploadButton();

            // CheckAvatar runs only when the GUI changed and the component was inactive on the
            // previous draw but is active now. LastActiveState is updated on every draw, so the
            // check runs once per activation.
            if (GUI.changed) { if (!LastActiveState && Target.isActiveAndEnabled) CheckAvatar(); }

            LastActiveState = Target.isActiveAndEnabled;
        }

        /// <summary>
        /// Clears only the two eye-close fields through ClearBlendShape. The gaze direction fields
        /// are left as they are.
        /// </summary>
        private void ClearAllFacialBlendShapes(SerializedProperty eyeMovementProperty)
        {
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeCloseLeft));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeCloseRight));
        }

        /// <summary>
        /// Places a 1-pixel line where the thumb centre would sit for markValue. Example: track
        /// x=10, width=110, thumb=10 gives usableWidth=100; a value a quarter of the way through
        /// the range gives markX=10+5+25=40. InverseLerp clamps, so values outside the range pin
        /// the mark to an end, and Max keeps usableWidth at zero when the track is narrower than
        /// the thumb.
        /// </summary>
        private void DrawSliderMark(Rect trackRect, float markValue, float minValue, float maxValue)
        {
            var thumbWidth = GUI.skin.horizontalSliderThumb.fixedWidth;
            var usableWidth = Mathf.Max(trackRect.width - thumbWidth, 0f);

            var markX = trackRect.x + thumbWidth * 0.5f + usableWidth * Mathf.InverseLerp(
                minValue,
                maxValue,
                markValue);

            EditorGUI.DrawRect(
                new Rect(markX - 0.5f, trackRect.y, 1f, trackRect.height),
                _sliderMarkColor);
        }

        /// <summary>
        /// BonesAndBlendShapes matches both branches, so it gets bones, a mesh and blend shapes.
        /// The blend shape fill passes true, which in AutoAssignBlendShape fills only empty fields.
        /// </summary>
        private void AutoAssignGazeSettings(SerializedProperty eyeMovementProperty, EyeMovementConfig eyeMovement)
        {
            if ((eyeMovement.EyeMovType == EyeMovementType.BonesAndBlendShapes || eyeMovement.EyeMovType == EyeMovementType.Bones))
                AutoAssignEyeBones(eyeMovementProperty, true);

            if ((eyeMovement.EyeMovType == EyeMovementType.BonesAndBlendShapes || eyeMovement.EyeMovType == EyeMovementType.BlendShapes))
            {
                AutoAssignEyeSkinnedMesh(eyeMovementProperty);

                if (eyeMovement.IsHaveBlendShapes)
                    AutoAssignGazeBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, true);
            }
        }

        private void DrawGazeSettings(SerializedProperty eyeMovementProperty)
        {
            EyeMovementConfig eyeMovement = BundleConfig.EyeMovement;

            EUI.BeginBox(true);
            EditorGUILayout.LabelField(ELocale.AvatarSdk_Gaze_Title.Get(), EditorStyles.boldLabel);
            GUILayout.Space(5);

            // The change check covers only the type field, so edits to other gaze fields never
            // trigger the reset or the auto-assign below.
            EditorGUI.BeginChangeCheck();
            {
                EditorGUILayout.PropertyField(eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeMovType)), new GUIContent(ELocale.AvatarSdk_Gaze_Type.Get()));
            }
            bool movementTypeValueChanged = EditorGUI.EndChangeCheck();

            // force save value
            _configObject.ApplyModifiedProperties();

            // reset test value on change movement type
            if (movementTypeValueChanged) ResetEyeMovementTest();

            // Runs only in the frame the type changed, after the test is reset. eyeMovement
            // already holds the new type because the modified properties were applied just above.
            if (movementTypeValueChanged) AutoAssignGazeSettings(eyeMovementProperty, eyeMovement);

            // Common settings appear for every type except None.
            if (eyeMovement.EyeMovType != EyeMovementType.None) DrawGazeCommonSettings(eyeMovementProperty);

            switch (eyeMovement.EyeMovType)
            {
                case EyeMovementType.Bones:
                    GUILayout.Space(5);
                    DrawEyeBonesSettings(eyeMovementProperty);
                    GUILayout.Space(5);
                    DrawGazeAnglesSettings(eyeMovementProperty);
                    DrawGazeTesting(eyeMovement);
                    break;

                case EyeMovementType.BonesAndBlendShapes:
                    GUILayout.Space(5);
                    DrawEyeBonesSettings(eyeMovementProperty);
                    GUILayout.Space(5);
                    // When the blend shape section returns false, the angle, range and test
                    // sections are skipped. The switch still falls through to EndBox, so the
                    // layout stays balanced.
                    if (!DrawGazeBlendShapesSettings(eyeMovementProperty, eyeMovement)) break;
                    GUILayout.Space(5);
                    DrawGazeAnglesSettings(eyeMovementProperty);
                    GUILayout.Space(5);
                    DrawGazeRangeSettings(eyeMovementProperty);
                    DrawGazeTesting(eyeMovement);
                    break;

                // Pure blend shape gaze has range settings but no angle settings, the reverse of
                // Bones.
                case EyeMovementType.BlendShapes:
                    GUILayout.Space(5);
                    if (!DrawGazeBlendShapesSettings(eyeMovementProperty, eyeMovement)) break;
                    GUILayout.Space(5);
                    DrawGazeRangeSettings(eyeMovementProperty);
                    DrawGazeTesting(eyeMovement);
                    break;

                case EyeMovementType.None: break;
            }
            EUI.EndBox();
        }

        /// <summary>
        /// Clears the cache and, if the eye mesh has blend shapes, stores the current weight of
        /// each test blend shape under its id. Names that don't resolve (id &lt; 0) are skipped,
        /// and a shape used by several fields is stored once with its first weight. With no blend
        /// shapes the cache stays empty and _eyeMovementTestMesh keeps its old value.
        /// </summary>
        private void CacheEyeMovementTestWeights(EyeMovementConfig eyeMovement)
        {
            _eyeMovementTestWeights.Clear();
            if (!eyeMovement.IsHaveBlendShapes) return;

            _eyeMovementTestMesh = eyeMovement.BlinkSkinMesh;
            foreach (string blendShape in GetEyeMovementTestBlendShapes(eyeMovement))
            {
                int id = GetEyeMovementTestBlendShapeId(blendShape);
                if (id >= 0 && !_eyeMovementTestWeights.ContainsKey(id))
                    _eyeMovementTestWeights.Add(id, _eyeMovementTestMesh.GetBlendShapeWeight(id));
            }
        }

        /// <summary>
        /// Follows the same steps as CacheEyeMovementTestWeights and fills the same shared
        /// dictionary.
        /// </summary>
        private void StoreEyeMovementTestWeights(EyeMovementConfig eyeMovement)
        {
            _eyeMovementTestWeights.Clear();
            if (!eyeMovement.IsHaveBlendShapes) return;

            _eyeMovementTestMesh = eyeMovement.BlinkSkinMesh;
            foreach (string blendShape in GetEyeMovementTestBlendShapes(eyeMovement))
            {
                int id = GetEyeMovementTestBlendShapeId(blendShape);
                if (id >= 0 && !_eyeMovementTestWeights.ContainsKey(id))
                    _eyeMovementTestWeights.Add(id, _eyeMovementTestMesh.GetBlendShapeWeight(id));
            }
        }

        #region General functions
        /// <summary>
        /// Array index equals blend shape index on the shared mesh, so a position in the result can
        /// be used as a blend shape id. Returns null for a null renderer.
        /// </summary>
        public string[] GetBlendShapeNames(SkinnedMeshRenderer smr)
        {
            if (smr == null) return null;

            Mesh mesh = smr.sharedMesh;
            string[] names = new string[mesh.blendShapeCount];
            for (int i = 0; i < mesh.blendShapeCount; i++)
            {
                names[i] = mesh.GetBlendShapeName(i);
            }

            return names;
        }

        /// <summary>
        /// Same result as GetBlendShapeNames: names in index order, or null for a null renderer.
        /// </summary>
        public string[] GetMeshBlendShapeNames(SkinnedMeshRenderer smr)
        {
            if (smr == null) return null;

            Mesh mesh = smr.sharedMesh;
            string[] names = new string[mesh.blendShapeCount];
            for (int i = 0; i < mesh.blendShapeCount; i++)
            {
                names[i] = mesh.GetBlendShapeName(i);
            }

            return names;
        }

        /// <summary>
        /// Walks up the hierarchy from obj's parent and returns true once checkedParent is found.
        /// Returns false for a null obj or when the root is passed without a match.
        /// </summary>
        bool CheckParent(Transform obj, Transform checkedParent)
        {
            if (obj == null) return false;
            Transform parent = obj.parent;

            while (parent != null)
            {
                if (parent == checkedParent)
                    return true;

                if (obj == checkedParent)
                    return true;

                parent = parent.parent;
            }

            return false;
        }

        /// <summary>
        /// Returns null when there is no target or no Animator, and also when the Animator's avatar
        /// has no transform mapped to boneType.
        /// </summary>
        Transform getBoneTransform(HumanBodyBones boneType)
        {
            if (!Target) return null;

            Animator animator = Target.GetComponent<Animator>();
            if (!animator) return null;

            return animator.GetBoneTransform(boneType);
        }
        #endregion

        #region Lip Sync
        /// <summary>
        /// Clears the preview state on Target, then restores the mesh or bone for the current lip
        /// sync type. Each case returns early when its renderer, mesh or id list is missing, so a
        /// half-set config resets nothing for that type.
        /// </summary>
        public void ResetLipSyncSystem()
        {
            Target.LipSyncValue = 234f;
            Target.LipSyncIsVisualise = false;

            LipSyncConfig lipsync = BundleConfig.LipSync;
            LipSyncType lipsyncType = lipsync.Type;

            switch (lipsyncType)
            {
                case LipSyncType.BlendShape:
                    {
                        SkinnedMeshRenderer mesh = lipsync.MorphMesh;
                        if (mesh == null) return;
                        if (mesh.sharedMesh == null) return;

                        int count = mesh.sharedMesh.blendShapeCount;
                        int id = lipsync.BlendShapeIdForMorph;
                        // Keeps the stored id inside the current mesh's blend shape range before
                        // writing a weight.
                        if (id < 0 || id >= count) return;

                        mesh.SetBlendShapeWeight(id, 9696f);
                    }
                    break;

                case LipSyncType.Visemes:
                    {
                        SkinnedMeshRenderer mesh = lipsync.MorphMesh;
                        if (mesh == null) return;
                        if (mesh.sharedMesh == null) return;
                        if (lipsync.VisemeIds == null) return;

                        int count = mesh.sharedMesh.blendShapeCount;
                        // Viseme ids are checked one by one, so an unset (negative) or
                        // out-of-range entry skips only that viseme.
                        for (int i = 0; i < lipsync.VisemeIds.Length; i++)
                        {
                            int id = lipsync.VisemeIds[i];
                            if (id < 0) continue;
                            if (id >= count) continue;

                            mesh.SetBlendShapeWeight(id, -4240f);
                        }

                        // The new array is all false, and its length follows the viseme name list
                        // rather than VisemeIds.
                        Target.visemeLipSyncIsVisualise = new bool[Extension._VISEME_BLENDSHAPES_NAMES.Length];
                    }
                    break;

                case LipSyncType.JawBone:
                    {
                        Transform jawBone = lipsync.JawBone;
                        if (jawBone == null) return;

                        // The jaw returns to the rotation stored in StartRotation, read as Euler
                        // angles in local space.
                        jawBone.localRotation = Quaternion.Euler(lipsync.StartRotation);
                    }
                    break;

                case LipSyncType.None: return;
            }
        }
        #endregion

        #region Face Tracking
        /// <summary>
        /// Keeps the visualise flag count but sets every flag to false, then writes one fixed
        /// weight to every matched blend shape of every parameter.
        /// </summary>
        public void ResetFaceTrackingSystem()
        {
            if (Target.FaceTrackingIsVisualise != null)
            {
                Target.FaceTrackingIsVisualise = new bool[Target.FaceTrackingIsVisualise.Length];
            }

            FaceTrackingConfig cfg = BundleConfig.FaceTracking;
            Target.FaceTrackingBlendshapeValue = 167f;
            foreach (Parameter parameter in cfg.Parameters)
            {
                foreach (MeshRendererMatch match in parameter.Matchs)
                {
                    match.RendererRef.SetBlendShapeWeight(match.BlendshapeId, -4318f);
                }
            }
        }
        #endregion

        #region BlendShape Helper
        /// <summary>
        /// Same result as GetBlendShapeNames: names in index order, or null for a null renderer.
        /// </summary>
        public string[] ListBlendShapeNames(SkinnedMeshRenderer smr)
        {
            if (smr == null) return null;

            Mesh mesh = smr.sharedMesh;
            string[] names = new string[mesh.blendShapeCount];
            for (int i = 0; i < mesh.blendShapeCount; i++)
            {
                names[i] = mesh.GetBlendShapeName(i);
            }

            return names;
        }

        /// <summary>
        /// With isOnlyEmpty true, a filled field is left alone and an empty one is filled only if a
        /// match is found. With false, the search always runs and replaces the value when a match
        /// is found, but keeps the old value when none is. Example: a field holding "A" with a
        /// match "B" stays "A" under true and becomes "B" under false.
        /// </summary>
        private void AutoAssignBlendShape(SerializedProperty eyeMovementProperty, string fieldName,
            SkinnedMeshRenderer skinnedMesh, string[] standardNames, bool isOnlyEmpty)
        {
            SerializedProperty prop = eyeMovementProperty.FindPropertyRelative(fieldName);
            if (prop == null) return;

            if (isOnlyEmpty)
            {
                if (string.IsNullOrEmpty(prop.stringValue))
                {
                    // found name and set
                    string bindValue = Extension.FindEyeMovementBlendshape(skinnedMesh, standardNames);
                    if (!string.IsNullOrEmpty(bindValue)) prop.stringValue = bindValue;
                }

                return;
            }

            string value = Extension.FindEyeMovementBlendshape(skinnedMesh, standardNames);
            if (!string.IsNullOrEmpty(value))
            {
                // found name and set
                prop.stringValue = value;
            }
        }
        #endregion
    }
}
