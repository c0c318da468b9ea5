// Stand-in for UnityEngine.PlayerPrefs: values kept in Library/PlayerPrefs.json of the open project folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static partial class PlayerPrefs
    {
        static string FilePath => Path.Combine(Path.GetDirectoryName(Application.dataPath), "Library", "PlayerPrefs.json");

        static Dictionary<string, object> Load() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();

        static void Store(string key, object value)
        {
            var values = Load();
            values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        public static int GetInt(string key, int defaultValue = 0) => Load().TryGetValue(key, out var v) ? System.Convert.ToInt32(v) : defaultValue;
        /// <summary>
        /// Writes the file at once, whereas Unity keeps changes until PlayerPrefs.Save is called or
        /// the application quits.
        /// </summary>
        public static void SetInt(string key, int value) => Store(key, value);
    }
}
