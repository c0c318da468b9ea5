/*
 * Copies each audio file listed in the package's effects into an Audios subfolder of the avatar's
 * asset folder, imports it through the AssetDatabase and stores the loaded clip in the shared
 * context under its clip id.
 */
using System.IO;
using RaldaVio.AvatarTransfer.Contract;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Copies the audio clips into the Unity project and registers them so the effects can
    /// reference them.
    /// </summary>
    internal class AudioImportStep : IImportStep
    {
        public string ProgressText
        {
            get { return "Importing audio clips"; }
        }

        public void Execute(ImportContext context)
        {
            // Returning early avoids creating an empty Audios folder for packages without clips.
            if (context.Package.Effects.AudioClips.Count == 0)
            {
                return;
            }

            AssetDatabase.CreateFolder(context.AssetFolder, "Audios");
            // Application.dataPath is the project's Assets folder, so its parent is the project
            // root; combined with the "Assets/..." asset path it gives the absolute target for
            // File.Copy.
            string projectFolder = Path.GetDirectoryName(Application.dataPath);

            foreach (AudioClipData audioClip in context.Package.Effects.AudioClips)
            {
                string assetPath = context.GetAssetPath("Audios", Path.GetFileName(audioClip.File));

                File.Copy(context.Package.GetAbsolutePath(audioClip.File), Path.Combine(projectFolder, assetPath));
                // File.Copy goes around Unity, so the asset must be imported before
                // LoadAssetAtPath can return it.
                AssetDatabase.ImportAsset(assetPath);

                UnityEngine.AudioClip unityClip = AssetDatabase.LoadAssetAtPath<UnityEngine.AudioClip>(assetPath);
                // A null result means Unity did not load the file as an audio clip; throwing lets
                // the importer roll back the whole import.
                if (unityClip == null)
                {
                    throw new ImportException("The audio clip " + audioClip.Name + " could not be imported.");
                }

                context.AudioClips.Add(audioClip.ClipId, unityClip);
            }

            context.Report.AddLine(string.Format("Imported {0} audio clip(s).", context.AudioClips.Count));
        }
    }
}
