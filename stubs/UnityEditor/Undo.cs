// Stand-in for UnityEditor.Undo: no undo history is kept; changes and destruction happen at once, group names
// and numbers are kept.
using UnityEngine;

namespace UnityEditor
{
    public static partial class Undo
    {
        static int group;
        static string groupName = "";

        public static void RecordObject(Object objectToUndo, string name) { }
        public static void RecordObjects(Object[] objectsToUndo, string name) { }
        public static void RegisterCompleteObjectUndo(Object objectToUndo, string name) { }
        public static void RegisterCreatedObjectUndo(Object objectToUndo, string name) { }
        public static void DestroyObjectImmediate(Object objectToUndo) => Object.DestroyImmediate(objectToUndo);
        public static T AddComponent<T>(GameObject go) where T : Component => go.AddComponent<T>();
        public static void SetTransformParent(Transform transform, Transform newParent, string name) => transform.SetParent(newParent, true);
        public static void SetCurrentGroupName(string name) => groupName = name;
        public static string GetCurrentGroupName() => groupName;
        public static int GetCurrentGroup() => group;
        public static void IncrementCurrentGroup() { group++; groupName = ""; }
        public static void CollapseUndoOperations(int groupIndex) { }
    }
}
