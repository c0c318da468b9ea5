// The host's play mode, as the Editor's Play button: the open scenes are kept and come back on exit;
// [RuntimeInitializeOnLoadMethod] hooks run by load type around the scene objects' Awake/OnEnable; each frame
// runs the player loop on the open scenes (Start, FixedUpdate, Update, coroutines, LateUpdate); play ends when
// code sets EditorApplication.isPlaying to false. Scripted play input drives the Input System's controls and
// clicks or drags the shown uGUI buttons and sliders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEditor;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace EditorHost
{
    public static partial class Host
    {
        static readonly List<(Scene scene, JObject tree, bool dirty)> editScenes = new List<(Scene, JObject, bool)>();
        static readonly HashSet<MonoBehaviour> startedBehaviours = new HashSet<MonoBehaviour>();
        static float fixedTime;

        /// <summary>True from entering play mode until the host has left it.</summary>
        public static bool Playing { get; private set; }

        static void OnStartPlay() => EditorApplication.update += PlayerFrame;

        public static void EnterPlayMode()
        {
            Start();
            if (Playing) return;
            editScenes.Clear();
            for (var i = 0; i < SceneManager.sceneCount; i++)
            {
                var scene = SceneManager.GetSceneAt(i);
                editScenes.Add((scene, AssetJson.WriteTree(scene.GetRootGameObjects()), scene.isDirty));
            }
            EditorApplication.RaisePlayModeStateChanged(PlayModeStateChange.ExitingEditMode);
            EditorApplication.isPlaying = Playing = true;
            fixedTime = 0;
            RunRuntimeHooks(RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
                RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad);
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>())
            {
                MonoBehaviour.Invoke(mb, "Awake");
                if (mb.enabled) MonoBehaviour.Invoke(mb, "OnEnable");
            }
            RunRuntimeHooks(RuntimeInitializeLoadType.AfterSceneLoad);
            EditorApplication.RaisePlayModeStateChanged(PlayModeStateChange.EnteredPlayMode);
        }

        static void RunRuntimeHooks(params RuntimeInitializeLoadType[] loadTypes)
        {
            var hooks = Types().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (m, hook: (RuntimeInitializeOnLoadMethodAttribute)m.GetCustomAttribute(typeof(RuntimeInitializeOnLoadMethodAttribute)))).Where(x => x.hook != null).ToList();
            foreach (var loadType in loadTypes)
                foreach (var (m, _) in hooks.Where(x => x.hook.loadType == loadType))
                    Guard(() => m.Invoke(null, null), m.DeclaringType.FullName + "." + m.Name);
        }

        /// <summary>Leaves play mode: the play-time objects get OnDisable and OnDestroy, and the scenes as they were come back.</summary>
        public static void ExitPlayMode()
        {
            if (!Playing) return;
            EditorApplication.RaisePlayModeStateChanged(PlayModeStateChange.ExitingPlayMode);
            Application.isPlaying = true;
            foreach (var mb in Behaviours()) MonoBehaviour.Invoke(mb, "OnDisable");
            for (var i = 0; i < SceneManager.sceneCount; i++)
                foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects()) Object.DestroyImmediate(root);
            InputSystem.ResetDevices();
            startedBehaviours.Clear();
            EditorApplication.isPlaying = Playing = false;
            var active = SceneManager.GetActiveScene();
            foreach (var (edited, tree, dirty) in editScenes.Where(s => s.scene.IsValid()))
            {
                var scene = edited;
                SceneManager.SetActiveScene(scene);
                AssetJson.ReadTree(tree);
                scene.isDirty = dirty;
            }
            SceneManager.SetActiveScene(active);
            EditorApplication.RaisePlayModeStateChanged(PlayModeStateChange.EnteredEditMode);
        }

        static MonoBehaviour[] Behaviours() => Object.FindObjectsOfType<MonoBehaviour>().Where(mb => mb.enabled).ToArray();

        static void Each(string message)
        {
            foreach (var mb in Behaviours())
                if (mb && mb.isActiveAndEnabled) MonoBehaviour.Invoke(mb, message);
        }

        /// <summary>One frame of the player loop (run by each editor frame while playing).</summary>
        static void PlayerFrame()
        {
            if (Playing && EditorApplication.isPlaying)
            {
                foreach (var mb in Behaviours())
                    if (startedBehaviours.Add(mb)) MonoBehaviour.Invoke(mb, "Start");
                for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime) Each("FixedUpdate");
                Each("Update");
                Coroutine.StepAll();
                Each("LateUpdate");
            }
            if (Playing && !EditorApplication.isPlaying) ExitPlayMode();
        }

        /// <summary>One step of play input: "NAME=X,Y" sets the controls NAME/x and NAME/y, "NAME=V" the control NAME,
        /// "NAME" presses and releases it; "click=OBJECT" clicks the shown uGUI button on that object, "set=OBJECT=V"
        /// drags the shown slider on it to V.</summary>
        public static void PlayInput(string step)
        {
            var eq = step.IndexOf('=');
            var name = eq < 0 ? step : step.Substring(0, eq);
            var value = eq < 0 ? null : step.Substring(eq + 1);
            if (name == "click" || name == "set")
            {
                var target = value.Split('=')[0];
                var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == target && b.interactable);
                var slider = Object.FindObjectsOfType<Slider>().FirstOrDefault(s => s.gameObject.name == target);
                if (name == "click" && button != null) Guard(button.onClick.Invoke, "click " + target);
                else if (name == "set" && slider != null) Guard(() => slider.value = Number(value.Substring(target.Length + 1)), "set " + target);
                else Debug.LogWarning("[Host] Nothing shown to " + name + ": " + target);
                return;
            }
            var v = value?.Split(',').Select(Number).ToArray();
            if (v == null) { InputSystem.SetControl(name, 1); InputSystem.SetControl(name, 0); }
            else if (v.Length == 1) InputSystem.SetControl(name, v[0]);
            else { InputSystem.SetControl(name + "/x", v[0]); InputSystem.SetControl(name + "/y", v[1]); }
        }

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>What the game view shows: each camera's place and view, the cursor and the shown uGUI controls.</summary>
        public static string DescribePlay()
        {
            var sb = new StringBuilder("Play mode: " + (Playing ? "playing" : "stopped") + "\n");
            if (!Playing) return sb.ToString();
            string F(Vector3 v) => $"({v.x:0.##}, {v.y:0.##}, {v.z:0.##})";
            foreach (var c in Object.FindObjectsOfType<Camera>().Where(c => c.enabled))
                sb.AppendLine($"  Camera {HierarchyPath(c.transform)} at {F(c.transform.position)}, angles {F(c.transform.eulerAngles)}");
            sb.AppendLine($"  Cursor: {(Cursor.visible ? "visible" : "hidden")}, {Cursor.lockState}");
            foreach (var b in Object.FindObjectsOfType<Button>()) sb.AppendLine($"  Button {b.gameObject.name}");
            foreach (var s in Object.FindObjectsOfType<Slider>()) sb.AppendLine($"  Slider {s.gameObject.name} = {s.value:0.##}");
            foreach (var t in Object.FindObjectsOfType<TMP_Text>().Where(t => !string.IsNullOrEmpty(t.text)))
                sb.AppendLine($"  Text {t.gameObject.name} \"{t.text.Replace("\n", "\\n")}\"");
            return sb.ToString();
        }

        static string HierarchyPath(Transform t) => t.parent == null ? t.name : HierarchyPath(t.parent) + "/" + t.name;
    }
}
