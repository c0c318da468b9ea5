// Stand-in for the editor's audio clip import, FileUtil.GetPhysicalPath and the AssetPostprocessor's
// OnPreprocessTexture hook, which runs on each texture import before the texture is read.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityEditor
{
    public static partial class AssetDatabase
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterAudioImporter()
        {
            foreach (var ext in new[] { ".wav", ".ogg", ".mp3" })
                Importers[ext] = (full, type) => new AudioClip { name = Path.GetFileNameWithoutExtension(full) };
        }

        /// <summary>Calls OnPreprocessTexture of every AssetPostprocessor subclass for an image, then keeps the importer settings it chose.</summary>
        static void PreprocessTexture(string path)
        {
            if (!(AssetImporter.GetAtPath(path) is TextureImporter importer)) return;
            foreach (var type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                         .Where(t => t.IsSubclassOf(typeof(AssetPostprocessor)) && !t.IsAbstract))
            {
                var m = type.GetMethod("OnPreprocessTexture", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m == null) continue;
                var postprocessor = (AssetPostprocessor)Activator.CreateInstance(type, true);
                postprocessor.assetPath = path;
                try { m.Invoke(postprocessor, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            WriteImporterSettings(importer);
        }
    }

    public static class FileUtil
    {
        public static string GetPhysicalPath(string path) => AssetDatabase.ToFullPath(path);
    }
}
