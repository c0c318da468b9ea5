// Stand-in for UnityEditor.SessionState: values kept for the editor session (the host's process), across domain reloads.
using System.Collections.Generic;

namespace UnityEditor
{
    public static class SessionState
    {
        static readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public static bool GetBool(string key, bool defaultValue) => bools.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetBool(string key, bool value) => bools[key] = value;
    }
}
