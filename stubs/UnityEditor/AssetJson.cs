// Stand-in for Unity's serialized file forms: one plain JSON form of the stand-in's own for scenes (.unity),
// prefabs (.prefab) and other assets (.asset, .mat, ...). Each object has its name, parent, active flag, local
// position/rotation/scale and components (type and serialized fields); a reference to another object in the
// file is its hierarchy path, a reference to an asset is its asset path, and objects that are neither are
// written inline.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class AssetJson
    {
        static readonly string[] StandInAssemblies = { "UnityEngine", "UnityEditor", "UnityPackages" };
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        public static Type FindType(string fullName)
        {
            lock (typeCache)
            {
                if (typeCache.TryGetValue(fullName, out var cached) && cached != null) return cached;
                // Types are found by full name across the loaded assemblies, where Unity's files
                // name a script by its asset GUID. A class that is renamed or moved to another
                // namespace is therefore not found here, and ReadTree skips its component with a
                // warning.
                var t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName, false)).FirstOrDefault(x => x != null);
                return typeCache[fullName] = t;
            }
        }

        static bool IsStandIn(Type t) => StandInAssemblies.Contains(t.Assembly.GetName().Name);

        /// <summary>The fields Unity would serialize: public or [SerializeField] ones of project types, all of the stand-ins' own.</summary>
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.Name == "gameObjectRef" || !Serializable(f.FieldType)) continue;
                    if (IsStandIn(t) || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))) yield return f;
                }
        }

        static bool Serializable(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested containers pass here: for a list of int arrays, the element check comes back
            // to this line and gives true. Unity's serializer skips jagged arrays and nested lists
            // or arrays.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer || t == typeof(object) || t.IsGenericType) return false;
            return t.IsSerializable || IsStandIn(t);
        }

        // ---------- writing ----------

        class Writer
        {
            public readonly Dictionary<GameObject, string> paths = new Dictionary<GameObject, string>();
            readonly Dictionary<Object, int> inlined = new Dictionary<Object, int>();

            public JObject Object(Object o)
            {
                var fields = new JObject();
                foreach (var f in Fields(o.GetType())) fields[f.Name] = Value(f.GetValue(o), f.FieldType, 0);
                return new JObject { ["type"] = o.GetType().FullName, ["name"] = o.name, ["fields"] = fields };
            }

            public JToken Value(object v, Type t, int depth)
            {
                // A null field is written as null, and so is any value more than 16 levels deep.
                // Unity instead stores a null field of a serializable class as a new empty
                // instance and stops inline nesting at 10 levels.
                if (v == null || depth > 16) return JValue.CreateNull();
                if (v is Object o) return Reference(o);
                var vt = v.GetType();
                if (vt.IsPrimitive || v is string) return new JValue(v);
                // Enums are stored by member name, while Unity stores their integer value. A
                // renamed member therefore makes Enum.Parse throw on reading, and Fill logs a
                // warning and leaves the whole field being set unchanged.
                if (vt.IsEnum) return new JValue(v.ToString());
                if (v is IList list)
                {
                    var element = vt.IsArray ? vt.GetElementType() : vt.GetGenericArguments()[0];
                    return new JArray(list.Cast<object>().Select(x => Value(x, element, depth + 1)));
                }
                var result = new JObject();
                foreach (var f in Fields(vt)) result[f.Name] = Value(f.GetValue(v), f.FieldType, depth + 1);
                return result;
            }

            JToken Reference(Object o)
            {
                if (!o) return JValue.CreateNull();
                var go = o as GameObject ?? (o as Component)?.gameObject;
                if (go != null && paths.TryGetValue(go, out var path))
                {
                    // Objects inside the tree are referenced by hierarchy path, plus the type name
                    // and the index among components of exactly that type, where Unity uses
                    // fileIDs. For example, a GameObject's second BoxCollider gets $index 1, and
                    // on reading an index out of range gives null.
                    var r = new JObject { ["$ref"] = path };
                    if (o is Component c)
                    {
                        r["$type"] = c.GetType().FullName;
                        r["$index"] = Array.IndexOf(go.GetComponents(c.GetType()).Where(x => x.GetType() == c.GetType()).ToArray(), c);
                    }
                    return r;
                }
                if (o is Shader s) return new JObject { ["$shader"] = s.name };
                var assetPath = AssetDatabase.GetAssetPath(o);
                if (!string.IsNullOrEmpty(assetPath)) return new JObject { ["$asset"] = assetPath, ["$type"] = o.GetType().FullName, ["$name"] = o.name };
                if (go != null) return JValue.CreateNull();
                if (inlined.TryGetValue(o, out var id)) return new JObject { ["$idref"] = id };
                inlined[o] = id = inlined.Count;
                if (o is Texture2D tex) return new JObject { ["$id"] = id, ["$png"] = Convert.ToBase64String(tex.EncodeToPNG()), ["name"] = tex.name };
                return new JObject { ["$id"] = id, ["$inline"] = Object(o) };
            }
        }

        static JArray V(params float[] v) => new JArray(v.Cast<object>().ToArray());

        /// <summary>The JSON form of GameObject trees (a scene's roots or a prefab's one root).</summary>
        public static JObject WriteTree(IList<GameObject> roots)
        {
            var w = new Writer();
            var ordered = new List<GameObject>();
            void Walk(GameObject go, string parentPath, IEnumerable<GameObject> siblings)
            {
                var same = siblings.Where(s => s.name == go.name).ToList();
                // Sibling names that clash get an index suffix, so three children named Cube
                // become Cube, Cube[1] and Cube[2], which keeps each path distinct for the
                // references above.
                var segment = same.Count > 1 && same.IndexOf(go) > 0 ? go.name + "[" + same.IndexOf(go) + "]" : go.name;
                w.paths[go] = parentPath == null ? segment : parentPath + "/" + segment;
                ordered.Add(go);
                var children = go.transform.Cast<Transform>().Select(t => t.gameObject).ToList();
                foreach (var c in children) Walk(c, w.paths[go], children);
            }
            foreach (var r in roots) Walk(r, null, roots);
            var objects = new JArray();
            foreach (var go in ordered)
            {
                var t = go.transform;
                var components = new JArray();
                foreach (var c in go.GetComponents<Component>())
                    if (!(c is Transform)) components.Add(new JObject { ["type"] = c.GetType().FullName, ["fields"] = w.Object(c)["fields"] });
                objects.Add(new JObject
                {
                    ["path"] = w.paths[go],
                    ["name"] = go.name,
                    ["parent"] = t.parent == null ? null : w.paths[t.parent.gameObject],
                    ["active"] = go.activeSelf,
                    ["layer"] = go.layer,
                    ["tag"] = go.tag,
                    ["static"] = go.isStatic,
                    ["position"] = V(t.localPosition.x, t.localPosition.y, t.localPosition.z),
                    ["rotation"] = V(t.localRotation.x, t.localRotation.y, t.localRotation.z, t.localRotation.w),
                    ["scale"] = V(t.localScale.x, t.localScale.y, t.localScale.z),
                    ["components"] = components
                });
            }
            return new JObject { ["objects"] = objects };
        }

        /// <summary>The JSON form of an asset file: its main object first, then its sub-assets.</summary>
        public static JObject WriteAsset(Object main, IEnumerable<Object> subAssets)
        {
            var w = new Writer();
            return new JObject { ["objects"] = new JArray(new[] { main }.Concat(subAssets).Where(o => o).Select(w.Object)) };
        }

        /// <summary>The serialized fields of an object (import settings in .meta files).</summary>
        public static JObject WriteFields(object o)
        {
            var w = new Writer();
            var fields = new JObject();
            foreach (var f in Fields(o.GetType())) fields[f.Name] = w.Value(f.GetValue(o), f.FieldType, 0);
            return fields;
        }

        public static void ReadFields(object o, JObject fields) => new Reader().Fill(o, fields);

        // ---------- reading ----------

        class Reader
        {
            public readonly Dictionary<string, GameObject> byPath = new Dictionary<string, GameObject>();
            readonly Dictionary<int, Object> inlined = new Dictionary<int, Object>();
            // the file being read: references into it are its own objects (reading it again would never end)
            public string ownPath;
            public List<Object> own = new List<Object>();

            public Object NewObject(JObject json)
            {
                var type = FindType((string)json["type"]);
                if (type == null) { Debug.LogWarning("[AssetJson] Unknown type " + json["type"]); return null; }
                Object o;
                try { o = (Object)Activator.CreateInstance(type, true); }
                catch (MissingMethodException) { o = (Object)FormatterServices.GetUninitializedObject(type); }
                o.name = (string)json["name"] ?? "";
                return o;
            }

            public void Fill(object target, JObject fields)
            {
                if (fields == null) return;
                foreach (var f in Fields(target.GetType()))
                    if (fields.TryGetValue(f.Name, out var tok))
                    {
                        try { f.SetValue(target, Value(tok, f.FieldType)); }
                        catch (Exception e) { Debug.LogWarning($"[AssetJson] {target.GetType().Name}.{f.Name}: {e.Message}"); }
                    }
            }

            public object Value(JToken tok, Type t)
            {
                var nt = Nullable.GetUnderlyingType(t);
                if (tok == null || tok.Type == JTokenType.Null) return t.IsValueType && nt == null ? Activator.CreateInstance(t) : null;
                t = nt ?? t;
                if (typeof(Object).IsAssignableFrom(t)) return Reference((JObject)tok, t);
                if (t.IsEnum) return Enum.Parse(t, (string)tok);
                if (t.IsPrimitive || t == typeof(string)) return tok.ToObject(t);
                if (t.IsArray)
                {
                    var items = ((JArray)tok).Select(x => Value(x, t.GetElementType())).ToArray();
                    var a = Array.CreateInstance(t.GetElementType(), items.Length);
                    for (var i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                    return a;
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var l = (IList)Activator.CreateInstance(t);
                    foreach (var x in (JArray)tok) l.Add(Value(x, t.GetGenericArguments()[0]));
                    return l;
                }
                object o;
                try { o = Activator.CreateInstance(t, true); }
                catch (MissingMethodException) { o = FormatterServices.GetUninitializedObject(t); }
                Fill(o, (JObject)tok);
                return o;
            }

            Object Reference(JObject r, Type t)
            {
                if (r.TryGetValue("$ref", out var path))
                {
                    if (!byPath.TryGetValue((string)path, out var go)) return null;
                    if (!r.TryGetValue("$type", out var typeName)) return go;
                    var ct = FindType((string)typeName);
                    var same = ct == null ? new Component[0] : go.GetComponents(ct).Where(x => x.GetType() == ct).ToArray();
                    var i = (int)r["$index"];
                    return i >= 0 && i < same.Length ? same[i] : null;
                }
                if (r.TryGetValue("$shader", out var shader)) return Shader.Find((string)shader);
                if (r.TryGetValue("$asset", out var assetPath))
                {
                    var at = FindType((string)r["$type"]) ?? t;
                    var name = (string)r["$name"];
                    if ((string)assetPath == ownPath) return own.FirstOrDefault(o => at.IsInstanceOfType(o) && o.name == name) ?? own.FirstOrDefault(at.IsInstanceOfType);
                    return AssetDatabase.LoadAllAssetsAtPath((string)assetPath).FirstOrDefault(o => at.IsInstanceOfType(o) && o.name == name)
                        ?? AssetDatabase.LoadAssetAtPath((string)assetPath, at);
                }
                if (r.TryGetValue("$idref", out var idref)) return inlined.TryGetValue((int)idref, out var known) ? known : null;
                var id = (int)r["$id"];
                if (r.TryGetValue("$png", out var png))
                {
                    var tex = new Texture2D(2, 2) { name = (string)r["name"] ?? "" };
                    tex.LoadImage(Convert.FromBase64String((string)png));
                    return inlined[id] = tex;
                }
                var json = (JObject)r["$inline"];
                var o = NewObject(json);
                if (o == null) return null;
                inlined[id] = o;
                Fill(o, (JObject)json["fields"]);
                return o;
            }
        }

        static Vector3 V3(JToken t) => new Vector3((float)t[0], (float)t[1], (float)t[2]);

        /// <summary>Makes the GameObjects of a tree form (in the active scene) and returns its roots.</summary>
        public static List<GameObject> ReadTree(JObject json)
        {
            var r = new Reader();
            var roots = new List<GameObject>();
            var made = new List<(GameObject go, JObject json, List<(Component c, JObject fields)> comps)>();
            foreach (JObject o in (JArray)json["objects"])
            {
                var go = new GameObject((string)o["name"]) { layer = (int?)o["layer"] ?? 0, tag = (string)o["tag"] ?? "Untagged", isStatic = (bool?)o["static"] ?? false };
                var parent = (string)o["parent"];
                if (parent != null && r.byPath.TryGetValue(parent, out var p)) go.transform.SetParent(p.transform, false);
                else roots.Add(go);
                go.transform.localPosition = V3(o["position"]);
                var q = o["rotation"];
                go.transform.localRotation = new Quaternion((float)q[0], (float)q[1], (float)q[2], (float)q[3]);
                go.transform.localScale = V3(o["scale"]);
                r.byPath[(string)o["path"]] = go;
                var comps = new List<(Component, JObject)>();
                foreach (JObject c in (JArray)o["components"])
                {
                    var type = FindType((string)c["type"]);
                    if (type == null) { Debug.LogWarning($"[AssetJson] Missing script {c["type"]} on {go.name}"); continue; }
                    var claimed = comps.Select(x => x.Item1).ToList();
                    var existing = go.GetComponents(type).FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x));
                    comps.Add((existing ?? go.AddComponent(type), (JObject)c["fields"]));
                }
                made.Add((go, o, comps));
            }
            foreach (var m in made)
                foreach (var (c, fields) in m.comps) r.Fill(c, fields);
            foreach (var m in made)
                if (!((bool?)m.json["active"] ?? true)) m.go.SetActive(false);
            return roots;
        }

        /// <summary>Makes the objects of an asset form: the main object first, then the sub-assets.</summary>
        public static List<Object> ReadAsset(JObject json, string path = null)
        {
            var r = new Reader { ownPath = path };
            var made = ((JArray)json["objects"]).Cast<JObject>().Select(o => (o, obj: r.NewObject(o))).Where(x => x.obj != null).ToList();
            r.own.AddRange(made.Select(x => x.obj));
            foreach (var (o, obj) in made)
            {
                r.Fill(obj, (JObject)o["fields"]);
                if (obj is ScriptableObject) MonoBehaviour.Invoke(obj, "OnEnable");
            }
            return made.Select(x => x.obj).ToList();
        }
    }
}
