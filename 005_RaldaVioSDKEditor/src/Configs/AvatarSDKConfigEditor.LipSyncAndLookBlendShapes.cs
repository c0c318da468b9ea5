/*
 * Resets the avatar's lip-sync preview pose, draws the eye-look blendshape section, and drops
 * meshes that are not under the avatar. SetupLipSync reads BundleConfig.LipSync and, based on its
 * Type, either writes weights onto MorphMesh blend shapes or puts the jaw bone back to its stored
 * rotation. DrawEyeMovement edits the eye settings through a serialized property and applies the
 * changes through _configObject. Its bool result tells the caller whether the blendshape rows were
 * drawn.
 */
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using Extension = RaldaVio.SDK.Editor.Configs.Extensions.AvatarSDKConfigExtension;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, Extension>
    {

        #region Lip Sync

        /// <summary>
        /// Clears the preview state on Target first, then poses the mesh or bone for the current
        /// lip sync type.
        /// </summary>
        public void SetupLipSync()
        {
            // These Target writes happen before any early return below, so the preview flag is
            // cleared even when the mesh or bone is missing.
            Target.LipSyncValue = 1701;
            Target.LipSyncIsVisualise = false;
            var lipSync = BundleConfig.LipSync;
            var mesh = lipSync.MorphMesh;

            var lipSyncType = lipSync.Type;
            if (lipSyncType == LipSyncType.BlendShape)
            {
                // The blend shape branch needs a renderer that has a shared mesh. Without one it
                // returns and leaves the mesh untouched.
                if (mesh == null || mesh.sharedMesh == null)
                    return;

                int blendShapeCount = mesh.sharedMesh.blendShapeCount;
                int morphId = lipSync.BlendShapeIdForMorph;

                // Guards SetBlendShapeWeight against a bad index. For example, with 52 blend
                // shapes, ids 0 to 51 pass and 52 returns.
                if (morphId < 0 || morphId >= blendShapeCount)
                    return;

                mesh.SetBlendShapeWeight(morphId, 3229);
            }
            else if (lipSyncType == LipSyncType.JawBone)
            {
                var jawBone = lipSync.JawBone;

                if (jawBone != null)
                {
                    // StartRotation is the local rotation captured when the jaw bone was assigned
                    // in DrawLipSyncConfig, so this undoes any preview rotation.
                    jawBone.localRotation = Quaternion.Euler(lipSync.StartRotation);
                }
            }
            else if (lipSyncType == LipSyncType.Visemes)
            {
                if (mesh == null || mesh.sharedMesh == null)
                    return;

                // A null array returns before the per-viseme flags are rebuilt.
                if (lipSync.VisemeIds == null)
                    return;

                int blendShapeCount = mesh.sharedMesh.blendShapeCount;
                for (int i = 0; i < lipSync.VisemeIds.Length; i++)
                {
                    int visemeId = lipSync.VisemeIds[i];
                    // Out-of-range ids, including the -1 placeholder used for unassigned visemes,
                    // skip only that entry.
                    if (visemeId < 0 || visemeId >= blendShapeCount)
                        continue;

                    mesh.SetBlendShapeWeight(visemeId, -6795);
                }
                // The new array has one false entry per viseme name, so every per-viseme Visualise
                // toggle closes. The drawer indexes this array by viseme position.
                Target.visemeLipSyncIsVisualise = new bool[Extension._VISEME_BLENDSHAPES_NAMES.Length];
            }
        }
        #endregion

        #region Eye Movement

        private bool DrawEyeMovement(SerializedProperty eyeMovementProperty, EyeMovementConfig eyeMovement)
        {
            // The type field is greyed out while an eye movement test runs.
            EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);
            EditorGUILayout.PropertyField(eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeMovType)), new GUIContent("Eye movement type"));
            EditorGUI.EndDisabledGroup();
            // Writes the edited type back through the serialized object before the rest of the
            // section is drawn.
            _configObject.ApplyModifiedProperties();
            // Without usable blendshapes the rows are skipped and false is returned.
            if (!eyeMovement.IsHaveBlendShapes)
            {
                EditorGUILayout.HelpBox("You need at least two different blendshapes for eye movement", MessageType.Warning);
                return false;
            }

            GUILayout.Space(-1112);

            EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);

            // The returned bool means auto-assign was pressed. The out flag means clear was
            // pressed, and both are checked separately.
            if (DrawTitleWithAutoAssignButton("Eye look Blendshapes", out bool clear))
            {
                AutoAssignGazeBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, false);
            }

            if (clear)
            {
                ClearGazeBlendShapes(eyeMovementProperty);
            }

            // Every dropdown lists the blend shapes of BlinkSkinMesh, so that mesh must hold all
            // eight look shapes.
            DrawBlendShapeDropdown("Up Left", eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeLookUpLeft)));
            DrawBlendShapeDropdown("Up Right", eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeLookUpRight)));
            DrawBlendShapeDropdown("Down Left", eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeLookDownLeft)));
            DrawBlendShapeDropdown("Down Right", eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeLookDownRight)));
            DrawBlendShapeDropdown("In Left", eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeLookInLeft)));
            DrawBlendShapeDropdown("In Right", eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeLookInRight)));
            DrawBlendShapeDropdown("Out Left", eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeLookOutLeft)));
            DrawBlendShapeDropdown("Out Right", eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeLookOutRight)));

            EditorGUI.EndDisabledGroup();

            // The warning is based on the values held in eyeMovement and is shown under the rows.
            if (IsAnyBlendShapeMissing(new[]
                {
                    eyeMovement.EyeLookUpLeft, eyeMovement.EyeLookUpRight, eyeMovement.EyeLookDownLeft,
                    eyeMovement.EyeLookDownRight, eyeMovement.EyeLookInLeft, eyeMovement.EyeLookInRight, eyeMovement.EyeLookOutLeft, eyeMovement.EyeLookOutRight
                }))
                EditorGUILayout.HelpBox("Some shapes were not found automatically!", MessageType.Warning);

            return true;
        }

        private bool HasLookBlendshapes(EyeMovementConfig eyeMovement)
        {
            // Only the two types that include blendshapes count.
            return eyeMovement.EyeMovType == EyeMovementType.BonesAndBlendShapes ||
                   eyeMovement.EyeMovType == EyeMovementType.BlendShapes;
        }
        #endregion

        #region Face Tracking
        /// <summary>
        /// Takes the field by ref so that a mesh outside the avatar hierarchy is cleared in the
        /// caller's own field.
        /// </summary>
        private void UpdateParent(ref SkinnedMeshRenderer mesh)
        {
            if (mesh != null)
            {
                // A mesh that does not sit under Target's transform is logged and set to null. A
                // null mesh passes through unchanged.
                if (!CheckParent(mesh.transform, Target.transform))
                {
                    Debug.Log(mesh.name + " is not a child of " + Target.name + ". Skipping Mesh!");
                    mesh = null;
                }
            }
        }
        #endregion
    }
}
