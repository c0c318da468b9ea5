/*
 * Creates an assembly definition file in Assets/#User for a given name and highlights it in the
 * Project window once the editor has reimported. CreateAsmdefFile writes the JSON, stores the file
 * path in EditorPrefs, subscribes OnProjectChanged, then saves and refreshes the asset database.
 * OnProjectChanged unsubscribes itself, reads and clears that key, and pings the loaded asset. The
 * EditorPrefs key is the only state passed between the two methods.
 */
using System.IO;
using UnityEditor;
using UnityEngine;
using UnityEditor.PackageManager;
using System;

namespace RaldaVio.SDK.Editor.Helpers
{
    public static class AssemblyCreator
    {
        private const string USER_FOLDER_NAME = "#User";
        public static string UserFolderFullPath = Path.Combine(Application.dataPath, USER_FOLDER_NAME);
        public const string USER_FOLDER_RELATED_PATH = "Assets/" + USER_FOLDER_NAME;
        public const string AsmdefExtension = ".asmdef";
        /// <summary>
        /// For the name "Foo" this gives "Assets/#User/Foo/Foo.asmdef", so each assembly sits in
        /// its own folder named after it.
        /// </summary>
        private const string CREATION_PATTERN = USER_FOLDER_RELATED_PATH + "/{0}/{0}" + ".asmdef";
        private const string ROOT_NAMESPACE_PATTERN = "RaldaVio.Worlds.";
        private const string LAST_CREATED_ASMDEF_KEY = "LastCreatedAsmdefPath";
        /// <summary>
        /// The prefix "RaldaVio.Worlds." is 16 characters long.
        /// </summary>
        public static int GetRootNamaspacePatternLength => ROOT_NAMESPACE_PATTERN.Length;

        public static void CreateAsmdefFile(string assemblyName, Action fileCreated)
        {
            string FILE_PATH = string.Format(CREATION_PATTERN, assemblyName);
            string rootName = ROOT_NAMESPACE_PATTERN + assemblyName;
            string FILE_CONTENT = $"{{\n\"name\": \"{assemblyName}\",\n\"rootNamespace\": \"{rootName}\",\n\"references\": [\n\"Dorranix\"\n],\n\"includePlatforms\": [],\n\"excludePlatforms\": [],\n\"allowUnsafeCode\": false,\n\"overrideReferences\": false,\n\"precompiledReferences\": [],\n\"autoReferenced\": false,\n\"defineConstraints\": [],\n\"versionDefines\": [],\n\"noEngineReferences\": false\n}}";

            // If the file already exists, only a warning is logged: nothing is written, the
            // callback does not run and no handler is subscribed.
            if (File.Exists(FILE_PATH))
            {
                Debug.LogWarning($"Error! Please remove existing assembly before create new one");
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(FILE_PATH));
            File.WriteAllText(FILE_PATH, FILE_CONTENT);
            // The path is kept in EditorPrefs so that OnProjectChanged can find the file after the
            // refresh.
            EditorPrefs.SetString(LAST_CREATED_ASMDEF_KEY, FILE_PATH);

            fileCreated?.Invoke();

            // The handler is subscribed before Refresh so that the projectChanged event raised by
            // the import reaches it.
            EditorApplication.projectChanged += OnProjectChanged;
            AssetDatabase.SaveAssets();
            AssetDatabase.Refresh();
        }

        private static void OnProjectChanged()
        {
            // Unsubscribing first makes the handler run once per created file.
            EditorApplication.projectChanged -= OnProjectChanged;

            string filePath = EditorPrefs.GetString(LAST_CREATED_ASMDEF_KEY, null);
            if (string.IsNullOrEmpty(filePath))
                return;

            EditorPrefs.DeleteKey(LAST_CREATED_ASMDEF_KEY);

            var file = AssetDatabase.LoadAssetAtPath<UnityEngine.Object>(filePath);
            if (file != null)
                EditorGUIUtility.PingObject(file);
        }
    }
}
