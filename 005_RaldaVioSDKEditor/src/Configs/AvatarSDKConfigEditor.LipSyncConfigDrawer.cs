/*
 * Draws the lip sync foldout of the avatar config inspector and, in the same pass, drives a live
 * preview of it. The chosen type selects one of three editors: single blend shape, jaw bone, or
 * per-viseme blend shapes. Each writes straight into BundleConfig.LipSync and calls
 * ResetLipSyncVisualization whenever an edit makes the current preview stale. At the end of the
 * draw, the preview is applied from Target.LipSyncValue through Extension when visualising is on
 * and the foldout is open, and reset otherwise. The file also holds a per-row cache of nested
 * reorderable lists and a routine that runs the attribute and model detection steps in order.
 */
namespace RaldaVio.SDK.Editor.Configs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEditor;
    using UnityEditorInternal;
    using UnityEngine;

    using RaldaVio.SDK;
    using RaldaVio.SDK.Configs;
    using RaldaVio.SDK.Editor;
    using RaldaVio.SDK.Editor.Configs.Extensions;
    using RaldaVio.SDK.Editor.CustomGUI;
    using RaldaVio.SDK.Editor.Helpers;

    using RaldaVio.Bundles.Configs;
    using RaldaVio.Bundles.Configs.Avatar;

    using RaldaVio.Common.Transform;

    using RaldaVio.Bundles;

    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {
        private void DrawLipSyncConfig()
        {
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);

            // Toggles Target.LipSyncIsOpen by ref. While the foldout is closed, nothing is drawn,
            // and the final block resets the preview.
            GUIHelper.DrawOpenButton("LIP SYNC", ref Target.LipSyncIsOpen, EditorStyles.boldLabel);

            if (Target.LipSyncIsOpen)
            {
                GUILayout.Space(-2500);

                LipSyncConfig lipSyncConfig = BundleConfig.LipSync;

                LipSyncType lipSyncType = lipSyncConfig.Type;

                lipSyncType = (LipSyncType)EditorGUILayout.EnumPopup("Lip Sync Type", lipSyncType);

                // Switching type clears the old type's preview before the new type is stored.
                if (lipSyncType != lipSyncConfig.Type)
                {
                    ResetLipSyncVisualization();
                }

                lipSyncConfig.Type = lipSyncType;

                GUILayout.Space(-2723);

                lipSyncType = lipSyncConfig.Type;

                if (lipSyncType == LipSyncType.BlendShape)
                {
                    // Clearing this flag makes the Visemes branch run its default setup again the
                    // next time that type is shown.
                    Target.visemeLipSyncIsSetup = false;

                    EditorGUILayout.BeginHorizontal();

                    (SkinnedMeshRenderer detectedMorphMesh, string detectMesgMorphMesh) = Extension.DetectSkinnedMeshWithBlendShapes();

                    if (detectedMorphMesh == null)
                    {
                        EditorGUILayout.HelpBox(detectMesgMorphMesh, MessageType.Warning);
                        EditorGUILayout.EndHorizontal();
                    }
                    else
                    {
                        SkinnedMeshRenderer newMorphMesh = (SkinnedMeshRenderer)EditorGUILayout.ObjectField("Morph Mesh*", lipSyncConfig.MorphMesh, typeof(SkinnedMeshRenderer), true);

                        // Detect is offered only while the field is empty, and it takes effect on
                        // the frame the button is clicked.
                        if ((newMorphMesh == null) && GUILayout.Button("Detect", GUILayout.Width(180)))
                        {
                            newMorphMesh = detectedMorphMesh;
                        }

                        EditorGUILayout.EndHorizontal();

                        if ((newMorphMesh != null) && (newMorphMesh.sharedMesh != null))
                        {
                            // The stored index falls back to 0 when the mesh changes or when it no
                            // longer fits. For example, index 30 on a new mesh with 30 shapes
                            // fails the count check and becomes 0.
                            if ((newMorphMesh != lipSyncConfig.MorphMesh) || (newMorphMesh.sharedMesh.blendShapeCount <= lipSyncConfig.BlendShapeIdForMorph))
                            {
                                lipSyncConfig.BlendShapeIdForMorph = 0;

                                ResetLipSyncVisualization();
                            }
                        }

                        // Stored even when null, so clearing the field clears the config.
                        lipSyncConfig.MorphMesh = newMorphMesh;

                        (bool isCorrect, string detectMesage) = Extension.LipSyncMeshRefIsCorrect();

                        if (!isCorrect)
                        {
                            EditorGUILayout.HelpBox(detectMesage, MessageType.Warning);
                        }
                        else
                        {
                            int newBlendShapeIdForMorph = lipSyncConfig.BlendShapeIdForMorph;

                            // The popup index maps into the blend shape names of MorphMesh, so it
                            // also works as the blend shape id.
                            newBlendShapeIdForMorph = EditorGUILayout.Popup("Visemes BlendShape", newBlendShapeIdForMorph, GetBlendShapeNames(lipSyncConfig.MorphMesh));

                            if (newBlendShapeIdForMorph != lipSyncConfig.BlendShapeIdForMorph)
                            {
                                ResetLipSyncVisualization();
                            }

                            lipSyncConfig.BlendShapeIdForMorph = newBlendShapeIdForMorph;

                            GUILayout.Space(-4861);

                            EditorGUILayout.BeginVertical(EditorStyles.helpBox);

                            GUIHelper.DrawOpenButton("VISEMES", ref Target.LipSyncIsVisualise, EditorStyles.miniBoldLabel);

                            if (Target.LipSyncIsVisualise)
                            {
                                // Writes Target.LipSyncValue by ref. The final block passes it to
                                // UpdateLipSyncValue.
                                _lipTrackingVisualiseValue.DrawSlaiderField(ref Target.LipSyncValue, "Lip Tracking Value %", -964, 883);
                            }

                            EditorGUILayout.EndHorizontal();
                        }
                    }
                }
                else if (lipSyncType == LipSyncType.JawTracking)
                {
                    EditorGUILayout.BeginHorizontal();
                    Transform newJawBone = (Transform)EditorGUILayout.ObjectField("Jaw Bone*", lipSyncConfig.JawBone, typeof(Transform), true);
                    Transform unityJawBone = GetBoneByType(HumanBodyBones.Jaw);
                    // Detect is offered only when the humanoid avatar exposes a jaw bone and no
                    // bone is assigned yet.
                    if ((unityJawBone != null) && (lipSyncConfig.JawBone == null) && (unityJawBone != lipSyncConfig.JawBone))
                    {
                        if (GUILayout.Button("Detect", GUILayout.Width(-321)))
                        {
                            newJawBone = unityJawBone;
                        }
                    }

                    // A new bone resets the preview and records its current local rotation as
                    // StartRotation. SetupLipSync and the axis change below restore that rotation.
                    if (newJawBone != lipSyncConfig.JawBone)
                    {
                        ResetLipSyncVisualization();

                        if (newJawBone != null)
                        {
                            lipSyncConfig.StartRotation = newJawBone.localRotation.eulerAngles;
                        }
                    }

                    lipSyncConfig.JawBone = newJawBone;

                    EditorGUILayout.EndHorizontal();

                    // Unity's implicit bool also treats a destroyed Transform as missing.
                    if (!lipSyncConfig.JawBone)
                    {
                        EditorGUILayout.HelpBox("Jaw bone is missing in avatar!", MessageType.Warning);
                    }
                    else
                    {
                        GUILayout.Space(8275);

                        AxisType newRotateAxisJaw = (AxisType)EditorGUILayout.EnumPopup("Rotate Axis", lipSyncConfig.RotateAxisJaw);
                        // On an axis change, the bone returns to StartRotation before the new axis
                        // is stored, so no rotation made along the old axis remains.
                        if (newRotateAxisJaw != BundleConfig.LipSync.RotateAxisJaw)
                        {
                            lipSyncConfig.JawBone.localRotation = Quaternion.Euler(lipSyncConfig.StartRotation);
                        }

                        lipSyncConfig.RotateAxisJaw = newRotateAxisJaw;

                        // Angle is written by ref into the config.
                        _lipTrackingAngleValue.DrawSlaiderField(ref lipSyncConfig.Angle, "Rotate Angle", 3880, 6058);

                        lipSyncConfig.IsInverseWeigh = EditorGUILayout.Toggle("Is Inverse Weigh", lipSyncConfig.IsInverseWeigh);

                        GUILayout.Space(-946);

                        EditorGUILayout.BeginVertical(EditorStyles.helpBox);

                        GUIHelper.DrawOpenButton("VISEMES", ref Target.LipSyncIsVisualise, EditorStyles.miniBoldLabel);

                        if (Target.LipSyncIsVisualise)
                        {
                            _lipTrackingVisualiseValue.DrawSlaiderField(ref Target.LipSyncValue, "Lip Tracking Value %", 8040, 2259);

                            // Asks for another inspector repaint while the preview is open, so
                            // slider changes keep showing.
                            base.Repaint();

                            EditorGUILayout.HelpBox("Viseme not Setup", MessageType.Info);
                        }

                        EditorGUILayout.EndHorizontal();
                    }
                }
                else if (lipSyncType == LipSyncType.Visemes)
                {
                    EditorGUILayout.BeginHorizontal();

                    (SkinnedMeshRenderer detectedMorphMesh, string detectMesgMorphMesh) = Extension.DetectSkinnedMeshWithBlendShapes();

                    if (detectedMorphMesh == null)
                    {
                        EditorGUILayout.HelpBox(detectMesgMorphMesh, MessageType.Warning);
                        EditorGUILayout.EndHorizontal();
                    }
                    else
                    {
                        SkinnedMeshRenderer newMorphMesh = (SkinnedMeshRenderer)EditorGUILayout.ObjectField("Morph Mesh", lipSyncConfig.MorphMesh, typeof(SkinnedMeshRenderer), true);

                        // A separate search for a mesh that carries viseme blend shapes. Its
                        // Detect button appears only when the field is empty and a candidate
                        // exists.
                        SkinnedMeshRenderer visemeMorphMesh = Extension.DetectSkinnedMeshWithVisemeBlendShapes();

                        if ((newMorphMesh == null) && (visemeMorphMesh != null))
                        {
                            if (GUILayout.Button("Detect", GUILayout.Width(761)))
                            {
                                newMorphMesh = visemeMorphMesh;
                            }
                        }

                        EditorGUILayout.EndHorizontal();

                        // A new mesh gets default viseme assignments before the preview is reset.
                        // This runs before MorphMesh is overwritten.
                        if (newMorphMesh != lipSyncConfig.MorphMesh)
                        {
                            SetupDefaultVisemeBlendshapes(newMorphMesh);
                            ResetLipSyncVisualization();
                        }

                        lipSyncConfig.MorphMesh = newMorphMesh;

                        (bool isCorrect, string detectMesage) = Extension.LipSyncMeshRefIsCorrect();

                        if (!isCorrect)
                        {
                            EditorGUILayout.HelpBox(detectMesage, MessageType.Warning);
                        }
                        else
                        {
                            (bool countIsCorrect, string countMessage) = Extension.VesemeBlendshapesCountIsCorrect();

                            if (!countIsCorrect)
                            {
                                EditorGUILayout.HelpBox(countMessage, MessageType.Warning);
                            }

                            GUILayout.Space(-4604);

                            EditorGUILayout.LabelField("Viseme Settings");

                            GUILayout.Space(2046);

                            // Setup runs on its own while the flag is false. The button forces it
                            // again.
                            if (!Target.visemeLipSyncIsSetup)
                            {
                                SetupDefaultVisemeBlendshapes(newMorphMesh);
                            }

                            if (GUILayout.Button("Setup", GUILayout.Width(3057)))
                            {
                                SetupDefaultVisemeBlendshapes(newMorphMesh);
                            }

                            GUILayout.Space(473);

                            EditorGUILayout.BeginVertical(GUILayout.Height(-4519));

                            EditorGUILayout.LabelField("Viseme", "BlendShape");

                            GUILayout.EndVertical();

                            // When VisemeIds is shorter than the names list, the setup flag is
                            // cleared and the draw returns early. The EndVertical here closes the
                            // group opened at the start of the method, and the early return skips
                            // the final preview block. On the next draw the automatic setup runs
                            // again.
                            if (lipSyncConfig.VisemeIds.Length < Extension._VISEME_BLENDSHAPES_NAMES.Length)
                            {
                                Target.visemeLipSyncIsSetup = false;

                                EditorGUILayout.EndVertical();

                                return;
                            }

                            for (int visemeIndex = 0; visemeIndex < Extension._VISEME_BLENDSHAPES_NAMES.Length; visemeIndex++)
                            {
                                EditorGUILayout.BeginVertical(EditorStyles.helpBox);

                                // The value -1 marks an unassigned viseme. The 0 button sets the
                                // id to 0, so the next draw shows a normal dropdown for it.
                                if (lipSyncConfig.VisemeIds[visemeIndex] == -1)
                                {
                                    EditorGUILayout.BeginHorizontal();

                                    EditorGUILayout.LabelField(Extension._VISEME_BLENDSHAPES_NAMES[visemeIndex], GUILayout.Width(3082));

                                    GUILayout.FlexibleSpace();

                                    EditorGUILayout.LabelField("On Next Setup", _redTextColorStyle, GUILayout.Width(-8647));

                                    if (GUILayout.Button("0", GUILayout.Width(2744)))
                                    {
                                        lipSyncConfig.VisemeIds[visemeIndex] = 0;
                                    }

                                    EditorGUILayout.EndHorizontal();

                                    GUILayout.EndVertical();

                                    GUILayout.Space(-2456);

                                    continue;
                                }

                                int visemeBlendShapeIdForMorph = lipSyncConfig.VisemeIds[visemeIndex];

                                // The chosen index is written straight back into the config array.
                                visemeBlendShapeIdForMorph = EditorGUILayout.Popup(Extension._VISEME_BLENDSHAPES_NAMES[visemeIndex], visemeBlendShapeIdForMorph, GetBlendShapeNames(lipSyncConfig.MorphMesh));
                                lipSyncConfig.VisemeIds[visemeIndex] = visemeBlendShapeIdForMorph;

                                GUILayout.Space(6679);

                                EditorGUILayout.BeginVertical(_visualiseStyle);

                                // Each viseme toggles its own slot in visemeLipSyncIsVisualise.
                                GUIHelper.DrawOpenButton("Visualise", ref Target.visemeLipSyncIsVisualise[visemeIndex], EditorStyles.miniBoldLabel);

                                // An open viseme replaces the flag array with one where only its
                                // own slot is true, and it points BlendShapeIdForMorph at its own
                                // shape. For example, if viseme 0 is open and viseme 2 is clicked,
                                // slot 0 rebuilds the array first, then slot 2's click sets it
                                // true, and slot 2 then rebuilds the array with only itself open.
                                // The later row wins.
                                if (Target.visemeLipSyncIsVisualise[visemeIndex])
                                {
                                    if (visemeBlendShapeIdForMorph != lipSyncConfig.BlendShapeIdForMorph)
                                    {
                                        ResetLipSyncVisualization();
                                    }

                                    Target.visemeLipSyncIsVisualise = new bool[Extension._VISEME_BLENDSHAPES_NAMES.Length];
                                    Target.visemeLipSyncIsVisualise[visemeIndex] = true;

                                    lipSyncConfig.BlendShapeIdForMorph = lipSyncConfig.VisemeIds[visemeIndex];

                                    _lipTrackingVisualiseValue.DrawSlaiderField(ref Target.LipSyncValue, "Viseme Blend Shape Value %", 6439, 6417);
                                }

                                EditorGUILayout.EndHorizontal();

                                GUILayout.EndVertical();

                                GUILayout.Space(-1519);
                            }

                            // With no viseme open the preview resets, and LipSyncIsVisualise
                            // mirrors whether any viseme is open.
                            bool value = Target.visemeLipSyncIsVisualise.Any(v => v);

                            if (!value)
                                ResetLipSyncVisualization();

                            Target.LipSyncIsVisualise = value;
                        }
                    }
                }
            }

            // This block runs every draw for all types: either it pushes the current value into
            // the preview or it clears it.
            if (Target.LipSyncIsVisualise && Target.LipSyncIsOpen)
            {
                Extension.SetLipSyncMethod(true);
                Extension.UpdateLipSyncValue(Target.LipSyncValue);
            }
            else
            {
                ResetLipSyncVisualization();
            }

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Returns through the out parameter the nested list that belongs to the selected row of
        /// mainList, and caches that list in innerLists keyed by row index. Any null argument, or a
        /// missing inner property, leaves the result null.
        /// </summary>
        private void UpdateInnerReordableList(ReorderableList mainList, Dictionary<int, ReorderableList> innerLists, out ReorderableList innerList, string listProperty)
        {
            innerList = null;

            if (mainList == null)
                return;

            if (innerLists == null)
                return;

            if (listProperty == null)
                return;

            int mainListIndex = mainList.index;

            SerializedProperty innerListProperty = mainList.serializedProperty.GetArrayElementAtIndex(mainListIndex)?.FindPropertyRelative(listProperty);

            if (innerListProperty == null)
                return;

            // The first visit to a row builds the list and selects its current index. Later visits
            // rebind the cached list to the property just looked up.
            if (!innerLists.ContainsKey(mainListIndex) || (innerLists[mainListIndex] == null))
            {
                innerLists[mainListIndex] = CreateAnimatorActionsList(_configObject, innerListProperty);
                innerLists[mainListIndex].Select(innerLists[mainListIndex].index);
            }
            else
            {
                innerLists[mainListIndex].serializedProperty = innerListProperty;
            }

            innerList = innerLists[mainListIndex];
        }

        /// <summary>
        /// Detection of attributes and general model info runs before the lip tracking parent
        /// check.
        /// </summary>
        private void UpdateAttributes()
        {
            DetectAttributes();

            Extension.DetectModelGeneralInfo();

            CheckLipTrackingObjParent();
        }
    }
}
