// Stand-in for UnityEngine.Resources.FindObjectsOfTypeAll: every live object of a type, from the open scenes
// and from the other sources the editor side registers (open windows, loaded assets).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Resources
    {
        /// <summary>Live objects beyond the scenes' (the editor's windows and inspectors, loaded assets).</summary>
        public static readonly List<Func<IEnumerable<Object>>> ObjectSources = new List<Func<IEnumerable<Object>>>();

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => (T[])FindObjectsOfTypeAll(typeof(T));

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var found = Object.FindObjectsOfType(type, true).Concat(ObjectSources.SelectMany(s => s())).Where(o => o && type.IsInstanceOfType(o)).Distinct().ToArray();
            var result = (Object[])Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return result;
        }
    }
}
