/*
 * Drives the world config inspector's setup, login state and top-level drawing. It fills the
 * assembly dropdown from asmdef files under a user folder. It rebuilds the selectable world sizes
 * from the owned tokens that match the chosen blockchain type, and it keeps or regenerates 360
 * preview bytes. It requests the uploaded world list from the server and matches the replace-world
 * selection against the ids that come back. DrawGUI draws the sections in a fixed order, runs any
 * capture that a section's button asked for only after drawing, and then runs CheckWorld when the
 * GUI changed or the target has just become active.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Worlds;
using RaldaVio.Common.Response;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Managers;
using RaldaVio.SDK.Validation;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using WorldConfig = RaldaVio.Bundles.Configs.WorldConfig;

namespace RaldaVio.SDK.Editor.Configs {
public partial class WorldSDKConfigEditor : BundleSDKConfigEditorBase<RaldaVio.SDK.Configs.WorldSDKConfig,WorldConfig, WorldSDKConfigExtension>
{

        /// <summary>
        /// Passes through to Target.IsEditSpawnPos, so the lock state is saved on the config and
        /// not on the editor. It reads false and drops writes while there is no target.
        /// </summary>
        private bool EditSpawnPoint
        {
            get
            {
                if (Target == null)
                {
                    return false;
                }
                return Target.IsEditSpawnPos;
            }
            set
            {
                if (Target != null)
                {
                    Target.IsEditSpawnPos = value;
                }
            }
        }

        private void SetupAssemblyDropdown()
        {
            string userDirPath = AssemblyCreator.UserFolderFullPath;
            // Creating the folder first keeps Directory.GetFiles in FindAsmdefFiles from throwing
            // DirectoryNotFoundException on a fresh project.
            if (!Directory.Exists(userDirPath))
            {
                Directory.CreateDirectory(userDirPath);
            }
            List<string> asmdefFiles = FindAsmdefFiles(userDirPath);
            List<string> assemblyNames = new List<string>();
            foreach (string file in asmdefFiles)
            {
                var fi = new FileInfo(file);
                if (fi.Exists)
                {
                    // Replace removes every occurrence of the extension text in the file name, not
                    // only the suffix.
                    var name = fi.Name.Replace(AssemblyCreator.AsmdefExtension, "");
                    // A file named only by the extension gives an empty name, and such files are
                    // skipped so the popup has no blank entries.
                    if (!string.IsNullOrEmpty(name))
                    {
                        assemblyNames.Add(name);
                    }
                }
            }
            // The whole array is swapped on each call, and ScriptingAssembly reads it on the next
            // draw to build its popup and clamp the stored index.
            _assemblyNamesDisplay = assemblyNames.ToArray();
        }



        /// <summary>
        /// Searches every subfolder recursively and returns full paths in the order
        /// Directory.GetFiles gives them.
        /// </summary>
        private List<string> FindAsmdefFiles(string directoryPath)
        {
            List<string> result = new List<string>();
            string[] files = Directory.GetFiles(directoryPath, "*" + AssemblyCreator.AsmdefExtension, SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; ++i)
            {
                string file = files[i];
                result.Add(file);
            }
            return result;
        }






        /// <summary>
        /// Limitations are fetched before the replaceable world list is refreshed.
        /// </summary>
        private void OnLogin()
        {
            GetWorldLimitations();
            UpdateReplacableWorldList();
        }

        /// <summary>
        /// Resets limitations to a fresh default instance and clears any chosen world, then
        /// repaints so the inspector does not keep showing the logged-in state until the next
        /// event.
        /// </summary>
        private void OnLogout()
        {
            Target.WorldLimitations = new WorldLimitations();
            Target.CleanWorldSelection();
            Repaint();
        }


        /// <summary>
        /// Rebuilds OwnedWorldSizes from the owned tokens whose BlockchainType equals the target's
        /// blockchainType. If none match, a single NONE entry is added with index 0 so the size
        /// popup always has a valid item. The display strings are built after Sort, so popup index
        /// i names OwnedWorldSizes[i]. SelectedIndexForSize is reset only in the empty case.
        /// </summary>
        private void SetupHiddenTokens()
        {
            Target.OwnedWorldSizes.Clear();

            foreach (var token in Target.OwnedTokens)
            {
                if (token.BlockchainType == Target.blockchainType)
                {
                    Target.OwnedWorldSizes.Add(token.WorldType);
                }
            }

            if (Target.OwnedWorldSizes.Count == 0)
            {
                Target.OwnedWorldSizes.Add(BaseWorldType.NONE);
                Target.SelectedIndexForSize = 0;
            }
            Target.OwnedWorldSizes.Sort();
            _ownedWoldSizeDisplay = Target.OwnedWorldSizes.Select(el => el.ToString()).ToArray();
        }

        /// <summary>
        /// Replaces the owned sizes with a fixed list of six types. _ownedWoldSizeDisplay is not
        /// rebuilt here.
        /// </summary>
        private void SetupTestAvailableWorlds()
        {
            Target.OwnedWorldSizes = new List<BaseWorldType>()
            {
                BaseWorldType.S, BaseWorldType.M, BaseWorldType.M_FE, BaseWorldType.XL, BaseWorldType.XL_FE, BaseWorldType.MORE_MAX
            };

        }



        /// <summary>
        /// Handles three cases. With no cubemap, stale bytes are dropped. With non-empty bytes,
        /// they are kept as they are. With a cubemap but null or empty bytes, Extension regenerates
        /// the data.
        /// </summary>
        private void ReCapturePicturesIfWorldIsChanged()
        {
            if (Target.Preview360Texture == null)
            {
                if (Target.Preview360ImageData != null)
                {
                    Target.Preview360ImageData = null;
                }
                return;
            }

            if (Target.Preview360ImageData != null && Target.Preview360ImageData.Length > 0)
            {
                // we already have the data to serialize
                return;
            }


            Extension.Create360PreviewData();
        }


        private void GetWorldContent()
        {
            // The placeholder entry is set before the token check, so without a token, or until
            // the response arrives, the list offers only world creation.
            _uploadedWorldsDisplay = new string[] { "Create new world" };
            if (!DataController.IsHaveToken)
            {
                return;
            }
            // The category is appended directly to the base URL, and the response goes to
            // UpdateReplacableWorldListCompleted.
            NetworkManager.CreateGetRequest(UrlHelper.GetFullBundleInfoListByContentType + CategoryType.Worlds, UpdateReplacableWorldListCompleted, DataController.Token, null, null);
        }


        /// <summary>
        /// Reconciles the saved replace target with the ids the server returns. Example: ids [3,7],
        /// uploaded worlds [3,5,7] and WorldIdForUpload 7 give the list [3,7] and index 1. If
        /// WorldIdForUpload were 5, the selection would be cleared instead. Every path ends by
        /// refreshing limitations.
        /// </summary>
        private void FilterUploadedWorldAssetBundleInfo(List<int> ids)
        {
            if (!Target.DoReplaceExistingWorld)
            {
                GetWorldLimitations();
                return;
            }

            if (!ids.Contains(Target.WorldIdForUpload))
            {
                Target.CleanWorldSelection();
                GetWorldLimitations();
                return;
            }

            Target.UploadedWorlds.RemoveAll(asset => !ids.Contains(asset.Id));

            for (int i = 0; i < Target.UploadedWorlds.Count; ++i)
            {
                if (Target.UploadedWorlds[i].Id == Target.WorldIdForUpload)
                {
                    Target.SelectedIndexForWorldToReplace = i;
                    break;
                }
            }

            GetWorldLimitations();
            UpdateReplacableWorldList();
        }

        /// <summary>
        /// Builds a throwaway camera at the position with URP post-processing, NaN stopping,
        /// high-quality SMAA and dithering, renders into the cubemap, and then destroys it with
        /// DestroyImmediate, as edit mode requires.
        /// </summary>
        private void Capture360PreviewPictureWithTempCamera(ref Cubemap outCubemapTexture, Vector3 position)
        {
            GameObject go = new GameObject("TemporaryCamera");
            go.transform.position = position;

            Camera cam = go.AddComponent<Camera>();
            var d = cam.GetUniversalAdditionalCameraData();
            d.renderPostProcessing = true;
            d.stopNaN = true;
            d.antialiasing = AntialiasingMode.SubpixelMorphologicalAntiAliasing;
            d.antialiasingQuality = AntialiasingQuality.High;
            d.dithering = true;
            CapturePreview360Picture(cam, ref outCubemapTexture);
            DestroyImmediate(go);
        }





        public override void DrawGUI()
        {
            // The section drawers set these flags through ref, and the captures run only after all
            // sections are laid out.
            bool preview = false;
            bool preview360 = false;

            DrawTitlePicture();
            DrawBlockchainSelection();
            DrawCommonInfosSection(ref Target.AssetName, ref Target.AssetDescription, 2);
            DrawPreviewPictureSection(ref Target.PreviewTexture, ref PreviewImageLast, ref preview, 3);
            Draw360PreviewSection(ref Target.Preview360Texture, ref Target.Preview360Location, ref preview360, 4);
            if (preview)
            {
                CapturePreviewPictureWithTempCamera(ref Target.PreviewTexture);
            }
            // Dropping the bytes means a later ReCapturePicturesIfWorldIsChanged finds them empty
            // and rebuilds them from the new cubemap.
            if (preview360)
            {
                // clear data
                Target.Preview360ImageData = null;
                Capture360PreviewPictureWithTempCamera(ref Target.Preview360Texture, Target.Preview360Location);
            }
            DrawSpawnLogic();
            DrawScriptingLogic();
            DrawTags(8);

            DrawLastBuildSize();

            DrawBuildAndUploadButton();

            // Validation runs on any edit, or on the first draw after the target turns active, but
            // only while the target is active and enabled.
            if ((GUI.changed || !LastActiveState) && Target.isActiveAndEnabled)
            {
                CheckWorld();
            }

            // Kept for the next draw, so the inactive-to-active switch can be detected.
            LastActiveState = Target.isActiveAndEnabled;
        }
    }
}
