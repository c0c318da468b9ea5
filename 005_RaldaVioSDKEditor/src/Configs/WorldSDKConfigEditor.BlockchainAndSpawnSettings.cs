/*
 * Draws the blockchain and world-size choice, the assembly creation form, the scripting section
 * and the spawn and respawn settings, and fetches world limitations. GetWorldLimitations sends a
 * request whose reply goes to OnHandleWorldLimitation. The blockchain section reads
 * Target.WorldLimitations and OwnedWorldSizes, then writes the chosen size, replace flag and world
 * id back to Target. _doReplaceExistingWorldLast holds the replace flag from the previous redraw,
 * so the replaceable list is refreshed only in the pass where replace mode turns on.
 * CaptureWorld360 builds a temporary camera, fills the cubemap through CapturePreview360Picture
 * and destroys the camera again.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using RaldaVio.Bundles.Blockchain;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Worlds;
using RaldaVio.Helpers;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.UIToolkitWindows;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Managers;
using RaldaVio.SDK.Validation;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using SizeConverter = RaldaVio.Common.SizeConvert.SizeConverter;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class WorldSDKConfigEditor : BundleSDKConfigEditorBase<WorldSDKConfig, WorldConfig, WorldSDKConfigExtension>
    {
        #region Fields Drawing Methods

        private void DrawBlockchainSelection()
        {
            BeginSection("Blockchain and Asset Selection", 1);
            // Without login the section is closed early, so the limitation and replace controls
            // below are never drawn.
            if (!DataController.IsHaveToken)
            {
                EditorGUILayout.HelpBox("You need to log in to you account to view and get your donated world tokens.", MessageType.Warning);
                EndSection();
                return;
            }

            // Refresh empties the owned tokens and requests the limitations again; the new data
            // arrives asynchronously.
            if (GUILayout.Button(new GUIContent("Refresh Owned Tokens"), GUILayout.Width(80)))
            {
                Target.OwnedTokens.Clear();
                GetWorldLimitations();
            }

            // When HasOnlyFreeUsage is false, the user picks among the blockchains already used.
            // When it is true, the blockchain is forced to Free on every redraw.
            if (!Target.WorldLimitations.HasOnlyFreeUsage())
            {
                EditorGUILayout.HelpBox("Not enough usage to publish to any blockchain, with donated or free usages info.\nPlease buy a world on any blockchain.", MessageType.Info);
                var usedBlockchainsWhileDonated = Target.WorldLimitations.GetUsedBlockchainTypes();
                if (usedBlockchainsWhileDonated.Count > 0)
                {
                    var blockchainDisplays = usedBlockchainsWhileDonated.Select(x => x.ToString()).ToArray();
                    // IndexOf gives -1 when the current blockchain is not in the list, and
                    // Mathf.Max turns that into 0, so the popup shows the first entry.
                    var selectedIndex = Mathf.Max(0, usedBlockchainsWhileDonated.IndexOf(Target.blockchainType));
                    EditorGUI.BeginChangeCheck();
                    selectedIndex = EditorGUILayout.Popup("Preferred Blockchain", selectedIndex, blockchainDisplays);
                    if (EditorGUI.EndChangeCheck())
                    {
                        // A new blockchain rebuilds the size list and takes its first entry;
                        // OwnedWorldSizes[0] exists because UpdateAvailableWorldType adds S when
                        // nothing matches. Clearing _doReplaceExistingWorldLast makes the
                        // replaceable list refresh at the end of this pass if replace mode is on.
                        Target.blockchainType = usedBlockchainsWhileDonated[selectedIndex];
                        UpdateAvailableWorldType();
                        Target.SelectedIndexForSize = 0;
                        Target.WorldSizeType = Target.OwnedWorldSizes[0];
                        _doReplaceExistingWorldLast = false;
                    }
                }
                else
                {
                    EditorGUILayout.LabelField("Preferred Blockchain", "No blockchain used yet");
                }
            }
            else
            {
                Target.blockchainType = BlockchainType.Free;
            }

            (bool doShowMessage, string message) usageInfo = (false, string.Empty);
            // Free usage shows the free count and size limit. Paid usage reads the count for the
            // chosen blockchain and size index.
            if (Target.blockchainType == BlockchainType.Free)
            {
                GUILayout.Space(5);
                var freeLimitations = Target.WorldLimitations.Free;
                usageInfo = Extension.GetWorldsUsageInfo(freeLimitations.Count, freeLimitations.MaxCount);
                EditorGUILayout.LabelField(
                    $"{freeLimitations.Count}/{freeLimitations.MaxCount} Worlds Uploaded");
                EditorGUILayout.LabelField(
                    $"World Size (MB): {SizeConverter.FormatSize(freeLimitations.AvailableSize)}");
            }
            else
            {
                EditorGUI.BeginChangeCheck();
                Target.SelectedIndexForSize = EditorGUILayout.Popup("World Size", Target.SelectedIndexForSize, _ownedWoldSizeDisplay);
                if (EditorGUI.EndChangeCheck())
                {
                    Target.WorldSizeType = Extension.SelectedWorldType;
                    _doReplaceExistingWorldLast = false;
                }
                // The size is read back from the extension on every redraw, not only on change, so
                // it follows the index even when the index was set elsewhere.
                Target.WorldSizeType = Extension.SelectedWorldType;

                // Display Limitations and Remaining Usage by the selected world size
                var worldSizeInfo = 
                    Target.WorldLimitations.Paid.GetWorldSizeInfo(Target.blockchainType, Target.SelectedIndexForSize);
                usageInfo = Extension.GetWorldsUsageInfo(worldSizeInfo.Count, worldSizeInfo.MaxCount);
                
                if (Target.WorldSizeType != BaseWorldType.Free)
                {
                    GUILayout.Space(5);
                    EditorGUILayout.LabelField(
                        $"{worldSizeInfo.Count}/{worldSizeInfo.MaxCount} Worlds Uploaded");
                }
            }

            // GetWorldsUsageInfo returns an optional warning text and whether the replace controls
            // should appear.
            if (!string.IsNullOrEmpty(usageInfo.message))
                EditorGUILayout.HelpBox(usageInfo.message, MessageType.Warning);

            if (usageInfo.doShowMessage)
            {
                // User can overwrite an existing world with the new one, or add new one
                EditorGUI.BeginChangeCheck();
                Target.DoReplaceExistingWorld = EditorGUILayout.Toggle("Replace Existing World", Target.DoReplaceExistingWorld);
                if (EditorGUI.EndChangeCheck())
                {
                    // Turning replace off resets the world index and id to 0, so no earlier
                    // selection is kept for the upload.
                    if (!Target.DoReplaceExistingWorld)
                    {
                        Target.SelectedIndexForWorldToReplace = 0;
                        Target.WorldIdForUpload = 0;
                    }
                    Target.CheckAssemblyAvailability();
                }
                    
                if (Target.DoReplaceExistingWorld)
                {
                    EditorGUI.BeginChangeCheck();
                    Target.SelectedIndexForWorldToReplace = EditorGUILayout.Popup("Select World", Target.SelectedIndexForWorldToReplace, _uploadedWorldsDisplay);
                    if (EditorGUI.EndChangeCheck())
                    {
                        // GetWorldId turns the new popup index into the world id to upload to.
                        Target.WorldIdForUpload = GetWorldId();
                        Target.CheckAssemblyAvailability();
                    }
                }
            }

            EndSection();

            // Edge check: the list refreshes only on the pass where the flag goes from false to
            // true, not on every redraw. The world size in MB is recalculated on every pass.
            if (Target.DoReplaceExistingWorld && !_doReplaceExistingWorldLast)
                UpdateReplacableWorldList();
            _doReplaceExistingWorldLast = Target.DoReplaceExistingWorld;
            Target.CalculateWorldSizeMB();
        }
        
        /// <summary>
        /// Creation form. The download button creates the asmdef only when this pass's validation
        /// passed. OnAssemblyCreatedCallback then leaves creation mode and relists the assemblies.
        /// The back button leaves creation mode without creating anything.
        /// </summary>
        private void DrawAssemblyCreatingState()
        {
            // Starts true and is overwritten by DrawInputField, so the button uses the validation
            // from this same pass.
            var isValid = true;
            GUILayout.Space(10);
            EditorGUILayout.HelpBox("This is optional with Visual Scripting, but it will let you use C# Scripts together with Visual Scripting", MessageType.Info);
            GUILayout.Space(5);
            EditorGUILayout.HelpBox("Scripts placed inside the created assembly folder will be compiled into the world's assembly.", MessageType.Info);
            GUILayout.Space(5);
            DrawInputField(ref _creationAssemblyName, ref isValid, "Assembly Name", WorldScriptingHelper.ASSEMBLY_CHARACTER_LIMIT);
            GUILayout.Space(5);
            EditorGUILayout.BeginHorizontal();
            if (GUILayout.Button(new GUIContent("Download C# Scripting Kit"), GUILayout.Width(190)))
            {
                if (isValid)
                {
                    AssemblyCreator.CreateAsmdefFile(_creationAssemblyName, OnAssemblyCreatedCallback);
                }
                else
                {
                    Debug.LogError("Assembly Name is Invalid");
                }
            }

            GUILayout.FlexibleSpace();
            if (GUILayout.Button(new GUIContent("Back to Visual Scripting"), GUILayout.Width(190)))
            {
                Target.AssemblyVisualise = false;
            }
            EditorGUILayout.EndHorizontal();
            GUILayout.Space(10);
        }

        private void DrawScriptingLogic()
        {
            // Section order 7, with DrawVisualScripting as its "?" action. The bridge drawer's own
            // BeginSection and EndSection pairs end up nested inside this section.
            BeginSection("Scripting Logic", 7, DrawVisualScripting);
            DrawBridgeScripting();
            DrawCSharpSripting();
            EndSection();
        }

        private void OnDownloadBridgeFinished(bool result, string message)
        {
            // The error popup shows only on failure. The refresh and repaint run either way, so
            // the bridge section checks the dll on disk again.
            if (!result)
            {
                WindowPopUpInfo.ShowError("Kit Download Error", message);
            }

            AssetDatabase.Refresh();
            Repaint();
        }

        /// <summary>
        /// Validation runs on the full typed text before it is cut, so the error describes what was
        /// entered. The text is then cut to characterLimit; with a limit of 20 and 25 characters
        /// typed, the first 20 are kept.
        /// </summary>
        protected void DrawInputField(ref string inputString, ref bool isValid, string label, int characterLimit)
        {
            var style = new GUIStyle(EditorStyles.textField)
            {
                alignment = TextAnchor.MiddleCenter
            };
            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.LabelField(label);
            EditorGUI.BeginDisabledGroup(true);
            // inputString must not be null, because its Length is read here.
            var charLen = inputString.Length;
            EditorGUILayout.TextField(charLen + "/" + WorldScriptingHelper.ASSEMBLY_CHARACTER_LIMIT, style, GUILayout.Width(60));
            EditorGUI.EndDisabledGroup();
            EditorGUILayout.EndHorizontal();
            inputString = EditorGUILayout.TextField(inputString);
            var validity = Extension.ValidateAssemblyString(inputString, false);
            isValid = validity.Item1;
            if (!isValid)
            {
                EditorGUILayout.HelpBox(validity.Item2, MessageType.Error);
            }
            inputString = inputString.Substring(0, Mathf.Min(characterLimit, inputString.Length));
        }

        #endregion


        #region Drawing Functions

        /// <summary>
        ///     Gets the world limitation info for the current token
        /// </summary>
        private void GetWorldLimitations()
        {
            // Does nothing when the user is not logged in. The reply is handled by
            // OnHandleWorldLimitation, not here.
            if (!DataController.IsHaveToken) return;
            NetworkManager.CreateGetRequest(UrlHelper.GetWorldLimitations,
                OnHandleWorldLimitation, DataController.Token, null, null);
        }
        
        /// <summary>
        /// Same rebuild as UpdateAvailableWorldType, except that BaseWorldType.Free is the fallback
        /// when no token matches the blockchain.
        /// </summary>
        private void UpdateOwnedWorldSizes()
        {
            Target.OwnedWorldSizes.Clear();
            foreach (var worldType in Target.OwnedTokens)
            {
                if (worldType.BlockchainType != Target.blockchainType) continue;
                Target.OwnedWorldSizes.Add(worldType.WorldType);
            }

            if (Target.OwnedWorldSizes.Count == 0)
            {
                Target.OwnedWorldSizes.Add(BaseWorldType.Free);
                Target.SelectedIndexForSize = 0;
            }
            
            Target.OwnedWorldSizes.Sort();
            _ownedWoldSizeDisplay = Target.OwnedWorldSizes.Select(x => x.ToString()).ToArray();
        }

        /// <summary>
        ///     Draws spawn point editor including the respawn point
        /// </summary>
        private void DrawSpawnSettings()
        {
            BeginSection("World Spawner and Respawn Settings", 6);
            EditorGUILayout.BeginHorizontal();
            {
                EditorGUILayout.BeginVertical();
                {
                    // The position is editable only while EditSpawnPoint is on. Otherwise it is
                    // shown rounded to two decimals, so 1.23456 shows as 1.23.
                    if (EditSpawnPoint)
                    {
                        BundleConfig.SpawnPointPos = EditorGUILayout.Vector3Field("Spawn Point Position", BundleConfig.SpawnPointPos);
                    }
                    else
                    {
                        EditorGUILayout.LabelField("Spawn Point",
                            $"X: {Math.Round(BundleConfig.SpawnPointPos.x, 2)} " +
                            $"Y: {Math.Round(BundleConfig.SpawnPointPos.y, 2)} " +
                            $"Z: {Math.Round(BundleConfig.SpawnPointPos.z, 2)}");
                    }
                }
                EditorGUILayout.EndVertical();

                EditorGUILayout.BeginVertical(GUILayout.Height(100), GUILayout.Width(50));
                {
                    GUILayout.FlexibleSpace();
                    GUILayout.Space(5);
                    var lockContent = EditSpawnPoint
                        ? new GUIContent(_lockIcon, "Lock Spawn Point Editor")
                        : new GUIContent(_unlockIcon, "Unlock Spawn Point Editor");
                    if (GUILayout.Button(lockContent, GUILayout.Height(100), GUILayout.Width(50)))
                    {
                        EditSpawnPoint = !EditSpawnPoint;
                        GUI.FocusControl(null); //To deselect input on lock button press
                    }
                    GUILayout.FlexibleSpace();
                }
                EditorGUILayout.EndVertical();
            }
            EditorGUILayout.EndHorizontal();

            // The slider gets 360 as its left value and 0 as its right value, so it runs from 360
            // down to 0.
            BundleConfig.SpawnPointDirection = EditorGUILayout.Slider("Up Direction", BundleConfig.SpawnPointDirection, 360, 0);
            GUILayout.Space(5);
            BundleConfig.RespawningBehavior = (RespawningBehaviorType)EditorGUILayout.EnumPopup("Respawning Behavior", BundleConfig.RespawningBehavior);

            // The height limit and its show or hide button appear only when respawn height
            // checking is not disabled.
            if (BundleConfig.RespawningBehavior != RespawningBehaviorType.DisableRespawnHeightChecking)
            {
                EditorGUILayout.BeginHorizontal();
                {
                    BundleConfig.RespawnHeightY = EditorGUILayout.FloatField("Respawn Y Limit", BundleConfig.RespawnHeightY);

                    EditorGUILayout.BeginVertical(GUILayout.Height(30), GUILayout.Width(200));
                    {
                        GUILayout.FlexibleSpace();
                        GUILayout.Space(5);
                        var showContent = ShowRespawnHeight
                            ? new GUIContent(_hideIcon, "Hide the respawn height")
                            : new GUIContent(_showIcon, "Show the respawn height");
                        if (GUILayout.Button(showContent, GUILayout.Height(30), GUILayout.Width(200)))
                        {
                            ShowRespawnHeight = !ShowRespawnHeight;
                        }
                        GUILayout.FlexibleSpace();
                    }
                    EditorGUILayout.EndVertical();
                }
                EditorGUILayout.EndHorizontal();
            }
            EndSection();
        }

        /// <summary>
        ///     Captures the 360 view of the world from the given position
        /// </summary>
        /// <param name="outCubemapTexture">Captured result</param>
        /// <param name="position">Capture position</param>
        private void CaptureWorld360(ref Cubemap outCubemapTexture, Vector3 position)
        {
            #region Capture 360

            // Temporary camera at the capture position, with post-processing, NaN stopping,
            // high-quality SMAA and dithering. The cubemap passed by ref is filled by
            // CapturePreview360Picture, and the object is destroyed right away so no camera is
            // left in the scene.
            var cameraGobj = new GameObject("Perspective Capture Camera") { transform = { position = position } };
            var captureCamera = cameraGobj.AddComponent<Camera>();
            var captureCameraData = captureCamera.GetUniversalAdditionalCameraData();
            captureCameraData.renderPostProcessing = true;
            captureCameraData.stopNaN = true;
            captureCameraData.antialiasing = AntialiasingMode.SubpixelMorphologicalAntiAliasing;
            captureCameraData.antialiasingQuality = AntialiasingQuality.High;
            captureCameraData.dithering = true;
            CapturePreview360Picture(captureCamera, ref outCubemapTexture);
            DestroyImmediate(cameraGobj);

            #endregion
        }

        #endregion
    }
}
