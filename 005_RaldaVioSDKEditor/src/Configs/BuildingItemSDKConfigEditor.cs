/*
 * Provides the Unity inspector for building item bundle configs. When enabled it prepares the
 * config: it copies the stereo rendering path, ensures an attributes container exists, runs the
 * extension's import, model and interaction checks, and loads the warning icon. Each GUI pass then
 * draws the numbered sections, the preview, the LOD and interaction setup, and the build controls.
 * Binding a scene object to an interaction spans several calls: DrawInteraction records the entry
 * in _selectedObj, then either SelectObj runs directly or a selection window calls back into
 * OnSelected, which adds and initializes the matching config component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.Bundles.BuildingItems;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.BuildingInteraction;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Windows;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs
{
    /// <summary>
    /// Registers this editor for BuildingItemSDKConfig components; the base class supplies Target,
    /// BundleConfig, Extension and the section drawing helpers used below.
    /// </summary>
    [CustomEditor(typeof(BuildingItemSDKConfig))]
    public class BuildingItemSDKConfigEditor : BundleSDKConfigEditorBase<BuildingItemSDKConfig, BuildingItemConfig,
        BuildingItemSDKConfigExtension>
    {
        /// <summary>
        /// Icon shown next to interaction rows and headers, with the problem text as its tooltip.
        /// </summary>
        private Texture _warningIcon;
        /// <summary>
        /// Interaction entry being bound to a scene object; it is set before SelectObj or the
        /// selection window runs, because SelectObj and OnSelected act only on this field.
        /// </summary>
        private BuildingInteractionObject _selectedObj;
        /// <summary>
        /// True while the add-interaction controls are shown; during that time DrawItemInteraction
        /// hides the existing interaction rows.
        /// </summary>
        private bool _isAddInteraction;
        private BuildingInteractionType _addedInteractionType;
        /// <summary>
        /// Passed by reference to DrawPreviewPictureSection, so it keeps its value between GUI
        /// passes.
        /// </summary>
        private Texture2D LastPreviewImage = null;
        private bool toggleHelpLOD;
        /// <summary>
        /// Active state seen on the previous DrawGUI pass, used to detect a change from inactive to
        /// active.
        /// </summary>
        private bool LastActiveState;

        public override void OnEnable()
        {
            base.OnEnable();
            // Stores the stereo rendering path as its integer enum value.
            BundleConfig.RenderingPath = (int)PlayerSettings.stereoRenderingPath;

            _warningIcon = (Texture)EditorGUIUtility.Load("2021_warning.png");

            // Creates the container before DetectAttributes runs, because DetectAttributes skips
            // initialization when Attributes is null.
            if (BundleConfig.Attributes == null)
                BundleConfig.Attributes = new AttributesContainer();

            // Runs the import settings check, attribute detection, model info detection and
            // cleanup of unconnected interactions, in that order, each time the inspector is
            // enabled.
            Extension.CheckImportSettings();

            DetectAttributes();
            Extension.DetectModelGeneralInfo();
            Extension.ClearUnconnectedInteractions();
        }

        public override void ValidateBundleConfig()
        {
            base.ValidateBundleConfig();

            // Adds a warning tied to the config's GameObject when the extension reports that
            // interaction setup is incomplete.
            if (!Extension.IsAllInteractionSetupDone())
                IssuesCollector.AddIssue(new IssueInfo("Render Queue Interactions", "All Interactions have been setup!", IssueType.Warning, BundleConfig.gameObject));
            if (Target.WarningPropertiesMaterialNames != null && Target.WarningPropertiesMaterialNames.Count > 0)
            {
                // Joins the names with commas; for materials "A" and "B" the text begins
                // "Material: A, B" followed by a Shader line listing the extension's snippet
                // properties.
                string effectedMaterials = "Material: " + string.Join(", ", Target.WarningPropertiesMaterialNames.ToArray()) +
                                           "\nShader: " + string.Join(", ", Extension.SnippetProperties) +
                                           "\nWill be automatically converted to compatible during project building.";
                IssuesCollector.AddIssue(new IssueInfo("Incompatible Shaders", effectedMaterials, IssueType.Warning));
            }

            Extension.CheckLongAnimations();
        }

        public override void DetectAttributes()
        {
            base.DetectAttributes();
            var container = BundleConfig.Attributes;
            // Uses the building item attribute enum as the attribute set and passes the extension;
            // the null-conditional skips this when no container exists.
            container?.InitializeContainer(typeof(BuildingItemAttributeType), Extension);
        }

        public override void DrawGUI()
        {
            // Set by the preview section when the user asks for a new preview, which is then
            // captured with a temporary camera.
            var overrideCurrentPreview = false;

            DrawTitlePicture();
            // The integer arguments number the sections 1 to 6 in drawing order; DrawSubcategory
            // and DrawAdvanceTab supply 3 and 4.
            DrawCommonInfosSection(ref Target.AssetName, ref Target.AssetDescription,1);

            DrawPreviewPictureSection(ref Target.PreviewTexture, ref LastPreviewImage, 
                                      ref overrideCurrentPreview, 2);
            if (overrideCurrentPreview)
                CapturePreviewPictureWithTempCamera(ref Target.PreviewTexture);

            DrawSubcategory();

            DrawAdvanceTab();

            DrawAttributes(5);
            DrawTags(6);

            DisplayBounds();
            DrawLastBuildSize();

            DrawBuildAndUploadButton();

            // Attributes and model info are detected again when any control changed, when the
            // object has just become active, or when animator settings changed.
            if (GUI.changed ||
                (!LastActiveState && Target.isActiveAndEnabled) ||
                AnimatorSettingsAreChanged())
            {
                CkeckBuildingItem();
            }

            // Updated after the check so that only the pass where the object turns active triggers
            // detection, and later passes do not.
            LastActiveState = Target.isActiveAndEnabled;
        }

        /// <summary>
        /// Runs attribute detection and model info detection again after the item changes.
        /// </summary>
        private void CkeckBuildingItem()
        {
            DetectAttributes();
            Extension.DetectModelGeneralInfo();
        }

        private void DrawSubcategory()
        {
            BeginSection("SubCategory", 3);
            // Writes the popup value straight back to the config on every GUI pass.
            BundleConfig.Subcategory =
                (BuildingItemsSubcategoryType)EditorGUILayout.EnumPopup("SubCategory",
                                                                        BundleConfig.Subcategory);

            EndSection();
        }

        private void DrawLodSetup()
        {
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);

            GUIHelper.DrawOpenButton("Setup Simplified LOD", ref Target.IsOpenSimplifiedLOD,
                                     EditorStyles.boldLabel);
            if (Target.IsOpenSimplifiedLOD)
            {
                GUILayout.Space(5);

                EditorGUILayout.HelpBox("Simplified object show only from long distance.", MessageType.Info);

                GUILayout.Space(5);

                // Allows scene objects because the LOD object must be a child in the hierarchy.
                Transform lodObject = (Transform)EditorGUILayout.ObjectField("LOD Object", 
                                                                             BundleConfig.LODObject,
                                                                             typeof(Transform), 
                                                                             true);

                // Runs on every GUI pass while the foldout is open, so the LOD object is set up
                // again or cleared on each draw.
                if (lodObject != null)
                {
                    // Only a direct child passes; a grandchild of Target has a different parent,
                    // so it logs an error and the LOD object is cleared.
                    if (lodObject.parent != null && lodObject.parent.Equals(Target.transform))
                    {
                        Extension.SetupLodObject(lodObject);
                    }
                    else
                    {
                        Debug.LogError("LOD object must be the child of Attachment object!");
                        Extension.ClearLodObject();
                    }
                }
                else
                {
                    Extension.ClearLodObject();
                }
            }

            EditorGUILayout.EndVertical();
        }

        private void DrawItemInteraction()
        {
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);
            EditorGUILayout.BeginHorizontal();

            GUIHelper.DrawOpenButton("Interactions Objects", ref Target.IsOpenInteractions,
                                     EditorStyles.boldLabel);

            // The warning icon appears only when the foldout is closed, so incomplete setup stays
            // visible while the list is collapsed.
            if (!Target.IsOpenInteractions && !Extension.IsAllInteractionSetupDone())
            {
                GUILayout.Label(new GUIContent(_warningIcon, "All Interactions have been setup!"),
                                GUILayout.Width(20), GUILayout.Height(20));
            }

            EditorGUILayout.EndHorizontal();

            if (Target.IsOpenInteractions)
            {
                GUILayout.Space(5);

                // With no interactions, only the add control is drawn.
                if (Target.IsEmptyInteractions())
                {
                    AddInteractionObj();
                }
                else
                {
                    EditorGUILayout.BeginVertical();

                    if (!_isAddInteraction)
                    {
                        for (var i = 0; i < BundleConfig.InteractionsObj.Count; i++)
                        {
                            BuildingInteractionObject interactionObj = DrawInteraction(BundleConfig.InteractionsObj[i]);
                            // A null result means the row's delete button was pressed.
                            if (interactionObj == null)
                            {
                                // Stops the loop after removing the entry, because the rest of the
                                // list has shifted down one index.
                                BundleConfig.InteractionsObj.RemoveAt(i);
                                break;
                            }
                            
                            BundleConfig.InteractionsObj[i] = interactionObj;
                        }
                    }

                    AddInteractionObj();
                    EditorGUILayout.EndVertical();
                }
            }

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Draws one interaction row and returns the entry, or null when the user deletes it. The
        /// object field is read-only, so an object can only be bound through the Setup or E
        /// buttons.
        /// </summary>
        private BuildingInteractionObject DrawInteraction(BuildingInteractionObject interactionObj)
        {
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);
            EditorGUILayout.BeginHorizontal();

            EditorGUI.BeginDisabledGroup(true);
            interactionObj.InteractionObj =
                (GameObject)EditorGUILayout.ObjectField("Interaction Object",
                                                        interactionObj.InteractionObj,
                                                        typeof(GameObject),
                                                        true);
            EditorGUI.EndDisabledGroup();

            // Validate returns a flag and a message; the message becomes the warning icon's
            // tooltip when the flag is false.
            var validateState = interactionObj.Validate();
            if (!validateState.Item1)
            {
                GUILayout.Label(new GUIContent(_warningIcon, validateState.Item2), GUILayout.Width(20),
                                GUILayout.Height(20));
            }

            EditorGUILayout.BeginVertical(GUILayout.Width(60));

            GUILayout.FlexibleSpace();

            if (interactionObj.IsHaveInteractionObj())
            {
                if (GUILayout.Button(new GUIContent("Setup", "Setup Interaction Config")))
                {
                    // Binds the row's own object first when it has no config yet, so the config
                    // window receives a config.
                    if (!interactionObj.IsHaveInteractionConfig())
                    {
                        _selectedObj = interactionObj;
                        SelectObj(interactionObj.InteractionObj);
                    }

                    (WindowGenerator
                        .GenerateSDKWindow(SDKWindowType.BUILDING_INTERACTION) as BuildingInteractionWindow)
                       .Setup(interactionObj.InteractionConfig);
                }
            }
            else
            {
                if (GUILayout.Button(new GUIContent("E", "Select Object")))
                {
                    // Records the row before opening the picker, so OnSelected knows which entry
                    // to bind; the picker is limited to Target's hierarchy and filtered by
                    // IsCanSelect.
                    _selectedObj = interactionObj;
                    (WindowGenerator
                        .GenerateSDKWindow(SDKWindowType.SELECT_OBJECT) as SelectObjectWindow)
                       .Setup(Target.transform, OnSelected, IsCanSelect);
                }
            }

            GUILayout.FlexibleSpace();

            EditorGUILayout.EndVertical();

            EditorGUILayout.BeginVertical(GUILayout.Width(20));

            GUILayout.FlexibleSpace();

            if (GUILayout.Button(new GUIContent("X", "Delete object")))
            {
                // Clears and destroys the config component before the entry is removed from the
                // list.
                if (interactionObj.InteractionConfig != null)
                {
                    interactionObj.InteractionConfig.Clear();
                    DestroyImmediate(interactionObj.InteractionConfig);
                }

                // Closes the two verticals and the horizontal opened above before returning early,
                // so the layout Begin and End calls stay balanced.
                EditorGUILayout.EndVertical();
                EditorGUILayout.EndHorizontal();
                EditorGUILayout.EndVertical();
                return null;
            }

            GUILayout.FlexibleSpace();

            EditorGUILayout.EndVertical();

            EditorGUILayout.EndHorizontal();
            EditorGUILayout.EndVertical();
            return interactionObj;
        }

        /// <summary>
        /// Selection filter for the picker: it rejects any transform the extension already reports
        /// as holding an interaction, and returns the reason as the message.
        /// </summary>
        private (bool, string) IsCanSelect(Transform arg)
        {
            if (Extension.IsContainsInteractionObj(arg))
                return (false, "This object contains interaction!");
            
            return (true, string.Empty);
        }

        private void OnSelected(Transform obj)
        {
            // Ignores the callback when no entry has been recorded.
            if (_selectedObj == null)
                return;

            SelectObj(obj.gameObject);
        }

        /// <summary>
        /// Assigns the object to _selectedObj, adds a DoorInteractionConfig or
        /// SittingInteractionConfig component that matches the entry's type, and initializes that
        /// config with the entry.
        /// </summary>
        private void SelectObj(GameObject selectedObject)
        {
            _selectedObj.InteractionObj = selectedObject;

            var interactionType = _selectedObj.InteractionType;

            if (interactionType == BuildingInteractionType.Door)
            {
                _selectedObj.InteractionConfig =
                    _selectedObj.InteractionObj.AddComponent<DoorInteractionConfig>();
            }
            else if (interactionType == BuildingInteractionType.Sitting)
            {
                _selectedObj.InteractionConfig =
                    _selectedObj.InteractionObj.AddComponent<SittingInteractionConfig>();
            }
            
            _selectedObj.InteractionConfig.Init(_selectedObj);
        }

        /// <summary>
        /// Two-state control: a single button switches to add mode, and add mode shows a type popup
        /// with Add and Dismiss buttons.
        /// </summary>
        private void AddInteractionObj()
        {
            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();

            if (_isAddInteraction)
            {
                EditorGUILayout.BeginVertical();
                EditorGUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.Label("Type =>");
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();

                EditorGUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                _addedInteractionType =
                    (BuildingInteractionType)EditorGUILayout.EnumPopup(_addedInteractionType,
                                                                       GUILayout.Width(120));
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();

                EditorGUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                if (GUILayout.Button("Add Interaction Object", GUILayout.Width(120)))
                {
                    // None is rejected with a warning, and the three groups opened above are
                    // closed before the early return.
                    if (_addedInteractionType == BuildingInteractionType.None)
                    {
                        Debug.LogWarning("Type of interaction object must not be None!");
                        EditorGUILayout.EndHorizontal();
                        EditorGUILayout.EndVertical();
                        EditorGUILayout.EndHorizontal();
                        return;
                    }

                    // Leaves add mode and creates the list if it does not exist, then appends a
                    // new unbound entry of the chosen type.
                    _isAddInteraction = false;
                    if (BundleConfig.InteractionsObj == null)
                        BundleConfig.InteractionsObj = new List<BuildingInteractionObject>();
                    BundleConfig.InteractionsObj.Add(new BuildingInteractionObject(_addedInteractionType));
                }

                GUILayout.Space(5);
                if (GUILayout.Button("Dismiss Interaction Object", GUILayout.Width(120)))
                {
                    _isAddInteraction = false;
                }

                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();

                EditorGUILayout.EndVertical();
            }
            else
            {
                if (GUILayout.Button("Add Interaction Object", GUILayout.Width(120)))
                {
                    _isAddInteraction = true;
                }
            }

            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();
        }

        private void DrawAdvanceTab()
        {
            BeginSection("Advanced Setting", 4);

            EditorGUILayout.BeginVertical(EditorStyles.helpBox);
            // Foldout that only shows help text; the LOD object itself is chosen in DrawLodSetup.
            GUIHelper.DrawOpenButton("Simplified LOD Mesh", ref toggleHelpLOD, EditorStyles.boldLabel);

            if (toggleHelpLOD)
            {
                EditorGUILayout.HelpBox(
                    "When you create a simplified version of the object, the original will disappear from the build object, and will be only visible from a lower level of detail (LOD 1).\nOptimizes the number of draw calls on an object.",
                    MessageType.Info);
            }

            EditorGUILayout.EndVertical();

            // Draws the LOD setup and interaction setup inside the Advanced Setting section, after
            // the help box.
            DrawLodSetup();
            DrawItemInteraction();

            EndSection();
        }
    }
}
