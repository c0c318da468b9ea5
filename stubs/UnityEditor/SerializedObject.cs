// Stand-in for UnityEditor.SerializedObject and SerializedProperty: properties are the target's serialized
// fields (public or [SerializeField], not [NonSerialized]) reached by reflection through Unity's property
// paths ("a.b", "list.Array.size", "list.Array.data[2]"). As the engine's, it holds its own copy of the targets'
// serialized fields: Update reads the copy from the targets, ApplyModifiedProperties writes it into them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public enum SerializedPropertyType
    {
        Generic = -1, Integer = 0, Boolean = 1, Float = 2, String = 3, Color = 4, ObjectReference = 5, LayerMask = 6, Enum = 7,
        Vector2 = 8, Vector3 = 9, Vector4 = 10, Rect = 11, ArraySize = 12, Character = 13, AnimationCurve = 14, Bounds = 15,
        Gradient = 16, Quaternion = 17, ExposedReference = 18, FixedBufferSize = 19, Vector2Int = 20, Vector3Int = 21,
        RectInt = 22, BoundsInt = 23, ManagedReference = 24, Hash128 = 25
    }

    public class SerializedObject : IDisposable
    {
        public Object[] targetObjects { get; }
        public Object targetObject => targetObjects.FirstOrDefault();
        public bool hasModifiedProperties { get; internal set; }
        public bool isEditingMultipleObjects => targetObjects.Length > 1;

        public SerializedObject(Object obj) : this(new[] { obj }) { }
        public SerializedObject(Object[] objs) { targetObjects = objs; Update(); }
        internal object[] copies;

        public SerializedProperty FindProperty(string propertyPath) => SerializedProperty.Exists(this, propertyPath) ? new SerializedProperty(this, propertyPath) : null;
        public SerializedProperty GetIterator() => new SerializedProperty(this, "");
        public void Update()
        {
            copies = targetObjects.Select(t => t == null ? null : SerializedProperty.Transfer(t, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t.GetType()), 0)).ToArray();
            hasModifiedProperties = false;
        }
        /// <summary>
        /// Always updates and returns true here, while Unity updates only when the object changed
        /// since the last read and returns whether it did.
        /// </summary>
        public bool UpdateIfRequiredOrScript() { Update(); return true; }
        public void SetIsDifferentCacheDirty() { }
        public bool ApplyModifiedProperties()
        {
            var modified = hasModifiedProperties;
            hasModifiedProperties = false;
            if (modified)
                for (var i = 0; i < targetObjects.Length; i++)
                {
                    SerializedProperty.Transfer(copies[i], targetObjects[i], 0);
                    EditorUtility.SetDirty(targetObjects[i]);
                }
            return modified;
        }
        /// <summary>
        /// Neither apply call records an undo step in this stub, while Unity's
        /// ApplyModifiedProperties records one and only the WithoutUndo variant skips it.
        /// </summary>
        public bool ApplyModifiedPropertiesWithoutUndo() => ApplyModifiedProperties();
        public void Dispose() { }
    }

    public class SerializedProperty
    {
        static readonly Dictionary<string, bool> expanded = new Dictionary<string, bool>();
        static readonly Regex element = new Regex(@"^data\[(\d+)\]$");

        public SerializedObject serializedObject { get; }
        public string propertyPath { get; private set; }

        internal SerializedProperty(SerializedObject so, string path) { serializedObject = so; propertyPath = path; }

        // ---- reflection over the serialized fields ----

        static bool HasAttribute(MemberInfo m, string name) => m.GetCustomAttributes(true).Any(a => a.GetType().Name == name + "Attribute" || a.GetType().Name == name);

        /// <summary>The fields Unity serializes, base class first.</summary>
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || HasAttribute(f, "SerializeField") || HasAttribute(f, "SerializeReference"))
                            && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !(f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>)));
        }

        static FieldInfo FieldOf(Type type, string name) => type == null ? null : Fields(type).LastOrDefault(f => f.Name == name);

        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && typeof(IList).IsAssignableFrom(t) ? t.GetGenericArguments()[0] : null;
        static bool IsList(Type t) => t != null && t != typeof(string) && ElementType(t) != null;
        static bool IsLeaf(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4)
                                      || t == typeof(Color) || t == typeof(Quaternion) || t == typeof(Rect) || t == typeof(Vector2Int) || t == typeof(Vector3Int) || t == typeof(LayerMask) || t == typeof(Color32);

        static object New(Type t) => typeof(Object).IsAssignableFrom(t) ? null : t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);

        /// <summary>Writes the serialized fields of from into to, keeping to's lists and nested objects (as the engine
        /// reads serialized data into an object) and copying the rest; hands back what to holds.</summary>
        internal static object Transfer(object from, object to, int depth)
        {
            if (from == null || depth > 10 || depth > 0 && (IsLeaf(from.GetType()) || from.GetType().IsValueType || !(from is IList) && !from.GetType().IsSerializable)) return from;
            if (from is IList list)
            {
                var elementType = ElementType(from.GetType());
                var into = to is IList l && to.GetType() == from.GetType() && (!(to is Array a) || a.Length == list.Count) ? l : (IList)(from is Array ? Array.CreateInstance(elementType, list.Count) : Activator.CreateInstance(from.GetType()));
                if (!(into is Array)) { while (into.Count > list.Count) into.RemoveAt(into.Count - 1); while (into.Count < list.Count) into.Add(elementType != null && elementType.IsValueType ? list[into.Count] : null); }
                for (var i = 0; i < list.Count; i++) into[i] = Transfer(list[i], into[i], depth + 1);
                return into;
            }
            if (to == null || to.GetType() != from.GetType()) to = New(from.GetType());
            foreach (var f in Fields(from.GetType())) f.SetValue(to, Transfer(f.GetValue(from), f.GetValue(to), depth + 1));
            return to;
        }

        /// <summary>(value, declared type) at a path of one target; null type when the path leads nowhere.</summary>
        static (object value, Type type) Resolve(object root, string path)
        {
            object value = root;
            var type = root?.GetType();
            if (path == "") return (value, type);
            var tokens = path.Split('.');
            for (var i = 0; i < tokens.Length; i++)
            {
                if (type == null) return (null, null);
                if (tokens[i] == "Array" && IsList(type) && i + 1 < tokens.Length)
                {
                    var list = value as IList;
                    var m = element.Match(tokens[++i]);
                    if (tokens[i] == "size") return (list?.Count ?? 0, typeof(int));
                    if (!m.Success) return (null, null);
                    var index = int.Parse(m.Groups[1].Value);
                    type = ElementType(type);
                    if (list == null || index >= list.Count) return (null, null);
                    value = list[index];
                    continue;
                }
                // Structs such as Vector2 or Color have their fields (x, y, r...) as child properties
                var f = value == null || i > 0 && IsLeaf(type) && !(type.IsValueType && !type.IsPrimitive && !type.IsEnum) || IsList(type) ? null : FieldOf(value.GetType(), tokens[i]);
                if (f == null) return (null, null);
                type = f.FieldType;
                var child = f.GetValue(value);
                if (child == null && !IsLeaf(type) && !type.IsInterface && !type.IsAbstract)
                {
                    child = New(type);
                    f.SetValue(value, child);
                }
                value = child;
            }
            return (value, type);
        }

        internal static bool Exists(SerializedObject so, string path) => so.targetObject != null && Resolve(so.copies[0], path).type != null;

        /// <summary>Writes value at the path under container and hands the (possibly copied) container back.</summary>
        static object Assign(object container, string[] tokens, int i, object value)
        {
            if (tokens[i] == "Array")
            {
                var list = (IList)container;
                if (tokens[i + 1] == "size") return Resize(container, (int)Convert.ChangeType(value, typeof(int)));
                var index = int.Parse(element.Match(tokens[i + 1]).Groups[1].Value);
                list[index] = i + 2 == tokens.Length ? value : Assign(list[index], tokens, i + 2, value);
                return container;
            }
            var f = FieldOf(container.GetType(), tokens[i]);
            var v = i + 1 == tokens.Length ? Coerce(value, f.FieldType) : Assign(f.GetValue(container), tokens, i + 1, value);
            f.SetValue(container, v);
            return container;
        }

        static object Coerce(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return Enum.ToObject(type, value);
            return Convert.ChangeType(value, type);
        }

        /// <summary>
        /// Growing fills new reference-type slots with fresh default objects (null for Unity
        /// objects), while Unity copies the last element into each new slot; value types repeat the
        /// last value here as in Unity.
        /// </summary>
        static object Resize(object container, int size)
        {
            var elementType = ElementType(container.GetType());
            if (container is Array a)
            {
                var b = Array.CreateInstance(elementType, size);
                Array.Copy(a, b, Math.Min(a.Length, size));
                for (var k = a.Length; k < size; k++) b.SetValue(k > 0 && elementType.IsValueType ? b.GetValue(k - 1) : New(elementType), k);
                return b;
            }
            var list = (IList)container;
            while (list.Count > size) list.RemoveAt(list.Count - 1);
            while (list.Count < size) list.Add(list.Count > 0 && elementType.IsValueType ? list[list.Count - 1] : New(elementType));
            return list;
        }

        object Get() => Resolve(serializedObject.copies[0], propertyPath).value;
        internal Type DeclaredType => Resolve(serializedObject.copies[0], propertyPath).type;

        void Set(object value)
        {
            var tokens = propertyPath.Split('.');
            foreach (var t in serializedObject.copies) Assign(t, tokens, 0, value);
            serializedObject.hasModifiedProperties = true;
        }

        // ---- what a property is ----

        public string name => propertyPath.Split('.').Last();
        public string displayName => element.IsMatch(name) ? "Element " + element.Match(name).Groups[1].Value : ObjectNames.NicifyVariableName(name);
        /// <summary>
        /// Always empty here, while Unity returns the text of a Tooltip attribute on the field.
        /// </summary>
        public string tooltip => "";
        public int depth => propertyPath == "" ? -1 : propertyPath.Replace(".Array.data[", "[").Count(c => c == '.');
        /// <summary>
        /// Always true here, while Unity returns false for a property whose object cannot be
        /// edited.
        /// </summary>
        public bool editable => true;
        public bool hasMultipleDifferentValues => serializedObject.copies.Select(t => Resolve(t, propertyPath).value).Distinct().Count() > 1;
        public bool isExpanded
        {
            get => expanded.TryGetValue(serializedObject.targetObject.GetInstanceID() + propertyPath, out var e) && e;
            set => expanded[serializedObject.targetObject.GetInstanceID() + propertyPath] = value;
        }
        /// <summary>
        /// A string is not an array here, while Unity reports strings with isArray true.
        /// </summary>
        public bool isArray => IsList(DeclaredType);
        public bool hasChildren => !IsLeaf(DeclaredType ?? typeof(int));
        public bool hasVisibleChildren => hasChildren;
        public string type => DeclaredType?.Name ?? "";

        public SerializedPropertyType propertyType
        {
            get
            {
                var t = DeclaredType;
                if (propertyPath.EndsWith(".Array.size")) return SerializedPropertyType.ArraySize;
                if (t == null) return SerializedPropertyType.Generic;
                if (t == typeof(bool)) return SerializedPropertyType.Boolean;
                if (t.IsEnum) return SerializedPropertyType.Enum;
                if (t == typeof(float) || t == typeof(double)) return SerializedPropertyType.Float;
                if (t == typeof(char)) return SerializedPropertyType.Character;
                if (t.IsPrimitive) return SerializedPropertyType.Integer;
                if (t == typeof(string)) return SerializedPropertyType.String;
                if (t == typeof(Color) || t == typeof(Color32)) return SerializedPropertyType.Color;
                if (typeof(Object).IsAssignableFrom(t)) return SerializedPropertyType.ObjectReference;
                if (t == typeof(LayerMask)) return SerializedPropertyType.LayerMask;
                if (t == typeof(Vector2)) return SerializedPropertyType.Vector2;
                if (t == typeof(Vector3)) return SerializedPropertyType.Vector3;
                if (t == typeof(Vector4)) return SerializedPropertyType.Vector4;
                if (t == typeof(Quaternion)) return SerializedPropertyType.Quaternion;
                if (t == typeof(Rect)) return SerializedPropertyType.Rect;
                if (t == typeof(Vector2Int)) return SerializedPropertyType.Vector2Int;
                if (t == typeof(Vector3Int)) return SerializedPropertyType.Vector3Int;
                // Types not listed above, such as AnimationCurve, Bounds or Gradient, come out
                // Generic in this stub, while Unity gives them their own kinds.
                return SerializedPropertyType.Generic;
            }
        }

        // ---- values ----

        public int intValue { get => Convert.ToInt32(Get()); set => Set(value); }
        public long longValue { get => Convert.ToInt64(Get()); set => Set(value); }
        public float floatValue { get => Convert.ToSingle(Get()); set => Set(value); }
        public double doubleValue { get => Convert.ToDouble(Get()); set => Set(value); }
        public bool boolValue { get => (bool)Get(); set => Set(value); }
        public string stringValue { get => Get() as string ?? ""; set => Set(value); }
        public Object objectReferenceValue { get => Get() as Object; set => Set(value); }
        public Vector2 vector2Value { get => (Vector2)Get(); set => Set(value); }
        public Vector3 vector3Value { get => (Vector3)Get(); set => Set(value); }
        public Vector4 vector4Value { get => (Vector4)Get(); set => Set(value); }
        public Quaternion quaternionValue { get => (Quaternion)Get(); set => Set(value); }
        public Color colorValue { get => Get() is Color32 c ? (Color)c : (Color)Get(); set => Set(DeclaredType == typeof(Color32) ? (object)(Color32)value : value); }
        public Rect rectValue { get => (Rect)Get(); set => Set(value); }
        public object boxedValue { get => Get(); set => Set(value); }
        public object managedReferenceValue { get => Get(); set => Set(value); }
        public string[] enumNames => DeclaredType.IsEnum ? Enum.GetNames(DeclaredType) : new string[0];
        public string[] enumDisplayNames => enumNames.Select(ObjectNames.NicifyVariableName).ToArray();
        public int enumValueIndex
        {
            get => Array.IndexOf(Enum.GetValues(DeclaredType), Get());
            set => Set(Enum.GetValues(DeclaredType).GetValue(value));
        }
        public int enumValueFlag { get => Convert.ToInt32(Get()); set => Set(Enum.ToObject(DeclaredType, value)); }

        // ---- arrays ----

        public int arraySize
        {
            get => (Get() as IList)?.Count ?? 0;
            set => Set(Resize(Get() ?? New(DeclaredType), value));
        }
        public SerializedProperty GetArrayElementAtIndex(int index) => index >= 0 && index < arraySize ? new SerializedProperty(serializedObject, $"{propertyPath}.Array.data[{index}]") : null;
        public void InsertArrayElementAtIndex(int index)
        {
            var list = (Get() as IList)?.Cast<object>().ToList() ?? new List<object>();
            var elementType = ElementType(DeclaredType);
            // The new element is a fresh default object for reference types here, while Unity
            // duplicates the element at the index.
            list.Insert(index, list.Count > 0 && elementType.IsValueType ? list[Math.Min(index, list.Count - 1)] : New(elementType));
            SetList(list);
        }
        public void DeleteArrayElementAtIndex(int index)
        {
            var list = ((IList)Get()).Cast<object>().ToList();
            if (list[index] is Object o && o) list[index] = null;
            else list.RemoveAt(index);
            SetList(list);
        }
        public bool MoveArrayElement(int srcIndex, int dstIndex)
        {
            var list = ((IList)Get()).Cast<object>().ToList();
            var item = list[srcIndex];
            list.RemoveAt(srcIndex);
            list.Insert(dstIndex, item);
            SetList(list);
            return true;
        }
        public void ClearArray() => SetList(new List<object>());
        void SetList(List<object> items)
        {
            var t = DeclaredType;
            var elementType = ElementType(t);
            IList result = t.IsArray ? Array.CreateInstance(elementType, items.Count) : (IList)Activator.CreateInstance(t);
            for (var i = 0; i < items.Count; i++)
                if (t.IsArray) result[i] = items[i];
                else result.Add(items[i]);
            Set(result);
        }

        // ---- navigation ----

        public SerializedProperty FindPropertyRelative(string relativePropertyPath)
        {
            var path = propertyPath == "" ? relativePropertyPath : propertyPath + "." + relativePropertyPath;
            return Exists(serializedObject, path) ? new SerializedProperty(serializedObject, path) : null;
        }
        public SerializedProperty Copy() => new SerializedProperty(serializedObject, propertyPath);

        /// <summary>Every property path under the object, depth first (the order Next visits).</summary>
        List<(string path, bool hidden)> All()
        {
            var result = new List<(string, bool)>();
            void Walk(object value, Type type, string prefix, bool hidden, int depth)
            {
                if (value == null || type == null || depth > 10) return;
                if (IsList(type))
                {
                    var list = (IList)value;
                    result.Add((prefix + "Array.size", hidden));
                    for (var i = 0; i < list.Count; i++)
                    {
                        var p = prefix + $"Array.data[{i}]";
                        result.Add((p, hidden));
                        if (!IsLeaf(ElementType(type))) Walk(list[i], ElementType(type), p + ".", hidden, depth + 1);
                    }
                    return;
                }
                if (depth > 0 && IsLeaf(type)) return;
                foreach (var f in Fields(value.GetType()))
                {
                    var h = hidden || HasAttribute(f, "HideInInspector");
                    result.Add((prefix + f.Name, h));
                    Walk(f.GetValue(value), f.FieldType, prefix + f.Name + ".", h, depth + 1);
                }
            }
            Walk(serializedObject.copies[0], serializedObject.targetObject.GetType(), "", false, 0);
            return result;
        }

        public bool Next(bool enterChildren) => Move(enterChildren, false);
        public bool NextVisible(bool enterChildren) => Move(enterChildren && (propertyPath == "" || isExpanded), true);

        bool Move(bool enterChildren, bool visibleOnly)
        {
            if (propertyPath == null) return false;
            var all = All();
            var i = propertyPath == "" ? -1 : all.FindIndex(p => p.path == propertyPath);
            if (i < 0 && propertyPath != "") return false;
            var j = i + 1;
            if (!enterChildren && i >= 0)
                while (j < all.Count && all[j].path.StartsWith(propertyPath + ".")) j++;
            while (visibleOnly && j < all.Count && all[j].hidden) j++;
            if (j >= all.Count) { propertyPath = null; return false; }
            propertyPath = all[j].path;
            return true;
        }

        public SerializedProperty GetEndProperty(bool includeInvisibleChildren = false)
        {
            var end = Copy();
            if (!end.Next(false)) end.propertyPath = null;
            return end;
        }

        public static bool EqualContents(SerializedProperty x, SerializedProperty y) => x?.serializedObject == y?.serializedObject && x?.propertyPath == y?.propertyPath;
        public static bool DataEquals(SerializedProperty x, SerializedProperty y) => Equals(x.Get(), y.Get());
    }

    public static class ObjectNames
    {
        /// <summary>"m_myField" and "_myField" become "My Field".</summary>
        public static string NicifyVariableName(string name)
        {
            if (name.StartsWith("m_")) name = name.Substring(2);
            name = name.TrimStart('_');
            if (name.Length > 1 && name[0] == 'k' && char.IsUpper(name[1])) name = name.Substring(1);
            var spaced = Regex.Replace(name, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
            return spaced.Length == 0 ? spaced : char.ToUpperInvariant(spaced[0]) + spaced.Substring(1);
        }
        public static string GetClassName(Object obj) => obj.GetType().Name;
        public static string GetInspectorTitle(Object obj) => obj.name + " (" + NicifyVariableName(obj.GetType().Name) + ")";
    }
}
