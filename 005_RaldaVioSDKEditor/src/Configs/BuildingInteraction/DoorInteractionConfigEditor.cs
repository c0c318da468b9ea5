/*
 * Custom inspector and scene-view tooling for a door interaction config, built on
 * BuildingInteractionEditorBase. OnInit must run first: it binds the config and creates the slider
 * helpers that OnEditorGUI and OnSceneEditorGUI use. The inspector works through a chain of
 * prerequisites: the DOOR_VR opening type, then a door transform, then a door mesh that passes the
 * component checks, then a door handle. Each missing link clears the settings that depend on it.
 * The mesh and handle are picked through a SelectObjectWindow that calls back into this class, and
 * the scene gizmo writes the door's rotation from the VR angle settings.
 */
using System.Collections.Generic;
using RaldaVio.Bundles.Configs.BuildingInteraction;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Windows;
using RaldaVio.SDK.Editor.CustomGUI;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs.BuildingInteraction
{
    /// <summary>
    /// Holds no serialized data of its own; every value it edits lives on the bound
    /// DoorInteractionConfig, so clearing or changing a field here changes the scene object's
    /// config directly.
    /// </summary>
    public class DoorInteractionConfigEditor : BuildingInteractionEditorBase
    {
        /// <summary>
        /// Set only in OnInit from the base-class config; all GUI methods dereference it without
        /// checks, so they depend on OnInit having run with a DoorInteractionConfig.
        /// </summary>
        private DoorInteractionConfig _interactionConfig;
        /// <summary>
        /// Slider helpers are created once in OnInit and reused each pass, each paired with one ref
        /// field on the config.
        /// </summary>
        private CustomSliderField _doorRotationAngleValue;
        private CustomSliderField _VROfftet;
        private CustomSliderField _VROpenAngle;
        private CustomSliderField _VRCloseAngle;
        private CustomSliderField _VRDoorOffset;
        private CustomSliderField _VRVisualise;
        /// <summary>
        /// Rebuilt on every DrawArc call, so changes made to it elsewhere do not persist between
        /// scene repaints.
        /// </summary>
        private GUIStyle handLabel;
        public override void OnSceneEditorGUI()
        {
            DoorSceneGUI();
        }

        private void DoorSceneGUI()
        {
            // The VR gizmo is drawn only while the VR visualise flag is on; that flag is cleared
            // whenever the handle or door transform is missing, which keeps DrawArc from running
            // without them.
            if (_interactionConfig.IsVisualiseVRMode)
                DrawArc();
        }

        public override void OnEditorGUI()
        {
            DrawDoorOpening();
        }

        /// <summary>
        /// Runs every inspector pass. The popup's result is written back at once, so the type
        /// switch below acts on the value just chosen.
        /// </summary>
        private void DrawDoorOpening()
        {
            EditorGUILayout.LabelField("Door Opening", EditorStyles.boldLabel);
            GUILayout.Space(10);

            var doorOpeningType = _interactionConfig.DoorOpeningType;
            
            doorOpeningType = (DoorOpeningType)EditorGUILayout.EnumPopup("Door Opening Type", doorOpeningType);

            _interactionConfig.DoorOpeningType = doorOpeningType;

            GUILayout.Space(5);

            // NONE wipes all 2D and VR settings. For any other type besides DOOR_VR, neither
            // branch runs and only the rotation step at the end applies.
            if (doorOpeningType == DoorOpeningType.NONE)
            {
                ClearDoorSettings();
            }
            else if (doorOpeningType == DoorOpeningType.DOOR_VR)
            {
                // DoorTransform is assigned in OnInit from the config's own transform, so this
                // branch is skipped only when that reference has been lost.
                if (_interactionConfig.DoorTransform != null)
                {
                    GUILayout.Space(20);

                    EditorGUILayout.LabelField("Door Mesh", EditorStyles.boldLabel);

                    // The hint is shown only until a mesh is assigned.
                    if (_interactionConfig.DoorMeshTransform == null)
                    {
                        GUILayout.Space(5);

                        EditorGUILayout.HelpBox($"Door mesh need to have 1 ~ 3 components. " +
                                                $"Only MeshFilter (Optional), Collider (Required), MeshRenderer (Required)", MessageType.Info);

                        GUILayout.Space(5);
                    }

                    // A door root that itself passes the full check becomes its own mesh
                    // automatically. Otherwise the user must pick a child through the selection
                    // window.
                    if (CheckIfDoorComponentsIsValid(_interactionConfig.DoorTransform))
                        _interactionConfig.DoorMeshTransform = _interactionConfig.DoorTransform;
                    else
                    {
                        // If the root fails only because it has no single collider, Fix adds a
                        // MeshCollider to the config's GameObject, which is the same object as
                        // DoorTransform, and adopts it as the mesh.
                        if (CheckIfDoorComponentsIsValidWithoutCollider(_interactionConfig.DoorTransform))
                        {
                            if (GUILayout.Button(new GUIContent("Fix", "This door will add mesh collider to detect player collide with it.")))
                            {
                                _interactionConfig.gameObject.AddComponent<MeshCollider>();
                                _interactionConfig.DoorMeshTransform = _interactionConfig.DoorTransform;
                            }
                        }

                        GUILayout.Space(10);

                        EditorGUILayout.HelpBox($"Select the object that is used as door mesh.", MessageType.Info);

                        GUILayout.Space(5);

                        DrawDoorMeshSelection();
                    }

                    // The 2D angle preview needs a mesh; without one, all 2D state is reset so no
                    // stale angle or opened flag remains.
                    if (_interactionConfig.DoorMeshTransform != null)
                    {
                        GUILayout.Space(10);

                        EditorGUILayout.HelpBox($"Use below control to control the door angle.", MessageType.Info);

                        GUILayout.Space(5);

                        EditorGUILayout.BeginVertical("Helpbox");
                       
                        // The flag is passed by ref, so the open button toggles the config field
                        // directly.
                        GUIHelper.DrawOpenButton("Visualise 2D Mode", ref _interactionConfig.IsVisualise2DMode, EditorStyles.miniBoldLabel);

                        if (_interactionConfig.IsVisualise2DMode)
                        {
                            // Turning on 2D preview switches VR preview off; the VR block below
                            // does the reverse, so at most one preview stays enabled after a pass.
                            _interactionConfig.IsVisualiseVRMode = false;

                            // Angle is kept in the range 0 to 360 by the slider.
                            _doorRotationAngleValue.DrawSlaiderField(ref _interactionConfig.Angle, "Angle", 0, 360);

                            GUILayout.Space(10);

                            _interactionConfig.IsDoorOpened2DMode = EditorGUILayout.Toggle("Door Opened", _interactionConfig.IsDoorOpened2DMode);

                            EditorGUILayout.HelpBox($"This angle parameter define the door open angle based on head line rotation",
                                MessageType.Info);
                        }

                        EditorGUILayout.EndHorizontal();
                    }
                    else
                        ClearDoor2DSettings();

                    // Re-validates the mesh after any selection or Fix this pass. A mesh that no
                    // longer has exactly one renderer, one distinct material and one collider is
                    // dropped together with its 2D settings.
                    if (!CheckIfDoorComponentsIsValid(_interactionConfig.DoorMeshTransform))
                        ClearDoor2DSettings();

                    GUILayout.Space(20);

                    EditorGUILayout.LabelField("Door Handle", EditorStyles.boldLabel);
                    GUILayout.Space(5);

                    EditorGUILayout.HelpBox($"Door handle is the object which the player will be grab and push the door.", MessageType.Info);

                    GUILayout.Space(5);
                   
                    // The handle is chosen independently of the mesh, but the VR controls below
                    // appear only after a handle is set.
                    DrawDoorHandleSelection();

                    // With no handle, every VR angle is zeroed and VR preview is turned off.
                    if (_interactionConfig.DoorHandleTransform != null)
                    {
                        GUILayout.Space(10);

                        EditorGUILayout.HelpBox($"Use below controls to set up the door angles in VR mode.", MessageType.Info);

                        GUILayout.Space(5);
                        
                        EditorGUILayout.BeginVertical("Helpbox");
                        
                        GUIHelper.DrawOpenButton("Visualise VR Mode", ref _interactionConfig.IsVisualiseVRMode, EditorStyles.miniBoldLabel);

                        if (_interactionConfig.IsVisualiseVRMode)
                        {
                            // Offset, OpenAngle and DoorOffset are in degrees (0 to 360).
                            // CloseAngle and Visualise are fractions from 0 to 1 of OpenAngle, as
                            // DrawArc scales them.
                            _interactionConfig.IsVisualise2DMode = false;
                            _VROfftet.DrawSlaiderField(ref _interactionConfig.Offset, "Offset", 0, 360);

                            GUILayout.Space(5);

                            _VROpenAngle.DrawSlaiderField(ref _interactionConfig.OpenAngle, "Open Angle", 0, 360);

                            GUILayout.Space(5);

                            // For example, CloseAngle 0.25 with OpenAngle 120 places the close
                            // marker 30 degrees past Offset.
                            _VRCloseAngle.DrawSlaiderField(ref _interactionConfig.CloseAngle, "Close Angle", 0, 1);

                            GUILayout.Space(5);

                            _VRDoorOffset.DrawSlaiderField(ref _interactionConfig.DoorOffset, "Door Offset", 0, 360);

                            GUILayout.Space(5);

                            // Visualise picks where along the open range the preview door is
                            // posed; DrawArc rotates the door to that point.
                            _VRVisualise.DrawSlaiderField(ref _interactionConfig.Visualise, "Visualise", 0, 1);
                        }

                        EditorGUILayout.EndHorizontal();
                    }
                    else
                        ClearDoorVRSettings();
                }
                else
                    ClearDoorSettings();
            }

            // After the controls are drawn, this calls UpdateRotationValue while 2D preview is on
            // and ResetRotationValue otherwise, so switching preview off or clearing the mesh also
            // takes the reset path.
            if (_interactionConfig.IsVisualise2DMode)
                _interactionConfig?.UpdateRotationValue();
            else
                _interactionConfig.ResetRotationValue();
        }
        /// <summary>
        /// Draws a read-only object field with buttons beside it, so the mesh can be changed only
        /// through the selection window or cleared with X.
        /// </summary>
        public void DrawDoorMeshSelection()
        {
            EditorGUILayout.BeginVertical("Helpbox");
            
            EditorGUILayout.BeginHorizontal();
            
            // Disabling the field stops drag-and-drop assignment, so a mesh must come through
            // OnSelectedDoorMesh after IsCanSelectDoorMesh accepts it.
            EditorGUI.BeginDisabledGroup(true);
            
            _interactionConfig.DoorMeshTransform = (Transform)EditorGUILayout.ObjectField("Door Mesh", _interactionConfig.DoorMeshTransform, typeof(Transform), true);
            
            EditorGUI.EndDisabledGroup();
            
            EditorGUILayout.BeginVertical(GUILayout.Width(60));
            
            if (_interactionConfig.DoorMeshTransform != null)
            {
                // The "..." and "+" buttons open the same window with the same arguments; only the
                // label depends on whether a mesh is already set. The door root is passed as the
                // object to choose from.
                if (GUILayout.Button(new GUIContent("...", "Show select door mesh window.")))
                {
                    (WindowGenerator.GenerateSDKWindow(SDKWindowType.SELECT_OBJECT) as
                            SelectObjectWindow)
                        ?.Setup(_interactionConfig.DoorTransform, OnSelectedDoorMesh, IsCanSelectDoorMesh);
                }
            }
            else
            {
                if (GUILayout.Button(new GUIContent("+", "Add selected object to door mesh.")))
                {
                    (WindowGenerator.GenerateSDKWindow(SDKWindowType.SELECT_OBJECT) as
                            SelectObjectWindow)
                        ?.Setup(_interactionConfig.DoorTransform, OnSelectedDoorMesh, IsCanSelectDoorMesh);
                }
            }
            
            EditorGUILayout.EndVertical();
                
            EditorGUILayout.BeginVertical(GUILayout.Width(20));

            // Clearing the mesh also clears the 2D preview state that depended on it.
            if (GUILayout.Button(new GUIContent("X", "Clear selected door mesh.")))
            {
                _interactionConfig.DoorMeshTransform = (Transform)EditorGUILayout.ObjectField("", null, typeof(Transform), true);

                ClearDoor2DSettings();
            }
            
            EditorGUILayout.EndVertical();
            
            EditorGUILayout.EndHorizontal();
            
            EditorGUILayout.EndVertical();
            
        }
        

        /// <summary>
        /// Same layout as DrawDoorMeshSelection, but uses the handle callbacks, which accept any
        /// transform.
        /// </summary>
        public void DrawDoorHandleSelection()
        {
            EditorGUILayout.BeginVertical("Helpbox");
            
            EditorGUILayout.BeginHorizontal();
            
            EditorGUI.BeginDisabledGroup(true);
            
            _interactionConfig.DoorHandleTransform = (Transform)EditorGUILayout.ObjectField("Door Handle", _interactionConfig.DoorHandleTransform, typeof(Transform), true);
            
            EditorGUI.EndDisabledGroup();
            
            EditorGUILayout.BeginVertical(GUILayout.Width(60));
            
            if (_interactionConfig.DoorHandleTransform != null)
            {
                if (GUILayout.Button(new GUIContent("...", "Show select door handle window.")))
                {
                    (WindowGenerator.GenerateSDKWindow(SDKWindowType.SELECT_OBJECT) as
                            SelectObjectWindow)
                        ?.Setup(_interactionConfig.DoorTransform, OnSelectedDoorHandle, IsCanSelectDoorHandle);
                }
            }
            else
            {
                if (GUILayout.Button(new GUIContent("+", "Add selected object to door handle.")))
                {
                    (WindowGenerator.GenerateSDKWindow(SDKWindowType.SELECT_OBJECT) as
                            SelectObjectWindow)
                        ?.Setup(_interactionConfig.DoorTransform, OnSelectedDoorHandle, IsCanSelectDoorHandle);
                }
            }
            
            EditorGUILayout.EndVertical();
                
            EditorGUILayout.BeginVertical(GUILayout.Width(20));

            // Clearing the handle also resets every VR angle, since those settings describe motion
            // driven by the handle.
            if (GUILayout.Button(new GUIContent("X", "Clear selected door handle.")))
            {
                _interactionConfig.DoorHandleTransform = (Transform)EditorGUILayout.ObjectField("", null, typeof(Transform), true);

                ClearDoorVRSettings();
            }
            
            EditorGUILayout.EndVertical();
            
            EditorGUILayout.EndHorizontal();
            
            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Returns true only when the object has exactly one MeshRenderer, exactly one distinct
        /// non-null shared material across it, and exactly one Collider. MeshFilter is not checked.
        /// For example, materials [A, A, null] collapse to {A} and pass, while [A, B] gives two and
        /// fails.
        /// </summary>
        public bool CheckIfDoorComponentsIsValid(Transform doorMeshTransform)
        {
            if (!doorMeshTransform)
                return false;
            
            var meshRenderers = doorMeshTransform.gameObject.GetComponents<MeshRenderer>();
            var materialList = new List<Material>();
            // Any count other than one renderer, including zero, falls through to false.
            if (meshRenderers.Length == 1)
            {
                meshRenderers = doorMeshTransform.gameObject.GetComponents<MeshRenderer>();
                
                foreach (var meshRenderer in meshRenderers)
                {
                    // Null material slots are ignored, and repeats are counted once through the
                    // Contains check.
                    var materials = meshRenderer.sharedMaterials;

                    foreach (var material in materials)
                    {
                        if (material != null)
                        {
                            if (materialList.Contains(material))
                                continue;

                            materialList.Add(material);
                        }
                    }
                }
                
                // An object with no non-null materials fails here just as one with several
                // distinct materials does.
                if (materialList.Count == 1)
                {
                    var colliders = doorMeshTransform.gameObject.GetComponents<Collider>();
                    
                    // Two colliders fail as surely as none.
                    if (colliders.Length == 1)
                        return true;
                }
            }
            
            return false;

        }
        
        /// <summary>
        /// The same renderer and material test as CheckIfDoorComponentsIsValid without the collider
        /// count. It is used to decide whether adding one MeshCollider would make the object valid.
        /// </summary>
        public bool CheckIfDoorComponentsIsValidWithoutCollider(Transform doorMeshTransform)
        {
            if (!doorMeshTransform)
                return false;
            
            var meshRenderers = doorMeshTransform.gameObject.GetComponents<MeshRenderer>();
            var materialList = new List<Material>();
            if (meshRenderers.Length == 1)
            {
                meshRenderers = doorMeshTransform.gameObject.GetComponents<MeshRenderer>();
                
                foreach (var meshRenderer in meshRenderers)
                {
                    var materials = meshRenderer.sharedMaterials;

                    foreach (var material in materials)
                    {
                        if (material != null)
                        {
                            if (materialList.Contains(material))
                                continue;

                            materialList.Add(material);
                        }
                    }
                }
                
                // A true result here does not guarantee the full check passes after Fix, because
                // an object that already has two colliders also reaches this line.
                if (materialList.Count == 1)
                    return true;
            }
            
            return false;

        }

        /// <summary>
        /// The validity check handed to the selection window. The message is returned on success as
        /// well, so the caller must look at the bool first.
        /// </summary>
        public (bool, string) IsCanSelectDoorMesh(Transform arg)
        {
            return (CheckIfDoorComponentsIsValid(arg), "This game object is not contain required components. Door mesh need to have 1 ~ 3 components. Only MeshFilter (Optional), Collider (Required), MeshRenderer (Required)");
        }

        /// <summary>
        /// Every transform is accepted as a door handle, with an empty message.
        /// </summary>
        public (bool, string) IsCanSelectDoorHandle(Transform arg)
        {
            return (true, string.Empty);
        }

        private void OnSelectedDoorMesh(Transform obj)
        {
            _interactionConfig.DoorMeshTransform = obj;
        }

        private void OnSelectedDoorHandle(Transform obj)
        {
            // The handle's local position is recorded at selection time, before the reference is
            // stored, so it reflects the pose at the moment of picking.
            _interactionConfig.StartDoorHandlePosition = obj.localPosition;
            _interactionConfig.DoorHandleTransform = obj;
        }

        /// <summary>
        /// Draws the VR angle gizmo on a one-unit circle around the door position and then rotates
        /// the door itself to the Visualise pose.
        /// </summary>
        private void DrawArc()
        {
            handLabel = new GUIStyle(EditorStyles.label);
            handLabel.fontStyle = FontStyle.Bold;
            handLabel.alignment = TextAnchor.MiddleCenter;
            handLabel.contentOffset = new Vector2(-10, 0);
            handLabel.normal.textColor = Color.cyan;

            var radius = 1f;

            // Angle directions are converted through this parent's rotation, so the gizmo turns
            // with the parent while the arc is centred on the door's own position.
            var parentTransform = _interactionConfig.InteractionObj.InteractionObj.transform.parent;
            var position = _interactionConfig.DoorTransform.position;

            // Every marker angle is relative to Offset. With Offset 30, OpenAngle 90, Visualise
            // 0.5 and CloseAngle 0.1, the lines fall at 30, 120, 75 and 39 degrees.
            var offsetPoint = GetPointByAngle(_interactionConfig.Offset);
            var openAnglePoint = GetPointByAngle(_interactionConfig.OpenAngle + _interactionConfig.Offset);
            
            // Visualise scales OpenAngle: 0.5 times 90 is 45, and adding Offset 30 gives 75.
            var visualisePoint2Angle = _interactionConfig.Visualise * _interactionConfig.OpenAngle;
            var visualisePointAngle = visualisePoint2Angle + _interactionConfig.Offset;
            var visualisePoint = GetPointByAngle(visualisePointAngle);
            
            // CloseAngle scales OpenAngle the same way: 0.1 times 90 is 9, plus 30 gives 39.
            var closeAnglePoint2Angle = _interactionConfig.CloseAngle * _interactionConfig.OpenAngle;
            var closeAnglePointAngle = closeAnglePoint2Angle + _interactionConfig.Offset;
            var closeAnglePoint = GetPointByAngle(closeAnglePointAngle);

            // Each unit direction becomes a world point one unit from the door, matching the arc
            // radius.
            var offsetLine = parentTransform.TransformDirection(offsetPoint) + position; 
            var openAngleLine = parentTransform.TransformDirection(openAnglePoint) + position;
            var visualizeLine = parentTransform.TransformDirection(visualisePoint) + position; 
            var closeAngleLine = parentTransform.TransformDirection(closeAnglePoint) + position;

            Handles.color = new Color(1, 1, 1, 0.1f);
            // A faint sector covers the whole open range, starting at the Offset line and sweeping
            // OpenAngle degrees about the door's up axis.
            Handles.DrawSolidArc(position, 
                _interactionConfig.DoorTransform.up, 
                offsetLine - _interactionConfig.DoorTransform.position, 
                _interactionConfig.OpenAngle,
                radius);
            
            Handles.color = new Color(1, 1, 1, 0.5f);
            
            // A brighter sector runs from the close line to the visualise line. In the example it
            // sweeps 75 minus 39, which is 36 degrees; when Visualise is below CloseAngle the
            // sweep is negative and the sector turns the other way.
            Handles.DrawSolidArc(position, 
                _interactionConfig.DoorTransform.up, 
                closeAngleLine - _interactionConfig.DoorTransform.position,
                visualisePointAngle - closeAnglePointAngle,
                radius);

            Handles.color = Color.blue;
            Handles.DrawLine(position, offsetLine);
            Handles.DrawLine(position, openAngleLine);
            Handles.DrawLine(position, visualizeLine);

            Handles.color = Color.green;
            Handles.DrawLine(position, closeAngleLine);
            
            // The close marker, a green sphere labelled C, is drawn only on repaint events.
            Handles.SphereHandleCap(0, 
                closeAngleLine, 
                Quaternion.identity, 
                0.1f, 
                EventType.Repaint);
            
            Handles.Label(closeAngleLine, "C", handLabel);

            Handles.color = Color.blue;
            Handles.DrawWireArc(position, 
                _interactionConfig.DoorTransform.up, 
                offsetLine - _interactionConfig.DoorTransform.position, 
                _interactionConfig.OpenAngle,
                radius);
            
            Handles.SphereHandleCap(0, 
                visualizeLine, 
                Quaternion.identity, 
                0.1f, 
                EventType.Repaint);

            Handles.Label(visualizeLine, "V", handLabel);

            // The door faces away from the V marker, then turns DoorOffset degrees about world up.
            // This runs on every scene GUI call while VR preview is on, overwriting any other
            // rotation.
            _interactionConfig.DoorTransform.rotation = Quaternion.LookRotation(position - visualizeLine, _interactionConfig.DoorTransform.up) * Quaternion.Euler(Vector3.up * _interactionConfig.DoorOffset);
        }
        
        /// <summary>
        /// Maps degrees to a unit vector in the XZ plane measured from +Z toward +X: 0 gives
        /// (0,0,1), 90 gives (1,0,0).
        /// </summary>
        private Vector3 GetPointByAngle(float angle)
        {
            return new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad), 0, Mathf.Cos(angle * Mathf.Deg2Rad));
        }
        
        /// <summary>
        /// The full reset used for the NONE type and when the door transform is missing; it resets
        /// rotation before clearing both groups.
        /// </summary>
        private void ClearDoorSettings()
        {
            _interactionConfig.ResetRotationValue();
            ClearDoor2DSettings();
            ClearDoorVRSettings();
        }
        
        /// <summary>
        /// Also nulls the mesh reference, so any path that clears 2D settings drops the selected
        /// mesh as well.
        /// </summary>
        private void ClearDoor2DSettings()
        {
            _interactionConfig.IsVisualise2DMode = false;
            _interactionConfig.DoorMeshTransform = null;
            _interactionConfig.IsDoorOpened2DMode = false;
            _interactionConfig.Angle = 0;
        }
        
        /// <summary>
        /// Also nulls the handle reference, so the VR controls stay hidden until a handle is picked
        /// again.
        /// </summary>
        private void ClearDoorVRSettings()
        {
            _interactionConfig.IsVisualiseVRMode = false;
            _interactionConfig.DoorHandleTransform = null;
            _interactionConfig.Offset = 0;
            _interactionConfig.OpenAngle = 0;
            _interactionConfig.CloseAngle = 0;
            _interactionConfig.DoorOffset = 0;
            _interactionConfig.Visualise = 0;
        }

        /// <summary>
        /// Must run before either GUI method, since both use the config and slider fields without
        /// null checks.
        /// </summary>
        public override void OnInit(BuildingInteractionConfigBase interactionConfig)
        {
            _interactionConfig = interactionConfig as DoorInteractionConfig;
            // The door root is always the object the config component sits on, and the mesh and
            // handle selection windows browse from it.
            _interactionConfig.DoorTransform = _interactionConfig.transform;
            _doorRotationAngleValue = new CustomSliderField();
            _VROfftet = new CustomSliderField();
            _VROpenAngle = new CustomSliderField();
            _VRCloseAngle = new CustomSliderField();
            _VRDoorOffset = new CustomSliderField();
            _VRVisualise = new CustomSliderField();
        }
    }
}
