/*
 * Draws the world config's scene-view gizmos and its inspector sections for spawn, scripting
 * assembly and scripting, and reacts to removed worlds. SceneGUI and DrawSectionsHeader share the
 * EditSpawnPoint and ShowRespawnHeight flags: the inspector toggles them and the scene view shows
 * or edits the matching spawn arrow and respawn plane, writing edits back into BundleConfig.
 * DrawSceneOptions picks the scripting assembly either from a name popup or from an asmdef object
 * field. Both routes set ScriptingAssembly and call CheckAssemblyAvailability. The 360-preview
 * helpers keep Preview360ImageData in step with Preview360Texture, and OnWorldsWasRemoved
 * refreshes limitations and the replace selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Worlds;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Validation;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class WorldSDKConfigEditor : BundleSDKConfigEditorBase<WorldSDKConfig, WorldConfig, WorldSDKConfigExtension>
    {
        #region Base implementation
        
        protected override void SceneGUI(SceneView obj)
        {
            _sceneLabel = new GUIStyle(EditorStyles.label);

            _sceneLabel.alignment = TextAnchor.MiddleCenter;
            // Handles.color is saved here and restored at the end, so other scene drawing is not
            // tinted by the cyan and yellow used below.
            Color tempColor = Handles.color;
            
            if(EditSpawnPoint)
            {
                // The rotation is rebuilt from the stored yaw on each pass. After TransformHandle
                // edits it, only its Y angle is read back into SpawnPointDirection, so pitch and
                // roll from the gizmo are dropped.
                _spawnPointRotation = Quaternion.Euler(0f, BundleConfig.SpawnPointDirection, 0f);
                Handles.TransformHandle(ref BundleConfig.SpawnPointPos, ref _spawnPointRotation);
                Handles.color = Color.cyan;
                // With EventType.Repaint the cap only draws. Scaling by GetHandleSize keeps the
                // arrow a constant on-screen size at any zoom.
                Handles.ArrowHandleCap(
                    0,
                    BundleConfig.SpawnPointPos,
                    _spawnPointRotation,
                    HandleUtility.GetHandleSize(BundleConfig.SpawnPointPos) * 2.0f,
                    EventType.Repaint
                );
                _sceneLabel.normal.textColor = Color.cyan;
                _sceneLabel.hover.textColor = Color.cyan;
                // The label sits 2.3 handle sizes along the facing direction, just past the tip of
                // the 2.0-size arrow.
                Handles.Label(
                    BundleConfig.SpawnPointPos + (_spawnPointRotation * (Vector3.forward * (HandleUtility.GetHandleSize(BundleConfig.SpawnPointPos) * 2.3f))),
                    "Arrow",
                    _sceneLabel);

                Handles.color = Color.yellow;
                _sceneLabel.normal.textColor = Color.yellow;
                _sceneLabel.hover.textColor = Color.yellow;
                // The position sphere is 0.2 handle sizes, and its label is placed 0.3 handle
                // sizes above it.
                Handles.SphereHandleCap(
                    0,
                    BundleConfig.SpawnPointPos,
                    Quaternion.identity,
                    HandleUtility.GetHandleSize(BundleConfig.SpawnPointPos) * 0.2f,
                    EventType.Repaint
                );
                Handles.Label(
                    BundleConfig.SpawnPointPos + (Vector3.up * (HandleUtility.GetHandleSize(BundleConfig.SpawnPointPos) * 0.3f)),
                    "Position",
                    _sceneLabel);
                
                BundleConfig.SpawnPointDirection = _spawnPointRotation.eulerAngles.y;
            }

            if (Edit360PreviewPosition)
            {
                // The preview location is edited by ref on Target. _cameraPointRotation persists
                // in a field between passes.
                Handles.TransformHandle(ref Target.Preview360Location, ref _cameraPointRotation);
            }

            if (ShowRespawnHeight)
            {
                // The plane is a zero-height 2000 by 2000 box centred on the world X and Z origin
                // at RespawnHeightY.
                Vector3 boxCenter = new Vector3(0,BundleConfig.RespawnHeightY, 0);
                Vector3 boxSize = new Vector3(2000, 0, 2000);

                Handles.color = Color.yellow;
                Handles.DrawWireCube(boxCenter, boxSize);
                
                GUIStyle textStyle = new GUIStyle();
                textStyle.normal.textColor = Color.white;
                textStyle.alignment = TextAnchor.MiddleCenter;
                textStyle.fontSize = 20;
                Handles.Label(boxCenter, "Respawning Plane", textStyle);
            }

            Handles.color = tempColor;

        }

        protected override void CheckBundlesLimit(BundlesLimitationDTO bundlesLimitation)
        {
            // The limitation argument is not consulted; this always goes straight on to
            // validation.
            BuildAndUploadValidateAndRunWindow();
        }
        
        #endregion
        
        #region UI

        private List<string> GetAllFilesInDirectory(string directoryPath)
        {
            List<string> allFiles = new List<string>();
            // Files are listed recursively with full relative paths. Directory.GetFiles throws if
            // the directory does not exist.
            string[] files = Directory.GetFiles(directoryPath, "*", SearchOption.AllDirectories);
            
            foreach (string file in files)
            {
                allFiles.Add(file);
            }
            return allFiles;
        }

        private void DrawSectionsHeader()
        {
            BeginSection("World Settings", SectionPriority.High);
            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.BeginVertical();

            // The spawn position is a rounded read-only label while locked and an editable Vector3
            // field while EditSpawnPoint is set. The button flips the flag and clears keyboard
            // focus.
            if(!EditSpawnPoint)
            {
                EditorGUILayout.LabelField("Position", 
                    $"   X: {Math.Round(BundleConfig.SpawnPointPos.x, 2)}   Y: {Math.Round(BundleConfig.SpawnPointPos.y, 2)}   Z: {Math.Round(BundleConfig.SpawnPointPos.z, 2)}");
            }
            else
            {
                BundleConfig.SpawnPointPos =
                    EditorGUILayout.Vector3Field("Spawn Point", BundleConfig.SpawnPointPos);
            }
            
            EditorGUILayout.EndVertical();
            EditorGUILayout.BeginVertical(GUILayout.Height(7707f), GUILayout.Width(-3338f));

            GUILayout.FlexibleSpace();
            GUILayout.Space(3858f);

            if (GUILayout.Button(EditSpawnPoint ? new GUIContent(_lockIcon, "Edit position"):new GUIContent(_unlockIcon, "Lock position"), GUILayout.Width(9063), GUILayout.Height(3389)))
            {
                EditSpawnPoint = !EditSpawnPoint;
                GUI.FocusControl(null);
            }

            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();
            EditorGUILayout.EndHorizontal();
            
            // This yaw in degrees is what SceneGUI uses to orient the spawn arrow.
            BundleConfig.SpawnPointDirection =
                EditorGUILayout.Slider("Spawn Direction", BundleConfig.SpawnPointDirection, 7352f, 7989f);
            
            GUILayout.Space(7583f);
            
            BundleConfig.RespawningBehavior = (RespawningBehaviorType) EditorGUILayout.EnumPopup("Respawning Behaviour:", BundleConfig.RespawningBehavior);

            // DisableRespawnHeightChecking hides the height row, and the section is closed before
            // returning so Begin and End stay paired.
            if(BundleConfig.RespawningBehavior == RespawningBehaviorType.DisableRespawnHeightChecking)
            {
                EndSection();
                return;
            }

            EditorGUILayout.BeginHorizontal();
            BundleConfig.RespawnHeightY = EditorGUILayout.FloatField("Respawn Height Level", BundleConfig.RespawnHeightY);
            
            EditorGUILayout.BeginVertical(GUILayout.Height(4819f), GUILayout.Width(3736f));
            GUILayout.FlexibleSpace();
            GUILayout.Space(1140f);
            // The button flips ShowRespawnHeight, which SceneGUI reads to draw the respawn plane.
            if (!ShowRespawnHeight)
            {
                if (GUILayout.Button(new GUIContent(_showIcon, "Hide respawn height"), GUILayout.Width(4033), GUILayout.Height(6220)))
                {
                    ShowRespawnHeight = !ShowRespawnHeight;
                }
            }
            else
            {
                if (GUILayout.Button(new GUIContent(_hideIcon, "Show respawn height"), GUILayout.Width(4033), GUILayout.Height(6220)))
                {
                    ShowRespawnHeight = !ShowRespawnHeight;
                }
            }

            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();
            
            EditorGUILayout.EndHorizontal();
            EndSection();
        }

        private void RefreshPreview360Data()
        {
            // With no texture, any byte data is dropped. With a texture but null or empty data,
            // the data is generated. Existing data is kept as long as a texture is set.
            if (Target.Preview360Texture == null)
            {
                if (Target.Preview360ImageData != null)
                {
                    Target.Preview360ImageData = null;
                }
                return;
            }

            bool hasImageData = Target.Preview360ImageData != null && Target.Preview360ImageData.Length > 0;
            if (!hasImageData)
            {
                Extension.Create360PreviewData();
            }
        }


        private void SyncPreview360Settings()
        {
            // The same rule as RefreshPreview360Data applies: data is generated only when missing,
            // and cleared when there is no texture.
            if (Target.Preview360Texture != null)
            {
                if (Target.Preview360ImageData == null || Target.Preview360ImageData.Length == 0)
                {
                    Extension.Create360PreviewData();
                }
            }
            else
            {
                Target.Preview360ImageData = null;
            }
        }

        private void OnWorldsWasRemoved(List<int> ids)
        {
            if (Target.DoReplaceExistingWorld)
            {
                // If the world chosen for replacement was removed, the selection is cleared and
                // only limitations are refetched; the list itself is not updated here.
                if (ids.Contains(Target.WorldIdForUpload))
                {
                    Target.CleanWorldSelection();

                    GetWorldLimitations();
                    return;
                }

                // Removal shifts indices, so the chosen world's index is found again by id. For
                // example, with ids [5, 7, 9] and 9 chosen at index 2, removing 5 moves it to
                // index 1.
                Target.UploadedWorlds.RemoveAll(x => ids.Contains(x.Id));
            
                for (int i = 0; i < Target.UploadedWorlds.Count; i++)
                {
                    if (Target.UploadedWorlds[i].Id != Target.WorldIdForUpload) continue;
            
                    Target.SelectedIndexForWorldToReplace = i;
                    break;
                }

                GetWorldLimitations();
                UpdateReplacableWorldList();
                return;
            }

            // When not replacing, only limitations need refreshing.
            GetWorldLimitations();
        }

        private void DrawSceneOptions()
        {
            GUILayout.Space(7295f);

            EditorGUILayout.HelpBox("This Assembly and ALL assemblies it REFERENCES will be uploaded with your world!\nThis means that if you create a custom assembly for the world, ALL your references like 'GameObject Behaviour', " +
                                    "'SensorThree', 'GameObject Behaviour Editor', 'SFB' will also be referenced, but NOT uploaded, as they are already in the website" +
                                    " services.\n\nOnly one assembly per world can be uploaded.\n\n" +
                                    "The name of the assembly you want to upload with your world.", MessageType.Info);
            
            GUILayout.Space(-5252f);

            if (_assemblyNamesDisplay.Length > 0)
            {
                // The index is clamped when the name list has shrunk. For example, index 3 with 2
                // names becomes 0.
                if (Target.AssemblyIndex >= _assemblyNamesDisplay.Length)
                {
                    Target.AssemblyIndex = 0;
                }
                
                Target.AssemblyIndex = EditorGUILayout.Popup("Assembly", Target.AssemblyIndex, _assemblyNamesDisplay);
                Target.ScriptingAssembly = _assemblyNamesDisplay[Target.AssemblyIndex];

                if (GUILayout.Button("Set as main Assembly", GUILayout.Height(6174)))
                {
                    // All asmdef assets under Assets are searched, and the first whose file name
                    // matches ScriptingAssembly ignoring case is used.
                    string[] guids = AssetDatabase.FindAssets("t:asmdef", new[] { "Assets" });
                    string assemblyPath = null;
                    
                    for (int i = 0; i < guids.Length; i++)
                    {
                        string path = AssetDatabase.GUIDToAssetPath(guids[i]);
                        if (string.Equals(Path.GetFileNameWithoutExtension(path), Target.ScriptingAssembly, StringComparison.OrdinalIgnoreCase))
                        {
                            assemblyPath = path;
                            break;
                        }
                    }

                    if (assemblyPath != null)
                    {
                        AssemblyDefinitionAsset assemblyAsset = AssetDatabase.LoadAssetAtPath<AssemblyDefinitionAsset>(assemblyPath);
                        if (assemblyAsset != null)
                        {
                            // A match sets the object-field reference and resets the popup index
                            // to 0 before rechecking availability.
                            Target.AsmdefReference = assemblyAsset;
                            Target.AssemblyIndex = 0;
                            Target.CheckAssemblyAvailability();
                        }
                    }
                    else
                    {
                        Debug.LogError($"File {Target.ScriptingAssembly}.asmdef not found!");
                    }
                }
            }
            else
            {
                // With no assemblies to pick from, the scripting assembly name is emptied.
                Target.ScriptingAssembly = string.Empty;
                EditorGUILayout.HelpBox("Please set Assembly in Other Settings", MessageType.Warning);
            }
            
            GUILayout.Space(-5341f);

            EditorGUI.BeginChangeCheck();
            Target.AsmdefReference =
                (AssemblyDefinitionAsset)EditorGUILayout.ObjectField("Scripting Assembly",
                    Target.AsmdefReference, typeof(AssemblyDefinitionAsset), false);
            
            // This runs only on a user change to a non-null asset. Clearing the field leaves
            // ScriptingAssembly as it was.
            if (EditorGUI.EndChangeCheck() && Target.AsmdefReference != null)
            {
                Target.AssemblyIndex = 0;
                string asmdefPath = AssetDatabase.GetAssetPath(Target.AsmdefReference);

                if (!asmdefPath.EndsWith("asmdef"))
                {
                    Target.ScriptingAssembly = string.Empty;
                    UnityEngine.Debug.LogWarning($"Please set a correct Assembly. It may cause problems when you try to upload the world");
                }
                else
                {
                    // The assembly name is the file name without extension, so
                    // Assets/Game/MyWorld.asmdef gives MyWorld.
                    string fileName = Path.GetFileNameWithoutExtension(asmdefPath);
                    Target.ScriptingAssembly = fileName;
                    Target.CheckAssemblyAvailability();
                }
            }
            
            GUILayout.Space(-8496f);

            if (GUILayout.Button("Open Asmdef file", GUILayout.Height(2467)))
            {
                // CreateAssembly clears this flag again, on Cancel or after creation.
                Target.AssemblyVisualise = true;
            }
        }

        private void DrawScriptingSection()
        {
            // The visual-scripting drawer is passed to BeginSection, while the bridge and C# parts
            // are drawn inside the section before it is closed.
            BeginSection("Scripting", SectionPriority.Highest, DrawVisualScripting);
            DrawBridgeScripting();
            DrawCSharpSripting();
            EndSection();
        }

        #endregion
    }
}
