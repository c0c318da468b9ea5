// The host's domain reload: as the Editor does after a script compile, the parts' [InitializeOnLoadMethod] hooks run again.
using System.Reflection;
using UnityEditor;

namespace EditorHost
{
    public static partial class Host
    {
        public static void Reload()
        {
            Start();
            foreach (var type in Types())
                foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.IsDefined(typeof(InitializeOnLoadMethodAttribute), false)) Guard(() => m.Invoke(null, null), type.FullName + "." + m.Name);
        }
    }
}
