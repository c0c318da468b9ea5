/*
 * Static editor helpers that build every scripting path from the folder above the Unity Assets
 * directory. They cache the allowed assembly names, which are fetched once from the server, and
 * compare an assembly definition's references against that cache. LoadScriptingReferencesInfo must
 * finish its request before ValidateAsmdefReferences can report anything, because validation reads
 * the shared static cache and returns an empty list while it is null. GUID-style references are
 * resolved by scanning the project's .asmdef.meta files. The log file is written and opened at a fixed
 * path under the scripting folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using RaldaVio.Common.Response;
using RaldaVio.Helpers;
using RaldaVio.SDK.Managers;
using UnityEditor;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace RaldaVio.SDK.Helpers
{
    public static class WorldScriptingHelper
    {
        public const int ASSEMBLY_CHARACTER_LIMIT = 40;
        
        public const string INSTRUCTION_URL = "https://docs.worlds.example/documentation/sdk/worlds/world-scripting";
        
        #region files & directories names

        public const string ZIP_FILE_NAME_ENCRYPTED = "ScriptingData.dorranix";
        
        private const string ZIP_FILE_NAME = "ScriptingData.zip";

        private const string SCRIPTING_DATA_FOLDER = "ScriptingData";

        private const string TOOL_LOGS_FILE_NAME = "logs.txt";

        private const string SCRIPTING_FOLDER = "Scripting";

        #endregion

        [Serializable]
        public class ScriptingReferences
        {
            public List<string> References;
        }

        [Serializable]
        public class AsmdefInfo
        {
            [JsonProperty("name")]
            public string Name;

            [JsonProperty("references")]
            public List<string> References;

            [JsonProperty("precompiledReferences")]
            public List<string> PrecompiledReferences;
        }

        /// <summary>
        /// Only a successful response fills this, and nothing here clears it, so after one success
        /// the server is not asked again; after an error it stays null so a later call retries.
        /// </summary>
        private static ScriptingReferences _scriptingReferences;

        /// <summary>
        /// Set while a request is in flight so repeated calls don't start duplicate requests; the
        /// callback resets it whatever the outcome.
        /// </summary>
        private static bool _isLoadingReferences;

        #region paths

        public static string GetScriptingDataZipFilePath => Path.Combine(GetScriptingDataFolderPath, ZIP_FILE_NAME);

        /// <summary>
        /// With a project root of /proj this gives /proj/Scripting, the data folder
        /// /proj/Scripting/ScriptingData and the log /proj/Scripting/logs.txt.
        /// </summary>
        private static string GetScriptingFolderPath => Path.Combine(GetProjectPath(), SCRIPTING_FOLDER);

        public static string GetScriptingDataFolderPath => Path.Combine(GetScriptingFolderPath, SCRIPTING_DATA_FOLDER);

        public static string GetToolLogsPath => Path.Combine(GetScriptingFolderPath, TOOL_LOGS_FILE_NAME);

        public static string GetScriptingDataZipFileEncryptedPath =>
            Path.Combine(GetScriptingDataFolderPath, ZIP_FILE_NAME_ENCRYPTED);

        #endregion

        public static string GetProjectPath()
        {
            // Application.dataPath is the Assets folder, so its parent is the project root, e.g.
            // /proj/Assets gives /proj.
            return Directory.GetParent(Application.dataPath).FullName;
        }
        
        public static string GetAssemblyProjectPath(string assemblyName)
        {
            var assemblyFileName = $"{assemblyName}.csproj";
            // Unity writes each assembly's C# project to the project root, e.g. the name Game gives
            // /proj/Game.csproj.
            return Path.Combine(GetProjectPath(), assemblyFileName);
        }

        public static void ClearScriptingData()
        {
            var result = DirectoryHelper.DeleteDir(GetScriptingDataFolderPath, true, true);

            if (!result)
            {
                Debug.LogError("Could not delete Scripting Data folder!");
            }
        }

        public static (bool, string) PrepareScriptingData(string assemblyName, string worldName)
        {
            // The result tuple comes straight from the delegated helper; nothing here inspects it.
            return WorldScriptingDataForServerHelper.Start(GetAssemblyProjectPath(assemblyName), worldName);
        }

        public static void LoadScriptingReferencesInfo()
        {
            if (_scriptingReferences != null)
                return;
            
            if (_isLoadingReferences)
                return;
            
            _isLoadingReferences = true;
            
            NetworkManager.CreateGetRequest(
                UrlHelper.ScriptingReferencesUrl, 
                (response) => LoadReferencesCompleted(response)
            );
        }

        private static void LoadReferencesCompleted(ResponseObject response)
        {
            // Cleared before the status is checked so that a failed request does not block later
            // retries.
            _isLoadingReferences = false;

            // A status that is neither SUCCESS nor ERROR leaves the cache untouched and logs
            // nothing.
            if (response == ResponseStatus.SUCCESS)
            {
                _scriptingReferences = SerializeHelper.DeserializeObject<ScriptingReferences>(response.Data, ignoreReferenceLoops: true);
            }
            else if (response == ResponseStatus.ERROR)
            {
                Debug.LogError($"Could not load scripting references. Reason: {response?.Error?.GetMessage()}");
            }
        }
        
        public static List<string> ValidateAsmdefReferences(string asmdefPath)
        {
            var missingReferences = new List<string>();

            // These early returns give an empty list, which callers can only tell apart from a
            // clean result by the logged error.
            if (_scriptingReferences == null || _scriptingReferences.References == null)
            {
                Debug.LogError("Scripting references not loaded.");
                return missingReferences;
            }

            if (!File.Exists(asmdefPath))
            {
                Debug.LogError($"Asmdef file not found at: {asmdefPath}");
                return missingReferences;
            }

            var asmdefJson = File.ReadAllText(asmdefPath);
            var asmdef = SerializeHelper.DeserializeObject<AsmdefInfo>(asmdefJson, ignoreReferenceLoops: true);

            if (asmdef == null)
            {
                Debug.LogError("Could not parse asmdef JSON.");
                return missingReferences;
            }

            // Matching ignores case, so an asmdef entry game.core counts as allowed when the
            // server lists Game.Core.
            var references = new HashSet<string>(_scriptingReferences.References, StringComparer.OrdinalIgnoreCase);

            // check regular assemblies' references
            if (asmdef.References != null)
            {
                foreach (var reference in asmdef.References)
                {
                    // GUID entries are turned into assembly names first; an entry that resolves to
                    // empty is skipped rather than reported as missing.
                    var resolved = ResolveAsmdefReferenceName(reference);

                    if (string.IsNullOrEmpty(resolved))
                        continue;

                    if (references.Contains(resolved)) continue;

                    // The suffix tells the caller which list the missing name came from; it is not
                    // part of the assembly name.
                    missingReferences.Add(resolved + " (local)");
                }
            }

            // check precompiled assemblies' references 
            if (asmdef.PrecompiledReferences != null)
            {
                foreach (var reference in asmdef.PrecompiledReferences)
                {
                    // A path such as Plugins/Foo.dll becomes Foo; an entry without .dll is
                    // compared as it stands.
                    var precompiled = reference.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)
                        ? Path.GetFileNameWithoutExtension(reference)
                        : reference;

                    if (string.IsNullOrEmpty(precompiled))
                        continue;

                    if (references.Contains(precompiled)) continue;

                    missingReferences.Add(precompiled + " (precompiled)");
                }
            }

            return missingReferences;
        }

        public static string ResolveAsmdefReferenceName(string reference)
        {
            if (string.IsNullOrEmpty(reference))
                return string.Empty;

            // Plain names are returned unchanged; only GUID: prefixes trigger the file scan.
            if (!reference.StartsWith("GUID:", StringComparison.OrdinalIgnoreCase))
                return reference;

            var guid = reference.Substring("GUID:".Length);
            // Every .asmdef.meta under the project root is read on each call, so the cost is repeated
            // for every GUID reference in a file.
            var allAsmdefPaths = Directory.GetFiles(GetProjectPath(), "*.asmdef.meta", SearchOption.AllDirectories);
            
            foreach (var path in allAsmdefPaths)
            {
                var text = File.ReadAllText(path);

                // This is a plain substring search that needs the exact spacing guid: followed
                // by the GUID, not a YAML parse.
                if (text.IndexOf($"guid: {guid}", StringComparison.OrdinalIgnoreCase) < 0)
                    continue;

                // Removing the .meta extension gives the sibling .asmdef path that is parsed for the
                // name; if no file exists there, nothing is parsed.
                var metaPath = path.Substring(0, path.Length - ".meta".Length);

                if (File.Exists(metaPath))
                {
                    var asmdefInfo = SerializeHelper.DeserializeObject<AsmdefInfo>(File.ReadAllText(metaPath), ignoreReferenceLoops: true);

                    if (asmdefInfo != null)
                        return asmdefInfo.Name;
                }

                // The first file whose text matches ends the search, even when no name could be
                // read from it.
                return string.Empty;
            }
            
            return string.Empty;
        }

        public static void CreateLogsFile(string logsData)
        {
            // Overwrites any earlier log rather than appending.
            File.WriteAllText(GetToolLogsPath, logsData);
        }

        public static void OpenLogsFile()
        {
            if (!File.Exists(GetToolLogsPath))
            {
                Debug.LogError($"Logs file not found at: {GetToolLogsPath}");
                return;
            }

            // UseShellExecute hands the path to the operating system, which opens it in the
            // default application for text files.
            Process.Start(new ProcessStartInfo
            {
                FileName = GetToolLogsPath,
                UseShellExecute = true
            });
        }

        public static bool ExternalScriptEditorIsSelected()
        {
            // Any non-empty stored value counts as a selected external editor; the value itself is
            // not checked.
            var editor = EditorPrefs.GetString("kScriptsDefaultApp", string.Empty);

            return !string.IsNullOrEmpty(editor);
        }

    }
}
