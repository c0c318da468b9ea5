/*
 * Runs a whole avatar conversion. It first checks that the editor is not entering play mode, that
 * the package folder exists and that the fallback shader target is available. It then creates a
 * uniquely named asset folder and runs a fixed sequence of import steps against one shared
 * ImportContext, where each step can read what earlier steps stored. If any step throws, the
 * created root object and the asset folder are removed before the exception is rethrown. On
 * success the root is registered for undo and unapplied physics data is reported as a warning.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Converts a package exported from VRChat into a prefab inside the Unity project.
    ///
    /// If any of the steps fails an exception is thrown with the error and the steps already executed are rolled back.
    /// </summary>
    internal class AvatarConversionImporter
    {
        private const string TIMESTAMP_FORMAT = "yyyyMMdd_HHmmss";
        private readonly AssetNameSanitizer _nameSanitizer = new AssetNameSanitizer();

        /// <summary>
        /// Performs the conversion of an exported package into a prefab inside the project.
        /// </summary>
        /// <returns>The imported avatar context.</returns>
        public ImportContext Import(ExportPackage package, AvatarImportOptions options)
        {
            if (EditorApplication.isPlayingOrWillChangePlaymode)
            {
                throw new ImportException("The import cannot be done while the project is in play mode.");
            }

            if (!Directory.Exists(package.Folder))
            {
                throw new ImportException($"The folder {package.Folder} does not exist.");
            }

            IShaderTarget fallback = options.MaterialTargets.Fallback;
            if (!fallback.IsAvailable)
            {
                throw new ImportException(fallback.InstallInfo.Message);
            }

            ImportContext context = new ImportContext(package, options, CreateImportFolder(package.Manifest.AvatarName));
            package.Warnings.ForEach(context.Report.AddWarning);

            // Order matters: AudioImportStep comes before EffectsBuildStep, which references the
            // clips it registers, and ActiveStateStep comes after LipSyncStep and EyeMovementStep,
            // which expect every object to be active.
            IImportStep[] steps =
            {
                new TextureImportStep(),
                new AudioImportStep(),
                new EmissionBakeStep(),
                new BinaryAlphaCheckStep(),
                new ToonMaskBakeStep(),
                new MaterialBuildStep(),
                new MeshImportStep(),
                new HierarchyBuildStep(),
                new RendererAttachStep(),
                new HumanoidAvatarStep(),
                new DorranixAvatarConfigStep(),
                new LipSyncStep(),
                new EyeMovementStep(),
                new EffectsBuildStep(),
                new ActiveStateStep(),
                new TextureMemoryReportStep(),
                new PrefabSaveStep()
            };

            try
            {
                for (int i = 0; i < steps.Length; i++)
                {
                    // Progress is i / steps.Length, so with these 17 steps the first shows 0 and
                    // the last 16/17, about 0.94; the bar is cleared before it would reach 1.
                    EditorUtility.DisplayProgressBar("Importing avatar", steps[i].ProgressText,
                                                     (float)i / steps.Length);
                    steps[i].Execute(context);
                }
            }
            catch (Exception)
            {
                // The bare throw rethrows the original exception with its stack trace after
                // cleanup, so callers still see which step failed.
                RollBack(context);
                throw;
            }
            finally
            {
                // Runs on both success and failure; without it the progress bar would stay on
                // screen after an exception.
                EditorUtility.ClearProgressBar();
            }

            // Registered only after every step succeeded, so undoing the import destroys the root
            // object in the scene.
            Undo.RegisterCreatedObjectUndo(context.Root, "Importing avatar");
            ReportSourceDataNotApplied(context);
            return context;
        }

        /// <summary>
        /// Informs the user about exported data that the pipeline receives but never applies.
        /// </summary>
        private void ReportSourceDataNotApplied(ImportContext context)
        {
            ExportPackage package = context.Package;

            // Without physics data there is nothing to warn about.
            if (!package.HasPhysicsData)
            {
                return;
            }

            if (package.Physics.PhysBones.Count > 0)
            {
                context.Report.AddWarning(string.Format(
                    "The export contains {0} PhysBone component(s) but PhysBone is not yet supported by the import pipeline." +
                    " The skirt and tail simulations will be missing in the imported avatar.",
                    package.Physics.PhysBones.Count));
            }
        }

        /// <summary>
        /// Undoes the changes done by the import when it fails.
        /// </summary>
        private void RollBack(ImportContext context)
        {
            // Root is still null when a step fails before the hierarchy is built, so it is
            // destroyed only if it exists.
            if (context.Root != null)
            {
                UnityEngine.Object.DestroyImmediate(context.Root);
            }

            // Deleting the folder removes every asset the steps wrote, including subfolders
            // created by individual steps.
            AssetDatabase.DeleteAsset(context.AssetFolder);
        }

        private string CreateImportFolder(string avatarName)
        {
            CreateMissingFolders("Assets/MarketAvatarConvert/Assets/Imported");
            // The sanitized name gets a local timestamp down to the second, so repeated imports of
            // the same avatar get separate folders.
            string baseName = _nameSanitizer.ToSafeName(avatarName) + "_" + DateTime.Now.ToString(TIMESTAMP_FORMAT, CultureInfo.InvariantCulture);
            string folderName = baseName;

            int n = 2;
            // If the timestamped name is taken, suffixes are tried in order: with baseName and
            // baseName_2 both existing, the folder becomes baseName_3.
            while (AssetDatabase.IsValidFolder("Assets/MarketAvatarConvert/Assets/Imported/" + folderName))
            {
                folderName = baseName + "_" + n.ToString(CultureInfo.InvariantCulture);
                n++;
            }

            // The path is resolved from the GUID that CreateFolder returns instead of being built
            // by concatenation.
            string guid = AssetDatabase.CreateFolder("Assets/MarketAvatarConvert/Assets/Imported", folderName);
            string path = AssetDatabase.GUIDToAssetPath(guid);

            // Only these subfolders are created up front; Audios is added by AudioImportStep when
            // the package has clips.
            AssetDatabase.CreateFolder(path, "Textures");
            AssetDatabase.CreateFolder(path, "Materials");
            AssetDatabase.CreateFolder(path, "Meshes");

            return path;
        }

        private void CreateMissingFolders(string folderPath)
        {
            // The first segment is used as the existing root; each later segment is created under
            // its parent only if missing, so "Assets/A/B" checks "Assets/A" and then "Assets/A/B".
            string[] splitPath = folderPath.Split('/');

            string folder = splitPath[0];
            for (int i = 1; i < splitPath.Length; i++)
            {
                string newFolder = folder + "/" + splitPath[i];
                if (!AssetDatabase.IsValidFolder(newFolder))
                {
                    AssetDatabase.CreateFolder(folder, splitPath[i]);
                }

                folder = newFolder;
            }
        }
    }
}
