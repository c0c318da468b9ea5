// Stand-in for UnityEditor.Editor (custom inspectors), CustomEditor and CanEditMultipleObjects: CreateEditor
// finds the [CustomEditor] for the target's type, sets the targets, then runs OnEnable. The host draws
// OnInspectorGUI each frame (recorded by GUIRecorder) or builds CreateInspectorGUI once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CustomEditor : Attribute
    {
        public Type inspectedType;
        public bool editorForChildClasses;
        public bool isFallback { get; set; }
        public CustomEditor(Type inspectedType) { this.inspectedType = inspectedType; }
        public CustomEditor(Type inspectedType, bool editorForChildClasses) { this.inspectedType = inspectedType; this.editorForChildClasses = editorForChildClasses; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CanEditMultipleObjects : Attribute { }

    public partial class Editor : ScriptableObject
    {
        Object[] targets_ = new Object[0];
        SerializedObject serializedObject_;

        public Object target { get => targets_.FirstOrDefault(); set => targets_ = new[] { value }; }
        public Object[] targets => targets_;
        public SerializedObject serializedObject => serializedObject_ ?? (serializedObject_ = new SerializedObject(targets_));
        /// <summary>The IMGUI controls recorded in this inspector's last OnInspectorGUI.</summary>
        public List<GUIRecorder.Control> LastControls = new List<GUIRecorder.Control>();
        /// <summary>The UI Toolkit inspector, when CreateInspectorGUI built one.</summary>
        public VisualElement InspectorElement;

        public virtual void OnInspectorGUI() => DrawDefaultInspector();
        public virtual VisualElement CreateInspectorGUI() => null;
        public virtual bool RequiresConstantRepaint() => false;
        public virtual bool HasPreviewGUI() => false;
        public virtual bool UseDefaultMargins() => true;
        /// <summary>
        /// Empty here, whereas Unity's Repaint redraws every inspector that shows this editor.
        /// </summary>
        public void Repaint() { }

        public bool DrawDefaultInspector()
        {
            GUI.changed = false;
            serializedObject.UpdateIfRequiredOrScript();
            var it = serializedObject.GetIterator();
            for (var enter = true; it.NextVisible(enter); enter = false) EditorGUILayout.PropertyField(it, true);
            serializedObject.ApplyModifiedProperties();
            return GUI.changed;
        }

        /// <summary>The [CustomEditor] type for a target type (an exact one first, then one for a base class).</summary>
        public static Type EditorTypeFor(Type targetType)
        {
            var editors = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            }).Where(t => typeof(Editor).IsAssignableFrom(t) && !t.IsAbstract)
              .SelectMany(t => t.GetCustomAttributes(typeof(CustomEditor), false).Cast<CustomEditor>().Select(a => (type: t, attr: a))).ToList();
            for (var t = targetType; t != null; t = t.BaseType)
            {
                // isFallback is never consulted here, so a fallback editor can win over a regular
                // one for the same type; Unity matches a fallback editor only when no non-fallback
                // editor matches.
                var found = editors.FirstOrDefault(e => e.attr.inspectedType == t && (t == targetType || e.attr.editorForChildClasses));
                if (found.type != null) return found.type;
            }
            return null;
        }

        public static Editor CreateEditor(Object targetObject) => CreateEditor(new[] { targetObject }, null);
        public static Editor CreateEditor(Object targetObject, Type editorType) => CreateEditor(new[] { targetObject }, editorType);
        public static Editor CreateEditor(Object[] targetObjects) => CreateEditor(targetObjects, null);
        public static Editor CreateEditor(Object[] targetObjects, Type editorType)
        {
            if (targetObjects == null || targetObjects.Length == 0 || !targetObjects[0]) return null;
            var type = editorType ?? EditorTypeFor(targetObjects[0].GetType()) ?? typeof(Editor);
            var editor = (Editor)Activator.CreateInstance(type, true);
            editor.targets_ = targetObjects;
            MonoBehaviour.Invoke(editor, "Awake");
            MonoBehaviour.Invoke(editor, "OnEnable");
            return editor;
        }
        public static void CreateCachedEditor(Object targetObject, Type editorType, ref Editor previousEditor)
        {
            if (previousEditor && previousEditor.target == targetObject && (editorType == null || previousEditor.GetType() == editorType)) return;
            if (previousEditor) DestroyImmediate(previousEditor);
            previousEditor = CreateEditor(targetObject, editorType);
        }

        protected override void OnDestroyed()
        {
            MonoBehaviour.Invoke(this, "OnDisable");
            MonoBehaviour.Invoke(this, "OnDestroy");
        }
    }
}
