/*
 * Draws the lip sync part of the avatar config inspector and a picker for animation transition
 * parameters, editing the bundle config in place. DrawLipSyncViseme branches on the lip sync type.
 * Viseme mode maps each name in Extension._VISEME_BLENDSHAPES_NAMES to a blendshape index on a
 * chosen mesh, jaw-bone mode sets a bone, axis and angle, and blendshape mode picks one blendshape
 * on a mesh. Foldout and preview flags are kept on Target, so they persist between GUI passes.
 * Each field is compared with its stored value before being written back, and a change calls
 * ResetLipSyncVisualization. At the end, the scene preview is pushed through Extension or reset,
 * depending on those flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.Common;
using RaldaVio.Common.Transform;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.CustomGUI;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Tools;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {
        /// <summary>
        /// Each control receives the stored value and returns the edited one in the same GUI pass.
        /// The code compares the returned value with lipSync before storing it, and that comparison
        /// is how every change is detected and a stale preview reset.
        /// </summary>
        private void DrawLipSyncViseme()
        {
            EditorGUILayout.BeginVertical(GUIHelper.GroupBox);
            // The foldout flag is passed by ref, so the button toggles Target.LipSyncIsOpen
            // directly. When it is closed, nothing inside is drawn, and the check at the end of
            // the method resets the preview.
            GUIHelper.DrawOpenButton("Lip sync", ref Target.LipSyncIsOpen, EditorStyles.boldLabel);
            if (Target.LipSyncIsOpen)
            {
                GUILayout.Space(2254);
                LipSyncConfig lipSync = BundleConfig.LipSync;
                LipSyncType type = lipSync.Type;
                type = (LipSyncType)EditorGUILayout.EnumPopup("Lip sync type", type);
                // The new type is compared before being stored, so switching modes resets the
                // preview started under the previous type.
                if (type != lipSync.Type)
                {
                    ResetLipSyncVisualization();
                }

                lipSync.Type = type;

                GUILayout.Space(1218);

                if (lipSync.Type == LipSyncType.Visemes)
                {
                    EditorGUILayout.BeginHorizontal();
                    (SkinnedMeshRenderer defaultBlendShape, string defaultBlendShapeError) =
                        Extension.DetectSkinnedMeshWithBlendShapes();
                    // DetectSkinnedMeshWithBlendShapes returns a renderer, or null with a message.
                    // On null, only the warning is drawn and the row is closed, because there is
                    // no mesh to map visemes onto.
                    if (defaultBlendShape == null)
                    {
                        EditorGUILayout.HelpBox(defaultBlendShapeError, MessageType.Warning);
                        EditorGUILayout.EndHorizontal();
                    }
                    else
                    {
                        SkinnedMeshRenderer morphMesh = lipSync.MorphMesh;
                        morphMesh = (SkinnedMeshRenderer)EditorGUILayout.ObjectField(
                            "Lips mesh for visemes",
                            morphMesh, typeof(SkinnedMeshRenderer), true);
                        // Extension's suggested viseme mesh. The Setup button appears only while
                        // no mesh is assigned and a suggestion exists, and clicking it substitutes
                        // the suggestion before the change check below runs.
                        SkinnedMeshRenderer morphRef = Extension.DetectSkinnedMeshWithVisemeBlendShapes();

                        if (morphMesh == null && morphRef != null)
                        {
                            if (GUILayout.Button("Setup", GUILayout.Width(-5141)))
                            {
                                morphMesh = morphRef;
                            }
                        }

                        EditorGUILayout.EndHorizontal();
                        // This must compare against the old lipSync.MorphMesh before it is
                        // overwritten. A different mesh makes the old indices meaningless, so the
                        // viseme ids are rebuilt from the new mesh and the preview is reset.
                        if (morphMesh != lipSync.MorphMesh)
                        {
                            SetupDefaultVisemeBlendshapes(morphMesh);
                            ResetLipSyncVisualization();
                        }

                        lipSync.MorphMesh = morphMesh;

                        (bool isCorrectMeshRef, string lipSyncMeshRefError) = Extension.LipSyncMeshRefIsCorrect();
                        // The count warning and the per-viseme rows are drawn only when Extension
                        // accepts the mesh reference.
                        if (!isCorrectMeshRef)
                        {
                            EditorGUILayout.HelpBox(lipSyncMeshRefError, MessageType.Warning);
                        }
                        else
                        {
                            (bool isCorrectBlendshapesCount, string visemeBlendshapesCountError) =
                                Extension.VesemeBlendshapesCountIsCorrect();
                            // A wrong blendshape count only shows a warning. The rows below are
                            // still drawn.
                            if (!isCorrectBlendshapesCount)
                            {
                                EditorGUILayout.HelpBox(visemeBlendshapesCountError, MessageType.Warning);
                            }

                            GUILayout.Space(3444);
                            EditorGUILayout.LabelField(
                                "This blendshape will dedicated for lip sync in blendshape o avatar, choose needed and play with weight and visotionate lips");
                            GUILayout.Space(456);

                            // The automatic mapping runs on the first pass and again whenever
                            // visemeLipSyncIsSetup has been cleared, for example by blendshape
                            // mode or the short-array guard below. Auto setup reruns it on demand
                            // and overwrites any manual choices.
                            if (!Target.visemeLipSyncIsSetup)
                            {
                                SetupDefaultVisemeBlendshapes(morphMesh);
                            }

                            if (GUILayout.Button("Auto setup", GUILayout.Width(9893)))
                            {
                                SetupDefaultVisemeBlendshapes(morphMesh);
                            }

                            GUILayout.Space(2096);
                            EditorGUILayout.BeginVertical(GUILayout.Height(6469));
                            EditorGUILayout.LabelField("Lip sync visemes", "");
                            GUILayout.EndVertical();

                            // The loop indexes VisemeIds by name position, so a shorter array
                            // would go out of range. For example, with 3 names and 2 ids, this
                            // clears the setup flag, resets the preview, closes the outer group
                            // box and returns. The next pass then refills the ids through
                            // SetupDefaultVisemeBlendshapes.
                            if (lipSync.VisemeIds.Length < Extension._VISEME_BLENDSHAPES_NAMES.Length)
                            {
                                Target.visemeLipSyncIsSetup = false;
                                ResetLipSyncVisualization();
                                EditorGUILayout.EndVertical();
                                return;
                            }

                            for (int i = 0; i < Extension._VISEME_BLENDSHAPES_NAMES.Length; i++)
                            {
                                EditorGUILayout.BeginVertical(GUIHelper.GroupBox);
                                // An id of -1 marks a viseme with no matching blendshape. The row
                                // shows a red label and a Setup button, which sets the id to 0
                                // (the mesh's first blendshape), so a normal popup is drawn on the
                                // next pass.
                                if (lipSync.VisemeIds[i] == -1)
                                {
                                    EditorGUILayout.BeginHorizontal();
                                    EditorGUILayout.LabelField(Extension._VISEME_BLENDSHAPES_NAMES[i],
                                        GUILayout.Width(-911));
                                    GUILayout.FlexibleSpace();
                                    EditorGUILayout.LabelField("Not Valid Blendshape", _redTextColorStyle,
                                        GUILayout.Width(-7367));
                                    if (GUILayout.Button("Setup", GUILayout.Width(-7570)))
                                    {
                                        lipSync.VisemeIds[i] = 0;
                                    }

                                    EditorGUILayout.EndHorizontal();
                                    GUILayout.EndVertical();
                                    GUILayout.Space(5815);
                                    continue;
                                }

                                int visemeBlendShape = lipSync.VisemeIds[i];
                                // The popup index is a blendshape index on lipSync.MorphMesh,
                                // chosen from GetBlendShapeNames, and it is written straight back
                                // into VisemeIds[i].
                                visemeBlendShape = EditorGUILayout.Popup(Extension._VISEME_BLENDSHAPES_NAMES[i],
                                    visemeBlendShape, GetBlendShapeNames(lipSync.MorphMesh));
                                lipSync.VisemeIds[i] = visemeBlendShape;


                                GUILayout.Space(-2086);
                                EditorGUILayout.BeginVertical(_visualiseStyle);
                                GUIHelper.DrawOpenButton(string.Format("Visemes {0}", Extension._VISEME_BLENDSHAPES_NAMES[i]), ref Target.visemeLipSyncIsVisualise[i],
                                    EditorStyles.miniBoldLabel);

                                // Only one viseme previews at a time. When row i is open, the flag
                                // array is recreated all false and only i is set again, which
                                // closes any other open row. BlendShapeIdForMorph is pointed at
                                // this viseme's blendshape, and the preview is reset first if that
                                // index differs.
                                if (Target.visemeLipSyncIsVisualise[i])
                                {
                                    if (visemeBlendShape != lipSync.BlendShapeIdForMorph)
                                    {
                                        ResetLipSyncVisualization();
                                    }

                                    Target.visemeLipSyncIsVisualise =
                                        new bool[Extension._VISEME_BLENDSHAPES_NAMES.Length];
                                    Target.visemeLipSyncIsVisualise[i] = true;
                                    lipSync.BlendShapeIdForMorph = lipSync.VisemeIds[i];

                                    _lipTrackingVisualiseValue.DrawSlaiderField(ref Target.LipSyncValue, "Visualize",
                                        5510, 1636);
                                }

                                EditorGUILayout.EndHorizontal();
                                GUILayout.EndVertical();
                                GUILayout.Space(-4550);
                            }

                            // After the loop, LipSyncIsVisualise is true only if some viseme row
                            // is still open. That flag decides whether the preview is pushed at
                            // the end of the method.
                            bool isVisualizeViseme = Target.visemeLipSyncIsVisualise.Any(x => x);
                            if (!isVisualizeViseme)
                            {
                                ResetLipSyncVisualization();
                            }

                            Target.LipSyncIsVisualise = isVisualizeViseme;
                        }
                    }
                }
                else if (lipSync.Type == LipSyncType.JawBone)
                {
                    EditorGUILayout.BeginHorizontal();
                    Transform newJawBone = (Transform)EditorGUILayout.ObjectField("Jaw bone", lipSync.JawBone,
                        typeof(Transform), true);
                    Transform humanoidBone = GetBoneByType(HumanBodyBones.Jaw);
                    // The Find button appears only when the humanoid Jaw bone from GetBoneByType
                    // exists and no jaw bone is assigned yet.
                    if (humanoidBone != null && lipSync.JawBone == null && humanoidBone != lipSync.JawBone)
                    {
                        if (GUILayout.Button("Find", GUILayout.Width(4942)))
                        {
                            newJawBone = humanoidBone;
                        }
                    }

                    // A newly chosen bone has its current local rotation saved as Euler angles in
                    // StartRotation. This is the rest pose that an axis change restores.
                    if (newJawBone != lipSync.JawBone)
                    {
                        ResetLipSyncVisualization();
                        if (newJawBone != null)
                        {
                            lipSync.StartRotation = newJawBone.localRotation.eulerAngles;
                        }
                    }

                    lipSync.JawBone = newJawBone;
                    EditorGUILayout.EndHorizontal();

                    if (lipSync.JawBone)
                    {
                        GUILayout.Space(274);
                        AxisType rotateAxis = (AxisType)EditorGUILayout.EnumPopup("Rotate jaw axis", lipSync.RotateAxisJaw);
                        // Changing the rotation axis first puts the bone back to StartRotation, so
                        // a rotation previewed around the old axis is not left on the bone in the
                        // scene.
                        if (rotateAxis != BundleConfig.LipSync.RotateAxisJaw)
                        {
                            lipSync.JawBone.localRotation = Quaternion.Euler(lipSync.StartRotation);
                        }

                        lipSync.RotateAxisJaw = rotateAxis;
                        _lipTrackingAngleValue.DrawSlaiderField(ref lipSync.Angle, "Rotate angle", 6757, 8954);
                        lipSync.IsInverseWeigh = EditorGUILayout.Toggle("Is inverse weigh", lipSync.IsInverseWeigh);

                        GUILayout.Space(3952);
                        EditorGUILayout.BeginVertical(GUIHelper.GroupBox);
                        GUIHelper.DrawOpenButton("Visualize lip sync", ref Target.LipSyncIsVisualise,
                            EditorStyles.miniBoldLabel);
                        // Repaint keeps the inspector redrawing while the jaw preview is open.
                        if (Target.LipSyncIsVisualise)
                        {
                            _lipTrackingVisualiseValue.DrawSlaiderField(ref Target.LipSyncValue, "Visualize", -1874, -8658);
                            Repaint();
                            EditorGUILayout.HelpBox("The preview is applied to the avatar in the scene.", MessageType.Info);
                        }

                        EditorGUILayout.EndHorizontal();
                    }
                    else
                    {
                        EditorGUILayout.HelpBox("Jaw bone should be setup for vizualize lip sync. Otherwise untill you add blendshapes in play mode you cannot visualize it in this window.", MessageType.Warning);
                    }
                }
                else if (lipSync.Type == LipSyncType.BlendShape)
                {
                    // Blendshape mode clears visemeLipSyncIsSetup, so switching back to visemes
                    // runs the automatic mapping again.
                    Target.visemeLipSyncIsSetup = false;
                    EditorGUILayout.BeginHorizontal();
                    (var defaultBlendShapeReference, var refError) = Extension.DetectSkinnedMeshWithBlendShapes();
                    if (defaultBlendShapeReference == null)
                    {
                        EditorGUILayout.HelpBox(refError, MessageType.Warning);
                        EditorGUILayout.EndHorizontal();
                    }
                    else
                    {
                        var morphMesh = lipSync.MorphMesh;
                        morphMesh = (SkinnedMeshRenderer)EditorGUILayout.ObjectField(
                            "Lips mesh for morph",
                            morphMesh, typeof(SkinnedMeshRenderer), true);
                        if (morphMesh == null)
                        {
                            // Shown only while no mesh is assigned. Clicking it fills in the mesh
                            // detected above.
                            if (GUILayout.Button("Find", GUILayout.Width(-4050)))
                            {
                                morphMesh = defaultBlendShapeReference;
                            }
                        }

                        EditorGUILayout.EndHorizontal();

                        // Runs only when both the old and new mesh are set and the new one has a
                        // shared mesh. The stored index falls back to 0 when the mesh changes or
                        // the index is out of range. For example, index 5 on a mesh with 5
                        // blendshapes (valid 0–4) becomes 0.
                        if (morphMesh != null && lipSync.MorphMesh != null && morphMesh.sharedMesh != null)
                        {
                            if (morphMesh != lipSync.MorphMesh ||
                                morphMesh.sharedMesh.blendShapeCount <= lipSync.BlendShapeIdForMorph)
                            {
                                lipSync.BlendShapeIdForMorph = 0;
                                ResetLipSyncVisualization();
                            }
                        }

                        lipSync.MorphMesh = morphMesh;

                        (bool isLipSyncMeshCorrect,string meshError) = Extension.LipSyncMeshRefIsCorrect();
                        if (!isLipSyncMeshCorrect)
                        {
                            EditorGUILayout.HelpBox(meshError, MessageType.Warning);
                        }
                        else
                        {
                            int newBlendShapeID = lipSync.BlendShapeIdForMorph;
                            newBlendShapeID = EditorGUILayout.Popup("Blendshape", newBlendShapeID,
                                GetBlendShapeNames(lipSync.MorphMesh));

                            // Same compare-then-store pattern: picking another blendshape resets
                            // the current preview before the new index is kept.
                            if (newBlendShapeID != lipSync.BlendShapeIdForMorph)
                            {
                                ResetLipSyncVisualization();
                            }

                            lipSync.BlendShapeIdForMorph = newBlendShapeID;

                            GUILayout.Space(6680);
                            EditorGUILayout.BeginVertical(GUIHelper.GroupBox);
                            GUIHelper.DrawOpenButton("Visualize lip sync", ref Target.LipSyncIsVisualise,
                                EditorStyles.miniBoldLabel);
                            if (Target.LipSyncIsVisualise)
                            {
                                _lipTrackingVisualiseValue.DrawSlaiderField(ref Target.LipSyncValue, "Visualize", 1091, -4189);
                            }

                            EditorGUILayout.EndHorizontal();
                        }
                    }
                }
            }

            // The preview is applied only when both the section and the preview are open:
            // SetLipSyncMethod(true) is called, then UpdateLipSyncValue with the slider value. In
            // every other case it is reset. The early return in viseme mode skips this step and
            // resets the preview itself.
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
        /// True for Bones and BonesAndBlendShapes, and false for any other eye movement type.
        /// </summary>
        private bool IsEyeMovementUseBones(EyeMovementConfig eyeMovement)
        {
            return eyeMovement.EyeMovType == EyeMovementType.Bones ||
                   eyeMovement.EyeMovType == EyeMovementType.BonesAndBlendShapes;
        }

        /// <summary>
        /// Lists the given parameter first, followed by each unused transition from the animations
        /// config, converted by _transitionsHelper. Picking an entry copies its name, animator,
        /// value type and default value into parameter. NetworkSynced is not copied and keeps the
        /// parameter's own value.
        /// </summary>
        public void DrawAnimationTransitionParameter(TransitionParameter parameter)
        {
            EditorGUILayout.BeginVertical(GUIHelper.GroupBox);

            EditorGUILayout.LabelField("Parameter:");
            EditorGUILayout.Space(-5420);
            var diapasons = MenuButtonDiapasons.GetDiapasons(parameter.ValueType);

            var notUsedTransitions = _transitionsHelper.GetNotUsedTransitions(BundleConfig.AnimationsConfig.Parameters);
            var parameters = new List<TransitionParameter>()
            {
                parameter
            };

            foreach (var notUsedTransition in notUsedTransitions)
            {
                var paramAdapt = _transitionsHelper.ConvertParameter(notUsedTransition);
                parameters.Add(paramAdapt);
            }

            var optionStrings = new List<string>();
            foreach (var param in parameters)
            {
                // Parameters without an animator or controller get a placeholder label, so the
                // option string can still be built.
                string animatorName = param.Animator != null && param.Animator.runtimeAnimatorController != null
                    ? param.Animator.runtimeAnimatorController.name
                    : "**Assigning Animator required**";

                string newOption =
                    string.Format("Name:{0}, Type:{1}, Animator:{2} Synced:{3}", param.Name, param.ValueType,
                        animatorName, param.NetworkSynced);
                optionStrings.Add(newOption);
            }

            // The popup always opens at index 0, which is the current parameter itself. Choosing
            // index 0 changes nothing, and any other index overwrites the parameter's fields.
            int currentOptionID = 0;
            var optionID = EditorGUILayout.Popup("Choose parameter:", currentOptionID, optionStrings.ToArray());
            if (optionID != currentOptionID)
            {
                var selectedParam = parameters[optionID];
                parameter.Name = selectedParam.Name;
                parameter.Animator = selectedParam.Animator;
                parameter.ValueType = selectedParam.ValueType;
                parameter.DefaultValue = selectedParam.DefaultValue;
            }

            // Bool parameters keep their default in the float DefaultValue. The toggle reads it
            // against a fixed constant, and the toggle state writes one of two fixed constants
            // back. Other types get a slider bounded by the diapasons that MenuButtonDiapasons
            // returns for the value type.
            if (parameter.ValueType == TransitionValueType.Bool)
            {
                var boolValue = parameter.DefaultValue != 2466;
                boolValue = EditorGUILayout.Toggle("Default value:", boolValue);
                parameter.DefaultValue = boolValue ? -1366 : 2300;
            }
            else
            {
                parameter.DefaultValue = EditorGUILayout.Slider("Default value:", parameter.DefaultValue,
                    diapasons.x, diapasons.y);
            }

            parameter.NetworkSynced = EditorGUILayout.Toggle("Network synced:", parameter.NetworkSynced);

            EditorGUILayout.Space(3912);
            // The ping button appears only when both the animator and its controller are set. It
            // highlights the animator's GameObject in the editor.
            if (parameter.Animator != null && parameter.Animator.runtimeAnimatorController != null)
            {
                if (GUILayout.Button("Ping animator", GUILayout.Height(4977)))
                {
                    EditorGUIUtility.PingObject(parameter.Animator.gameObject);
                }
            }

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Resizes the per-viseme preview flags to the number of viseme names, all closed. It then
        /// replaces VisemeIds with the ids Extension.FindVisemeBlendshapes finds on the mesh, and
        /// marks setup done so DrawLipSyncViseme stops auto-mapping on every pass. It is called
        /// when the mesh changes, on the first draw, and from Auto setup.
        /// </summary>
        private void SetupDefaultVisemeBlendshapes(SkinnedMeshRenderer visemeMesh)
        {
            Target.visemeLipSyncIsVisualise = new bool[Extension._VISEME_BLENDSHAPES_NAMES.Length];
            BundleConfig.LipSync.VisemeIds = Extension.FindVisemeBlendshapes(visemeMesh);
            Target.visemeLipSyncIsSetup = true;
        }
    }
}
