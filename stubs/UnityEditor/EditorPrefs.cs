// Stand-in for UnityEditor.EditorPrefs: values kept in Library/EditorPrefs.json of the open project folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace UnityEditor
{
    public static partial class EditorPrefs
    {
        /// <summary>
        /// Values are kept in this project's Library folder, so each project has its own set; Unity
        /// keeps EditorPrefs per user and shares them across projects.
        /// </summary>
        static string FilePath => Path.Combine(Path.GetDirectoryName(Application.dataPath), "Library", "EditorPrefs.json");

        static Dictionary<string, object> Load() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();

        static void Save(Dictionary<string, object> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        static void Store(string key, object value)
        {
            var values = Load();
            values[key] = value;
            Save(values);
        }

        public static string GetString(string key, string defaultValue = "") => Load().TryGetValue(key, out var v) ? System.Convert.ToString(v) : defaultValue;
        public static void SetString(string key, string value) => Store(key, value);
        public static bool GetBool(string key, bool defaultValue = false) => Load().TryGetValue(key, out var v) ? System.Convert.ToBoolean(v) : defaultValue;
        public static void SetBool(string key, bool value) => Store(key, value);
        public static void DeleteKey(string key)
        {
            var values = Load();
            if (values.Remove(key)) Save(values);
        }
    }
}
