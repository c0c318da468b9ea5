// Stand-in for UnityEngine.UIElements.VisualTreeAsset: a .uxml file read as plain XML (tag = element type,
// attributes name, text, label, value, password, class, tooltip); styles are ignored but an inline "display:
// none" (an element hidden at first). Each clone builds new elements.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public class VisualTreeAsset : Object
    {
        readonly XElement root;

        public VisualTreeAsset(XElement root) { this.root = root; }

        public static VisualTreeAsset Load(string file) => new VisualTreeAsset(XDocument.Load(file).Root);

        public TemplateContainer Instantiate() => CloneTree();
        public TemplateContainer CloneTree()
        {
            var container = new TemplateContainer(name);
            CloneTree(container);
            return container;
        }
        public void CloneTree(VisualElement target)
        {
            foreach (var x in root.Elements()) if (Build(x) is VisualElement e) target.Add(e);
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static Type Find(string tag)
        {
            if (!types.TryGetValue(tag, out var type))
                types[tag] = type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                }).FirstOrDefault(t => t.Name == tag && typeof(VisualElement).IsAssignableFrom(t) && !t.IsAbstract);
            return type;
        }

        static VisualElement Build(XElement x)
        {
            var tag = x.Name.LocalName.Split('.').Last();
            // Style and Template elements build nothing here, so stylesheets and template
            // declarations take no effect; Unity applies stylesheets and lets Instance elements
            // use declared templates.
            if (tag == "Style" || tag == "Template") return null;
            var type = Find(tag);
            if (type == null) Debug.LogWarning($"UXML: unknown element <{x.Name.LocalName}>, read as VisualElement");
            var e = (VisualElement)Activator.CreateInstance(type ?? typeof(VisualElement));
            string A(string n) => x.Attribute(n)?.Value;
            e.name = A("name");
            if (A("tooltip") != null) e.tooltip = A("tooltip");
            // Only an inline display:none is applied, matched after spaces are removed; Unity
            // applies every inline style property.
            if ((A("style") ?? "").Replace(" ", "").Contains("display:none")) e.style.display = DisplayStyle.None;
            foreach (var c in (A("class") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) e.AddToClassList(c);
            var text = A("text");
            if (text != null)
            {
                var p = type?.GetProperty("text");
                if (p != null && p.CanWrite && p.PropertyType == typeof(string)) p.SetValue(e, text);
            }
            if (A("label") != null) type?.GetProperty("label")?.SetValue(e, A("label"));
            if (e is TextField field) field.isPasswordField = A("password") == "true";
            if (A("value") != null)
            {
                var m = type?.GetMethod("SetValueWithoutNotify");
                var vt = m?.GetParameters()[0].ParameterType;
                if (vt != null) m.Invoke(e, new[] { GUIRecorder.Parse(A("value"), vt) });
            }
            foreach (var child in x.Elements()) if (Build(child) is VisualElement c) e.Add(c);
            return e;
        }
    }
}
