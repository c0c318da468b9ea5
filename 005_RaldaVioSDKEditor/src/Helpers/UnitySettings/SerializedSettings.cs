/*
 * Pushes a list of setting entries onto Unity serialized data and reports which properties it
 * actually changed. Every method looks each entry up in one of three ways: by full property path
 * through a SerializedObject, by walking every property and comparing its name, or by a relative
 * path under a parent SerializedProperty. Whatever the lookup, an entry is written only when its
 * Matches check returns false and its SetValue call returns true, and a missing property only logs
 * a warning. The methods that build their own SerializedObject write changes back and mark the
 * target dirty. The relative-path methods leave writing back to the caller.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Helpers.UnitySettings
{
    internal static class SerializedSettings
    {
        /// <summary>
        /// Looks up each entry by its full property path on a new SerializedObject over target. It
        /// returns strings of the form "targetName.PropertyPath" for the entries it changed, so an
        /// entry for "m_Speed" on target name "Player" adds "Player.m_Speed".
        /// </summary>
        public static List<string> ApplyToObject(Object target, SettingEntry[] entries, string targetName)
        {
            var applied = new List<string>();
            // A null target or entries array returns an empty list without logging anything. A
            // null element inside entries throws when its PropertyPath is read.
            if (target == null || entries == null) return applied;

            // The SerializedObject holds the edits until they are applied at the end, so every
            // entry in this call lands in one write.
            var so = new SerializedObject(target);
            for (int i = 0; i < entries.Length; i++)
            {
                var e = entries[i];
                var sp = so.FindProperty(e.PropertyPath);
                // A missing path logs a warning and moves on, so the other entries are still
                // applied.
                if (sp == null) { Debug.LogWarning($"[{targetName}] Property not found: {e.PropertyPath}"); continue; }

                // Entries that already match are skipped, so they are not written and not
                // reported. An entry whose SetValue returns false is also left out of the list.
                if (!e.Matches(sp))
                    if (e.SetValue(sp))
                        applied.Add($"{targetName}.{e.PropertyPath}");
            }
            // Only applies and dirties when something changed. Without the write-back the
            // SerializedProperty edits are lost, and without SetDirty the editor may not save the
            // change. The write is made without an undo record.
            if (applied.Count > 0) { so.ApplyModifiedPropertiesWithoutUndo(); EditorUtility.SetDirty(target); }
            return applied;
        }
        /// <summary>
        /// Finds properties by their short name instead of by path. Any property at any depth whose
        /// name equals the entry's PropertyPath is a match.
        /// </summary>
        public static List<string> ApplyByFieldName(Object target, SettingEntry[] entries, string targetName)
        {
            var applied = new List<string>();
            if (target == null || entries == null) return applied;

            var so = new SerializedObject(target);
            for (int i = 0; i < entries.Length; i++)
            {
                var e = entries[i];

                // A fresh iterator is taken for each entry because the previous walk left its
                // iterator past the last property.
                var iter  = so.GetIterator();
                bool found = false;

                // Passing true descends into children, so nested fields are visited as well as
                // top-level ones.
                while (iter.Next(true))
                {
                    // The comparison is against the property's name, not its full path. A dotted
                    // path such as "a.b" therefore never matches here.
                    if (iter.name != e.PropertyPath) continue;
                    found = true;

                    // Every matching property is handled, not just the first. If two nested fields
                    // are both named "enabled", both are set, and "targetName.enabled" appears
                    // twice in the result.
                    if (!e.Matches(iter))
                    {
                        if (e.SetValue(iter)) applied.Add($"{targetName}.{e.PropertyPath}");
                    }
                }

                // Warns only when no property anywhere had the name. If the name was found but
                // already matched, nothing is logged.
                if (!found)
                    Debug.LogWarning($"[{targetName}] Property not found: {e.PropertyPath}");
            }
            if (applied.Count > 0) { so.ApplyModifiedPropertiesWithoutUndo(); EditorUtility.SetDirty(target); }
            return applied;
        }

        /// <summary>
        /// Works the same way as ApplyToObject: a path lookup on a new SerializedObject, with a
        /// single write-back when anything changed.
        /// </summary>
        public static List<string> ApplyToTarget(Object target, SettingEntry[] entries, string targetName)
        {
            var applied = new List<string>();
            if (target == null || entries == null) return applied;

            var so = new SerializedObject(target);
            for (int i = 0; i < entries.Length; i++)
            {
                var e = entries[i];
                var sp = so.FindProperty(e.PropertyPath);
                if (sp == null) { Debug.LogWarning($"[{targetName}] Property not found: {e.PropertyPath}"); continue; }

                if (!e.Matches(sp))
                    if (e.SetValue(sp))
                        applied.Add($"{targetName}.{e.PropertyPath}");
            }
            if (applied.Count > 0) { so.ApplyModifiedPropertiesWithoutUndo(); EditorUtility.SetDirty(target); }
            return applied;
        }
        /// <summary>
        /// Despite the different name, this follows the same full-depth name walk as
        /// ApplyByFieldName. The depth comes from Next(true), not from any recursion in this
        /// method.
        /// </summary>
        public static List<string> ApplyByFieldNameRecursive(Object target, SettingEntry[] entries, string targetName)
        {
            var applied = new List<string>();
            if (target == null || entries == null) return applied;

            var so = new SerializedObject(target);
            for (int i = 0; i < entries.Length; i++)
            {
                var e      = entries[i];
                var iter   = so.GetIterator();
                bool found = false;

                while (iter.Next(true))
                {
                    if (iter.name != e.PropertyPath) continue;

                    found = true;
                    if (!e.Matches(iter))
                        if (e.SetValue(iter))
                            applied.Add($"{targetName}.{e.PropertyPath}");
                }

                if (!found)
                    Debug.LogWarning($"[{targetName}] Property not found: {e.PropertyPath}");
            }
            if (applied.Count > 0) { so.ApplyModifiedPropertiesWithoutUndo(); EditorUtility.SetDirty(target); }
            return applied;
        }

        /// <summary>
        /// Resolves each entry's path relative to an existing parent property instead of to an
        /// object. This lets the same entries be used for a nested struct or an array element.
        /// </summary>
        public static List<string> ApplyRelativeToProperty(SerializedProperty parent, SettingEntry[] entries, string targetName)
        {
            var applied = new List<string>();
            if (parent == null || entries == null) return applied;

            for (int i = 0; i < entries.Length; i++)
            {
                var e  = entries[i];
                // The path is relative to parent, so "x" here refers to the child x of parent, not
                // a top-level x.
                var sp = parent.FindPropertyRelative(e.PropertyPath);
                if (sp == null) { Debug.LogWarning($"[{targetName}] Property not found: {e.PropertyPath}"); continue; }

                if (!e.Matches(sp))
                    if (e.SetValue(sp))
                        applied.Add($"{targetName}.{e.PropertyPath}");
            }
            // Changes are left pending on the parent's SerializedObject. The caller must apply
            // that object, or the edits are discarded, and no object is marked dirty here.
            return applied;
        }
        /// <summary>
        /// Another full-depth name walk, behaving like ApplyByFieldName, including the double
        /// report when the same name appears twice.
        /// </summary>
        public static List<string> ApplyMatchingFields(Object target, SettingEntry[] entries, string targetName)
        {
            var applied = new List<string>();
            if (target == null || entries == null) return applied;

            var so = new SerializedObject(target);

            for (int i = 0; i < entries.Length; i++)
            {
                var e       = entries[i];
                var iter    = so.GetIterator();
                bool found  = false;

                while (iter.Next(true))
                {
                    if (iter.name != e.PropertyPath) continue;

                    found = true;
                    if (!e.Matches(iter))
                        if (e.SetValue(iter))
                            applied.Add($"{targetName}.{e.PropertyPath}");
                }

                if (!found)
                    Debug.LogWarning($"[{targetName}] Property not found: {e.PropertyPath}");
            }

            // The write-back covers all entries at once, after every walk has finished.
            if (applied.Count > 0) { so.ApplyModifiedPropertiesWithoutUndo(); EditorUtility.SetDirty(target); }
            return applied;
        }
        /// <summary>
        /// Full-path lookup, the same as ApplyToObject, returning the changed "targetName.path"
        /// strings.
        /// </summary>
        public static List<string> Apply(Object target, SettingEntry[] entries, string targetName)
        {
            var applied = new List<string>();
            if (target == null || entries == null) return applied;

            var so = new SerializedObject(target);
            for (int i = 0; i < entries.Length; i++)
            {
                var e = entries[i];
                var sp = so.FindProperty(e.PropertyPath);
                if (sp == null) { Debug.LogWarning($"[{targetName}] Property not found: {e.PropertyPath}"); continue; }

                if (!e.Matches(sp))
                    if (e.SetValue(sp))
                        applied.Add($"{targetName}.{e.PropertyPath}");
            }
            if (applied.Count > 0) { so.ApplyModifiedPropertiesWithoutUndo(); EditorUtility.SetDirty(target); }
            return applied;
        }
        /// <summary>
        /// Full-path lookup on a new SerializedObject. A path that is not found is logged and
        /// skipped, and matching values are left untouched.
        /// </summary>
        public static List<string> ApplySettings(Object target, SettingEntry[] entries, string targetName)
        {
            var applied = new List<string>();
            if (target == null || entries == null) return applied;

            var so = new SerializedObject(target);
            for (int i = 0; i < entries.Length; i++)
            {
                var e  = entries[i];
                var sp = so.FindProperty(e.PropertyPath);
                if (sp == null) { Debug.LogWarning($"[{targetName}] Property not found: {e.PropertyPath}"); continue; }

                if (!e.Matches(sp))
                    if (e.SetValue(sp))
                        applied.Add($"{targetName}.{e.PropertyPath}");
            }
            if (applied.Count > 0) { so.ApplyModifiedPropertiesWithoutUndo(); EditorUtility.SetDirty(target); }
            return applied;
        }
        /// <summary>
        /// Name-based walk over every property. A name that occurs at several depths is set at each
        /// of them.
        /// </summary>
        public static List<string> ApplyByPropertyName(Object target, SettingEntry[] entries, string targetName)
        {
            var applied = new List<string>();
            if (target == null || entries == null) return applied;

            var so = new SerializedObject(target);
            for (int i = 0; i < entries.Length; i++)
            {
                var e      = entries[i];
                var iter   = so.GetIterator();
                bool found = false;

                while (iter.Next(true))
                {
                    // The short-name test means a property inside a nested field is a match as
                    // much as a top-level one.
                    if (iter.name != e.PropertyPath) continue;

                    found = true;
                    if (!e.Matches(iter))
                        if (e.SetValue(iter))
                            applied.Add($"{targetName}.{e.PropertyPath}");
                }

                if (!found)
                    Debug.LogWarning($"[{targetName}] Property not found: {e.PropertyPath}");
            }
            if (applied.Count > 0) { so.ApplyModifiedPropertiesWithoutUndo(); EditorUtility.SetDirty(target); }
            return applied;
        }
        /// <summary>
        /// Full-path lookup with one write-back at the end, the same as ApplyToObject.
        /// </summary>
        public static List<string> ApplyEntries(Object target, SettingEntry[] entries, string targetName)
        {
            var applied = new List<string>();
            if (target == null || entries == null) return applied;

            var so = new SerializedObject(target);
            for (int i = 0; i < entries.Length; i++)
            {
                var e  = entries[i];
                var sp = so.FindProperty(e.PropertyPath);
                if (sp == null) { Debug.LogWarning($"[{targetName}] Property not found: {e.PropertyPath}"); continue; }

                if (!e.Matches(sp))
                    if (e.SetValue(sp))
                        applied.Add($"{targetName}.{e.PropertyPath}");
            }
            if (applied.Count > 0) { so.ApplyModifiedPropertiesWithoutUndo(); EditorUtility.SetDirty(target); }
            return applied;
        }
        /// <summary>
        /// Relative lookup under parent, like ApplyRelativeToProperty. The caller still owns
        /// applying the parent's SerializedObject.
        /// </summary>
        public static List<string> ApplyToChildProperties(SerializedProperty parent, SettingEntry[] entries, string targetName)
        {
            var applied = new List<string>();
            if (parent == null || entries == null) return applied;

            for (int i = 0; i < entries.Length; i++)
            {
                var e  = entries[i];
                var sp = parent.FindPropertyRelative(e.PropertyPath);
                // A child missing under this parent logs the warning with targetName, so several
                // parents can be told apart in the log.
                if (sp == null) { Debug.LogWarning($"[{targetName}] Property not found: {e.PropertyPath}"); continue; }

                if (!e.Matches(sp))
                    if (e.SetValue(sp))
                        applied.Add($"{targetName}.{e.PropertyPath}");
            }
            return applied;
        }
        /// <summary>
        /// Relative lookup under parent, the same as ApplyRelativeToProperty. It performs no
        /// write-back and does not mark anything dirty.
        /// </summary>
        public static List<string> ApplyRelative(SerializedProperty parent, SettingEntry[] entries, string targetName)
        {
            var applied = new List<string>();
            if (parent == null || entries == null) return applied;

            for (int i = 0; i < entries.Length; i++)
            {
                var e  = entries[i];
                var sp = parent.FindPropertyRelative(e.PropertyPath);
                if (sp == null) { Debug.LogWarning($"[{targetName}] Property not found: {e.PropertyPath}"); continue; }

                if (!e.Matches(sp))
                    if (e.SetValue(sp))
                        applied.Add($"{targetName}.{e.PropertyPath}");
            }
            return applied;
        }
        /// <summary>
        /// Name-based walk, the same as ApplyByFieldName: it re-scans all properties for each
        /// entry, so the cost grows with entries times properties.
        /// </summary>
        public static List<string> ApplyByName(Object target, SettingEntry[] entries, string targetName)
        {
            var applied = new List<string>();
            if (target == null || entries == null) return applied;

            var so = new SerializedObject(target);
            for (int i = 0; i < entries.Length; i++)
            {
                var e      = entries[i];
                var iter   = so.GetIterator();
                bool found = false;

                while (iter.Next(true))
                {
                    if (iter.name != e.PropertyPath) continue;

                    found = true;
                    if (!e.Matches(iter))
                        if (e.SetValue(iter))
                            applied.Add($"{targetName}.{e.PropertyPath}");
                }

                if (!found)
                    Debug.LogWarning($"[{targetName}] Property not found: {e.PropertyPath}");
            }
            if (applied.Count > 0) { so.ApplyModifiedPropertiesWithoutUndo(); EditorUtility.SetDirty(target); }
            return applied;
        }
        /// <summary>
        /// Relative lookup under parent, with the same pending-changes rule as the other
        /// parent-based methods.
        /// </summary>
        public static List<string> ApplyRelativeEntries(SerializedProperty parent, SettingEntry[] entries, string targetName)
        {
            var applied = new List<string>();
            if (parent == null || entries == null) return applied;

            for (int i = 0; i < entries.Length; i++)
            {
                var e  = entries[i];
                var sp = parent.FindPropertyRelative(e.PropertyPath);
                if (sp == null) { Debug.LogWarning($"[{targetName}] Property not found: {e.PropertyPath}"); continue; }

                if (!e.Matches(sp))
                    if (e.SetValue(sp))
                        applied.Add($"{targetName}.{e.PropertyPath}");
            }
            // The returned list only records what SetValue changed. The changes are not yet
            // written to the asset.
            return applied;
        }
    }
}
