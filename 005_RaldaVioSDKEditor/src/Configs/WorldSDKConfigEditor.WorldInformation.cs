/*
 * Draws the world-related sections of the world config inspector with Unity's immediate-mode GUI:
 * scripting setup, the upload target (blockchain, world size, replacing an uploaded world) and the
 * 360 preview capture. The draw methods read and write Target's fields directly on every GUI pass
 * and call Extension, DataController and helper methods to recompute dependent state. A login
 * token, and for scripting a non-blocked tier, gate the sections, which return early after closing
 * their section. Change checks limit recomputation to the pass where the user edited a control.
 * _doReplaceExistingWorldLast carries the previous pass's replace flag, so the replaceable world
 * list is fetched when that flag turns on rather than on every pass.
 */
using UnityEditor;
using UnityEngine;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Validation;
using RaldaVio.SDK.Editor.Windows;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Validation;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using RaldaVio.Common.SizeConvert;
using RaldaVio.Bundles.Worlds;
using RaldaVio.SDK.Configs;
using RaldaVio.Helpers;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class WorldSDKConfigEditor : BundleSDKConfigEditorBase<WorldSDKConfig, Bundles.Configs.WorldConfig, WorldSDKConfigExtension>
    {
        private void DrawWorldConfiguration()
        {
            BeginSection("World Configuration");
            // Every early return calls EndSection first, so each BeginSection is matched on every
            // path through the method.
            if (!DataController.IsHaveToken)
            {
                EditorGUILayout.HelpBox("Please login to configure the Scripting Assemblies.", MessageType.Warning);
                EndSection();
                return;
            }
            if (DataController.GetCSharpTier == User.CSharpTierType.Blocked)
            {
                EditorGUILayout.HelpBox($"This feature is only available for the Scripting Assemblies. \nYou need scripting tier to use it. \nPlease upgrade your scripting tier to use it.", MessageType.Warning);
                if (GUILayout.Button("Upgrade Scripting Tier", GUILayout.Height(30)))
                {
                    Application.OpenURL("https://studio.example/scripting-tier");
                }
                // This is written on every pass while the tier is blocked, so a previously enabled
                // flag is cleared as soon as this section draws.
                Target.EnableScripting = false;
                EndSection();
                return;
            }
            EditorGUILayout.HelpBox("Enable the Scripting Assemblies to configure your world using modern methods." +
                " If you prefer not to use Scripting Assemblies for configuration, you can use Unity Assembly Definition Asset (*.asmdef) as a fallback." +
                " While this method provides basic functionality without the need for Scripting Assemblies, please note that advanced scripting features will become unavailable." +
                " You can transition from using the Asmdef to Scripting Assemblies at any time.", MessageType.Info);
            // The change check makes CalculateWorldScriptingLogic and CheckAssemblyAvailability
            // run only on the pass where the toggle was flipped, not on every repaint.
            EditorGUI.BeginChangeCheck();
            Target.EnableScripting = EditorGUILayout.Toggle("Enable Scripting", Target.EnableScripting);
            if (EditorGUI.EndChangeCheck())
            {
                CalculateWorldScriptingLogic();
                Target.CheckAssemblyAvailability();
            }
            if (Target.EnableScripting)
            {
                if (!WorldScriptingHelper.ExternalScriptEditorIsSelected())
                {
                    EditorGUILayout.HelpBox("Something wrong with External Script Editor." +
                        " Select Visual Studio or Visual Studio Code." +
                        " Go to Edit -> Project Script Editor to edit.", MessageType.Warning);
                }
                // The state is picked in order: an assigned asmdef wins, otherwise
                // AssemblyVisualise shows the creation UI, otherwise the unselected UI.
                if (Target.AsmdefReference != null)
                {
                    DrawAssemblySelectedState();
                }
                else if (Target.AssemblyVisualise)
                {
                    DrawAssemblyCreatingState();
                }
                else
                {
                    DrawAssemblyUnselectedState();
                }
                GUILayout.Space(10);
            }
            EndSection();
        }
        private void DrawWorldInformation()
        {
            BeginSection("World Information", 1);
            if (!DataController.IsHaveToken)
            {
                EditorGUILayout.HelpBox("you need to and select your your Studio to upload your world.\n\nplease login to upload.", MessageType.Warning);
                EndSection();
                return;
            }
            if (GUILayout.Button("Refresh", GUILayout.Width(120)))
            {
                // OwnedTokens is emptied before GetWorldLimitations is called again for the new
                // limits.
                Target.OwnedTokens.Clear();
                GetWorldLimitations();
            }
            // With free usage only, the chain is forced to Free on every pass, so the Free branch
            // below is the one drawn.
            if (Target.WorldLimitations.HasOnlyFreeUsage())
            {
                Target.blockchainType = RaldaVio.Bundles.Blockchain.BlockchainType.Free;
            }
            else
            {
                EditorGUILayout.HelpBox("You have have universe selected. Please use your Studio is selected", MessageType.Info);
                var usedBlokcChains = Target.WorldLimitations.GetUsedBlockchainTypes();
                if (usedBlokcChains.Count > 0)
                {
                    var blockchainTypes = usedBlokcChains.Select(i => i.GetDisplayName()).ToArray();
                    // IndexOf gives -1 when the current type is not in the list, and Mathf.Max
                    // turns that into 0. Example: list [A, B] and a current type of Free shows A
                    // in the popup, while Target.blockchainType stays Free until the user picks an
                    // entry.
                    var selectedIndex = Mathf.Max(0, usedBlokcChains.IndexOf(Target.blockchainType));
                    EditorGUI.BeginChangeCheck();
                    var newIndex = EditorGUILayout.Popup("Blockchain", selectedIndex, blockchainTypes);
                    if (EditorGUI.EndChangeCheck())
                    {
                        Target.blockchainType = usedBlokcChains[newIndex];
                        // After a chain change the world types are refreshed and the size
                        // selection goes back to the first owned size; [0] needs
                        // UpdateAvailableWorldType to leave at least one owned size. Clearing
                        // _doReplaceExistingWorldLast makes the check at the end of this method
                        // reload the replaceable worlds for the new chain if replacing is on.
                        UpdateAvailableWorldType();
                        Target.SelectedIndexForSize = 0;
                        Target.WorldSizeType = Target.OwnedWorldSizes[0];
                        _doReplaceExistingWorldLast = false;
                    }
                }
                else
                {
                    EditorGUILayout.LabelField("No Blokc Chain is defined", "Please define Blokc Chains");
                }
            }
            // Both values start as "cannot upload, no warning", and each branch below overwrites
            // them from GetWorldsUsageInfo.
            var (canUpload, warningMessage) = (false, string.Empty);
            if (Target.blockchainType == RaldaVio.Bundles.Blockchain.BlockchainType.Free)
            {
                GUILayout.Space(10);
                var freeLimit = Target.WorldLimitations.Free;
                (canUpload, warningMessage) = Extension.GetWorldsUsageInfo(freeLimit.Count, freeLimit.MaxCount);
                EditorGUILayout.LabelField($"Worlds available / total worlds: {freeLimit.Count}/{freeLimit.MaxCount}");
                EditorGUILayout.LabelField($"Size available {SizeConverter.FormatSize(freeLimit.AvailableSize)}");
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
                // This runs on every pass, not just on a change, so WorldSizeType follows
                // Extension.SelectedWorldType even when SelectedIndexForSize was set elsewhere,
                // for example by the reset after a chain change.
                Target.WorldSizeType = Extension.SelectedWorldType;

                // The count and maximum come from the limits for this chain and the popup index.
                var limitForSize = Target.WorldLimitations.Paid.GetWorldSizeInfo(Target.blockchainType, Target.SelectedIndexForSize);
                (canUpload, warningMessage) = Extension.GetWorldsUsageInfo(limitForSize.Count, limitForSize.MaxCount);
                // The world count label is left out when the selected size type is Free.
                if (Target.WorldSizeType != BaseWorldType.Free)
                {
                    GUILayout.Space(30);
                    EditorGUILayout.LabelField(
                        string.Format("World Count = [{0}/{1}]",limitForSize.Count, limitForSize.MaxCount));
                }
            }
            if (!string.IsNullOrEmpty(warningMessage))
            {
                EditorGUILayout.HelpBox(warningMessage, MessageType.Warning);
            }
            // The replace controls only appear when an upload is allowed; DoReplaceExistingWorld
            // keeps its value when they are hidden.
            if (canUpload)
            {
                EditorGUI.BeginChangeCheck();
                Target.DoReplaceExistingWorld = EditorGUILayout.Toggle("Replace a existing world", Target.DoReplaceExistingWorld);
                if (EditorGUI.EndChangeCheck())
                {
                    // Turning replacing off resets the chosen entry and sets WorldIdForUpload to
                    // 0, so the upload no longer points at a previously chosen world.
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
                    Target.SelectedIndexForWorldToReplace = EditorGUILayout.Popup("World to Replace", Target.SelectedIndexForWorldToReplace, _uploadedWorldsDisplay);
                    if (EditorGUI.EndChangeCheck())
                    {
                        // The world id is only re-read when the popup selection changes;
                        // availability is then checked again for that world.
                        Target.WorldIdForUpload = GetWorldId();
                        Target.CheckAssemblyAvailability();
                    }
                }
            }
            EndSection();
            // This detects the pass where replacing goes from off to on, or where a chain or size
            // change cleared the last flag, so UpdateReplacableWorldList is not called on every
            // repaint.
            if (Target.DoReplaceExistingWorld && !_doReplaceExistingWorldLast)
            {
                UpdateReplacableWorldList();
            }
            _doReplaceExistingWorldLast = Target.DoReplaceExistingWorld;
            // The size in MB is recalculated on every pass, after all selections above are
            // applied.
            Target.CalculateWorldSizeMB();
        }

        private void _360Preview(Camera camera, ref Cubemap previewTexture)
        {
            var previewFilePath = GetPreviewPictureRelativeFilePath("protectedprivacy-metauniverse-studio-world-shot-point-360.jpg");
            // The relative path is used by the importer and AssetDatabase; joining it onto the
            // parent of Application.dataPath, the project root, gives the absolute file path to
            // write. Example: dataPath "/P/Assets" gives "/P/" plus the relative path.
            var cubemapFilePath = Path.Combine(Directory.GetParent(Application.dataPath).FullName, previewFilePath);
            CreateDirectoryIfDoNotExist(cubemapFilePath);
            // If the folder still does not exist, nothing is rendered and previewTexture keeps its
            // old value.
            if (!Directory.Exists(Path.GetDirectoryName(cubemapFilePath)))
            {
                return;
            }
            EditorCameraCapture.RenderCameraCubemapToJpeg(camera, 512, 512, cubemapFilePath);
            var importer = (TextureImporter)TextureImporter.GetAtPath(previewFilePath);
            // The texture shape is set to TextureCube and reimported so that loading it as a
            // Cubemap below finds the asset as a cube map.
            importer.textureShape = TextureImporterShape.TextureCube;
            importer.SaveAndReimport();
            previewTexture = (Cubemap)AssetDatabase.LoadAssetAtPath(previewFilePath, typeof(Cubemap));
        }
        private void _360ClearPreview(Camera camera, ref Cubemap previewTexture)
        {
            // Same steps as _360Preview with its own file name, so the two captures do not
            // overwrite each other's image.
            var previewFilePath = GetPreviewPictureRelativeFilePath("clean_point_camera - 360.jpg");
            var cubemapFilePath = Path.Combine(Directory.GetParent(Application.dataPath).FullName, previewFilePath);
            CreateDirectoryIfDoNotExist(cubemapFilePath);
            if (!Directory.Exists(Path.GetDirectoryName(cubemapFilePath)))
            {
                return;
            }
            EditorCameraCapture.RenderCameraCubemapToJpeg(camera, 512, 512, cubemapFilePath);
            var importer = (TextureImporter)TextureImporter.GetAtPath(previewFilePath);
            importer.textureShape = TextureImporterShape.TextureCube;
            importer.SaveAndReimport();
            previewTexture = (Cubemap)AssetDatabase.LoadAssetAtPath(previewFilePath, typeof(Cubemap));
        }
        /// <summary>
        /// Only draws the controls; it does not capture. The click is reported through
        /// doCapture360PreviewPicture for the caller to act on, and the location field can be
        /// edited only while Edit360PreviewPosition is on.
        /// </summary>
        private void _360ShootAndLocation(ref Cubemap preview360Texture, ref Vector3 preview360Location, ref bool doCapture360PreviewPicture, int sectionOrder = 1)
        {
            BeginSection("360 Shoot and Location", sectionOrder);
            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.BeginVertical();
            if (preview360Texture == null)
            {
                GUIStyle previewError = new()
                {
                    normal = { textColor = Color.red }, alignment = TextAnchor.MiddleLeft
                };
                EditorGUILayout.LabelField("Location Not Specified", previewError);
            }
            EditorGUILayout.LabelField("Please process the 360 shot for world Preview");
            EditorGUILayout.BeginHorizontal();
            EditorGUI.BeginDisabledGroup(!Edit360PreviewPosition);
            preview360Location = EditorGUILayout.Vector3Field("360 shoot location", preview360Location);
            EditorGUI.EndDisabledGroup();
            if (GUILayout.Button(Edit360PreviewPosition ? new GUIContent(_lockIcon, "Lock the 360 shoot location")
                    : new GUIContent(_unlockIcon, "Unlock the 360 shoot location"), GUILayout.Width(24), GUILayout.Height(18)))
            {
                // The lock button flips Edit360PreviewPosition, which enables or disables the
                // location field on the next pass.
                Edit360PreviewPosition = !Edit360PreviewPosition;
            }
            GUILayout.Space(10f);
            EditorGUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            // GUILayout.Button returns true only on the pass that handles the click, so the flag
            // is true for that one call and false on all others.
            doCapture360PreviewPicture = GUILayout.Button("Take a 360 Shoot", GUILayout.Width(120), GUILayout.Height(40));
            EditorGUILayout.EndVertical();
            // Passing false for scene objects restricts the field to assets; clearing it brings
            // back the red "Location Not Specified" label on the next pass.
            preview360Texture =
                (Cubemap)EditorGUILayout.ObjectField(
                    preview360Texture,
                    typeof(Cubemap),
                    false,
                    GUILayout.Width(200f),
                    GUILayout.Height(100));
            EditorGUILayout.EndHorizontal();
            EndSection();
        }
        private void _360Locator_SHOULD_BE_DELETED(ref Cubemap preview360Texture, ref Vector3 preview360Location, ref bool doCapture360PreviewPicture, int sectionOrder = 1)
        {
            BeginSection("360 Shoot Location", sectionOrder);
            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.BeginVertical();
            if (preview360Texture == null)
            {
                GUIStyle previewError = new()
                {
                    normal = { textColor = Color.red }, alignment = TextAnchor.MiddleLeft
                };
                EditorGUILayout.LabelField("Location Not Specified", previewError);
            }
            EditorGUILayout.LabelField("Tap the shoot button to create the 360 coordinate point");
            EditorGUILayout.BeginHorizontal();
            EditorGUI.BeginDisabledGroup(!Edit360PreviewPosition);
            preview360Location = EditorGUILayout.Vector3Field("360 shoot location", preview360Location);
            EditorGUI.EndDisabledGroup();
            if (GUILayout.Button(Edit360PreviewPosition
                    ? new GUIContent(_lockIcon, "Lock the 360 shoot location")
                    : new GUIContent(_unlockIcon, "Unlock the 360 shoot location"), GUILayout.Width(24), GUILayout.Height(18)))
            {
                Edit360PreviewPosition = !Edit360PreviewPosition;
            }
            GUILayout.Space(10f);
            EditorGUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();

            doCapture360PreviewPicture = GUILayout.Button("Take a 360 Shoot SHOULD BE DELETED", GUILayout.Width(120), GUILayout.Height(40));
            EditorGUILayout.EndVertical();
            preview360Texture =
            (Cubemap)EditorGUILayout.ObjectField(
                preview360Texture,
                typeof(Cubemap),
                false,
                GUILayout.Width(200f),
                GUILayout.Height(100));
            EditorGUILayout.EndHorizontal();
            EndSection();
        }
        private void CreateAssemblyDefinitionFile()
        {
            // Clearing AssemblyVisualise moves the scripting section from the creating state to
            // the unselected state, unless an asmdef is already assigned.
            Target.AssemblyVisualise = false;
        }
        /// <summary>
        /// Follows the same gating and state selection as DrawWorldConfiguration with other texts;
        /// both write Target.EnableScripting.
        /// </summary>
        private void DrawCSharpSripting()
        {
            BeginSection("C# Scripting");
            if (!DataController.IsHaveToken)
            {
                EditorGUILayout.HelpBox("Please login to use C# scripting.", MessageType.Warning);
                EndSection();
                return;
            }
            if (DataController.GetCSharpTier == User.CSharpTierType.Blocked)
            {
                EditorGUILayout.HelpBox("C# scripting is only available with a scripting tier. \nPlease upgrade your scripting tier to use it.", MessageType.Warning);
                if (GUILayout.Button("Upgrade Scripting Tier", GUILayout.Height(30)))
                {
                    Application.OpenURL("https://studio.example/scripting-tier");
                }
                Target.EnableScripting = false;
                EndSection();
                return;
            }
            EditorGUILayout.HelpBox("Enable C# scripting to add custom logic to your world.", MessageType.Info);
            EditorGUI.BeginChangeCheck();
            Target.EnableScripting = EditorGUILayout.Toggle("Enable C# Scripting", Target.EnableScripting);
            if (EditorGUI.EndChangeCheck())
            {
                CalculateWorldScriptingLogic();
                Target.CheckAssemblyAvailability();
            }
            if (Target.EnableScripting)
            {
                if (!WorldScriptingHelper.ExternalScriptEditorIsSelected())
                {
                    EditorGUILayout.HelpBox("Something wrong with External Script Editor." +
                        " Select Visual Studio or Visual Studio Code." +
                        " Go to Edit -> Project Script Editor to edit.", MessageType.Warning);
                }
                if (Target.AsmdefReference != null)
                {
                    DrawAssemblySelectedState();
                }
                else if (Target.AssemblyVisualise)
                {
                    DrawAssemblyCreatingState();
                }
                else
                {
                    DrawAssemblyUnselectedState();
                }
                GUILayout.Space(10f);
            }
            EndSection();
        }
        /// <summary>
        /// Opens a section without closing it, so the caller must call EndSection after it.
        /// </summary>
        private void BeginInfoSection()
        {
            BeginSection("Information");
            EditorGUILayout.HelpBox("This section is currently unavailable.", MessageType.Info);
            GUILayout.Space(10f);
        }
    }
}
