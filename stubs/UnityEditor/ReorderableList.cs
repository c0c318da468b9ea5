// Stand-in for UnityEditorInternal.ReorderableList: draws its header and element callbacks (recorded IMGUI)
// and "+"/"-" buttons that add or remove an element through the callbacks or the serialized array; a click on
// "+" gives the list the keyboard control (one list holds it at a time), and a list holds it too while the list
// of one of its elements does (that list is part of the element).
using System;
using System.Collections;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace UnityEditorInternal
{
    public partial class ReorderableList
    {
        public delegate void HeaderCallbackDelegate(Rect rect);
        public delegate void FooterCallbackDelegate(Rect rect);
        public delegate void ElementCallbackDelegate(Rect rect, int index, bool isActive, bool isFocused);
        public delegate float ElementHeightCallbackDelegate(int index);
        public delegate void AddCallbackDelegate(ReorderableList list);
        public delegate void RemoveCallbackDelegate(ReorderableList list);
        public delegate void SelectCallbackDelegate(ReorderableList list);
        public delegate void ChangedCallbackDelegate(ReorderableList list);
        public delegate void ReorderCallbackDelegate(ReorderableList list);
        public delegate bool CanRemoveCallbackDelegate(ReorderableList list);
        public delegate bool CanAddCallbackDelegate(ReorderableList list);

        public HeaderCallbackDelegate drawHeaderCallback;
        public FooterCallbackDelegate drawFooterCallback;
        public ElementCallbackDelegate drawElementCallback, drawElementBackgroundCallback;
        public ElementHeightCallbackDelegate elementHeightCallback;
        public AddCallbackDelegate onAddCallback;
        public RemoveCallbackDelegate onRemoveCallback;
        public SelectCallbackDelegate onSelectCallback;
        public ChangedCallbackDelegate onChangedCallback;
        public ReorderCallbackDelegate onReorderCallback;
        public CanRemoveCallbackDelegate onCanRemoveCallback;
        public CanAddCallbackDelegate onCanAddCallback;

        public SerializedProperty serializedProperty { get; set; }
        public IList list { get; set; }
        public int index { get; set; } = -1;
        public bool draggable, displayAdd, displayRemove;
        public float elementHeight = 21, headerHeight = 20, footerHeight = 20;
        public int count => serializedProperty?.arraySize ?? list?.Count ?? 0;

        public ReorderableList(IList elements, Type elementType) : this(elements, elementType, true, true, true, true) { }
        public ReorderableList(IList elements, Type elementType, bool draggable, bool displayHeader, bool displayAddButton, bool displayRemoveButton)
        {
            list = elements; this.draggable = draggable; displayAdd = displayAddButton; displayRemove = displayRemoveButton;
        }
        public ReorderableList(SerializedObject serializedObject, SerializedProperty elements) : this(serializedObject, elements, true, true, true, true) { }
        public ReorderableList(SerializedObject serializedObject, SerializedProperty elements, bool draggable, bool displayHeader, bool displayAddButton, bool displayRemoveButton)
        {
            serializedProperty = elements; this.draggable = draggable; displayAdd = displayAddButton; displayRemove = displayRemoveButton;
        }

        public void Select(int index) => this.index = index;
        public void ClearSelection() => index = -1;
        public bool IsSelected(int index) => this.index == index;

        static ReorderableList keyboardControl;
        public bool HasKeyboardControl() => keyboardControl == this || serializedProperty != null
            && keyboardControl?.serializedProperty?.propertyPath.StartsWith(serializedProperty.propertyPath + ".Array.data[") == true;
        public float GetHeight() => headerHeight + footerHeight + Enumerable.Range(0, count).Sum(i => elementHeightCallback?.Invoke(i) ?? elementHeight);

        public void DoLayoutList() => DoList(new Rect(0, 0, EditorGUIUtility.currentViewWidth, headerHeight));
        public void DoList(Rect rect)
        {
            if (drawHeaderCallback != null) drawHeaderCallback(rect);
            else GUIRecorder.Label("Label", serializedProperty?.displayName ?? "List");
            for (var i = 0; i < count; i++)
            {
                // Each element rect starts at the header's own y here, while Unity stacks the
                // elements one below another under the header.
                var r = new Rect(rect.x, rect.y, rect.width, elementHeightCallback?.Invoke(i) ?? elementHeight);
                if (drawElementCallback != null) drawElementCallback(r, i, i == index, false);
                else if (serializedProperty != null) EditorGUI.PropertyField(r, serializedProperty.GetArrayElementAtIndex(i));
            }
            drawFooterCallback?.Invoke(rect);
            // With only an IList and no onAddCallback or onRemoveCallback, "+" adds nothing and
            // "-" removes nothing in this stub, while Unity's default buttons add an element to
            // the list or remove the selected one.
            if (displayAdd && GUIRecorder.Button("ListAdd", "+") && (onCanAddCallback?.Invoke(this) ?? true))
            {
                keyboardControl = this;
                if (onAddCallback != null) onAddCallback(this);
                else if (serializedProperty != null) { serializedProperty.arraySize++; index = count - 1; }
                onChangedCallback?.Invoke(this);
            }
            if (displayRemove && GUIRecorder.Button("ListRemove", "-") && index >= 0 && (onCanRemoveCallback?.Invoke(this) ?? true))
            {
                if (onRemoveCallback != null) onRemoveCallback(this);
                else if (serializedProperty != null) { serializedProperty.DeleteArrayElementAtIndex(index); index = Math.Min(index, count - 1); }
                onChangedCallback?.Invoke(this);
            }
        }
    }
}
