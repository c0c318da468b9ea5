// Stand-in for UnityEditor.Undo: no undo history is kept; changes and destruction happen at once, group names
// and numbers are kept. As the engine, an object recorded with RecordObject that changed by the end of the frame
// is marked dirty (its scene too).
using UnityEngine;

namespace UnityEditor
{
    public static partial class Undo
    {
        static int group;
        static string groupName = "";

        static readonly System.Collections.Generic.List<(Object target, string state)> recorded = new System.Collections.Generic.List<(Object, string)>();

        public static void RecordObject(Object objectToUndo, string name) => recorded.Add((objectToUndo, AssetJson.WriteFields(objectToUndo).ToString()));
        /// <summary>Run at the end of each editor frame.</summary>
        internal static void FlushRecords()
        {
            foreach (var (target, state) in recorded)
                if (target && AssetJson.WriteFields(target).ToString() != state) EditorUtility.SetDirty(target);
            recorded.Clear();
        }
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
