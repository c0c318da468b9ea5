/*
 * Reads a value out of an object graph by a dot-separated path of field names, where a segment
 * like items[2] picks the third element of an enumerable field. Each step looks up an instance
 * field, public or not, on the current object's type and its base types; properties are never
 * consulted. A null at any step makes every later step, and the result, null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace RaldaVio.Helpers
{
    public static class ReflectionHelper
    {
        public static object GetTargetObjectOfProperty(object obj, string path)
        {
            if (obj == null)
            {
                return null;
            }

            foreach (string fieldPath in path.Split('.'))
            {
                if (fieldPath.Contains("["))
                {
                    string newPath = fieldPath.Substring(0, fieldPath.IndexOf("["));
                    // The text between the brackets must be an integer; anything else makes
                    // Convert.ToInt32 throw.
                    int index = Convert.ToInt32(fieldPath.Substring(fieldPath.IndexOf("[")).Replace("[", "").Replace("]", ""));
                    obj = GetValue_Imp(obj, newPath, index);
                }
                else
                {
                    obj = GetValue_Imp(obj, fieldPath);
                }
            }

            return obj;
        }
        
        public static object GetValue_Imp(object source, string name)
        {
            if (source == null)
            {
                return null;
            }
            
            for (Type type = source.GetType(); type != null; type = type.BaseType)
            {
                // Walking from the runtime type up through its base types finds private fields
                // declared on ancestors, which a single GetField call on the derived type would
                // miss.
                var field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                {
                    return field.GetValue(source);
                }
            }

            return null;
        }

        public static object GetValue_Imp(object source, string name, int index)
        {
            if (GetValue_Imp(source, name) is not IEnumerable enumerable)
            {
                return null;
            }
            IEnumerator enm = enumerable.GetEnumerator();
            // Advances index + 1 times, so index 2 stops on the third element. Running out first
            // returns null.
            for (int i = 0; i <= index; i++)
            {
                if (!enm.MoveNext())
                {
                    return null;
                }
            }

            return enm.Current;
        }
        
        public static bool IsArray(object source, string name)
        {
            if (source == null)
            {
                return false;
            }
            
            for (Type type = source.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                {
                    // Any IEnumerable field counts, including strings and lists, not just arrays.
                    return typeof(IEnumerable).IsAssignableFrom(field.FieldType);
                }
            }

            return false;
        }
    }
}
