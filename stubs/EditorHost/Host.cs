// The host: stands in for the Unity Editor. It loads the parts, runs their load-time hooks, finds their
// menu items, runs one by its path and pumps editor frames. Tests drive the same dispatch.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEditor;
using UnityEngine;

namespace EditorHost
{
    public static partial class Host
    {
        public static readonly string[] PartNames =
        {
            "RaldaVioHelpers", "RaldaVioCommon", "RaldaVioUser", "RaldaVioBundles", "RaldaVioSDK", "RaldaVioSDKToolsPackages", "RaldaVioSDKEditor"
        };

        public static readonly List<Assembly> Parts = new List<Assembly>();
        public static readonly SortedDictionary<string, MethodInfo> MenuItems = new SortedDictionary<string, MethodInfo>(StringComparer.Ordinal);
        static bool started;

        /// <summary>Opens the Unity project folder (Assets/ inside it).</summary>
        public static void OpenProject(string projectDir)
        {
            projectDir = Path.GetFullPath(projectDir);
            Directory.CreateDirectory(Path.Combine(projectDir, "Assets"));
            Application.dataPath = Path.Combine(projectDir, "Assets");
            Directory.SetCurrentDirectory(projectDir); // the Editor runs in its project folder: "Assets/..." paths resolve there
        }

        /// <summary>Loads the parts and runs [InitializeOnLoad] and [InitializeOnLoadMethod], once.</summary>
        public static void Start()
        {
            if (started) return;
            started = true;
            var dir = Path.GetDirectoryName(typeof(Host).Assembly.Location);
            foreach (var name in PartNames)
            {
                var path = Path.Combine(dir, name + ".dll");
                if (File.Exists(path)) Parts.Add(Assembly.LoadFrom(path));
            }
            EditorApplication.MenuRunner = RunMenu;
            // Each area of the host wires itself in a method named OnStart... in its own file.
            foreach (var m in typeof(Host).GetMethods(BindingFlags.Static | BindingFlags.NonPublic).Where(m => m.Name.StartsWith("OnStart")))
                m.Invoke(null, null);
            foreach (var type in Types())
            {
                if (type.IsDefined(typeof(InitializeOnLoadAttribute), false)) Guard(() => RuntimeHelpers.RunClassConstructor(type.TypeHandle), type.FullName);
                foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.IsDefined(typeof(InitializeOnLoadMethodAttribute), false)) Guard(() => m.Invoke(null, null), type.FullName + "." + m.Name);
                    foreach (MenuItem item in m.GetCustomAttributes(typeof(MenuItem), false))
                        if (!item.validate) MenuItems[item.menuItem] = m;
                }
            }
        }

        static IEnumerable<Type> Types() => Parts.SelectMany(a =>
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        });

        static void Guard(Action action, string what)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(new Exception("[Host] " + what + " failed", (e as TargetInvocationException)?.InnerException ?? e.InnerException ?? e)); }
        }

        /// <summary>Runs a menu item by its path, as the Editor's menu does.</summary>
        public static bool RunMenu(string path)
        {
            Start();
            if (!MenuItems.TryGetValue(path, out var method))
            {
                Debug.LogError("[Host] No menu item " + path);
                return false;
            }
            Guard(() => method.Invoke(null, method.GetParameters().Length == 0 ? null : new object[] { null }), path);
            return true;
        }

        /// <summary>Runs editor frames.</summary>
        public static void Pump(int frames)
        {
            for (var i = 0; i < frames; i++)
            {
                Time.frameCount++;
                Time.time += Time.deltaTime;
                Guard(EditorApplication.Step, "frame " + Time.frameCount);
            }
        }
    }
}
