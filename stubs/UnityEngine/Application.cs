// Stand-in for UnityEngine.Application, Time, LayerMask and Coroutine: the host sets the project folder and play state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Application, Time and coroutine behaviour here is driven by values the host sets: isPlaying,
    /// Time.time and frameCount. Coroutines advance only when StepAll is called, and timed waits
    /// compare against Time.time.
    /// </summary>
    public enum RuntimePlatform { WindowsEditor = 7, WindowsPlayer = 2, LinuxEditor = 16, LinuxPlayer = 13, OSXEditor = 0 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English = 10, Unknown = 42, Russian, Ukrainian, Belarusian }

    public static partial class Application
    {
        static string dataPath_ = Path.Combine(Directory.GetCurrentDirectory(), "Assets");

        /// <summary>The Unity project's Assets folder (the host sets it from --project).</summary>
        public static string dataPath { get => dataPath_; set => dataPath_ = Path.GetFullPath(value); }
        public static string persistentDataPath => Path.Combine(Path.GetDirectoryName(dataPath_), "Library", "PersistentData");
        public static string temporaryCachePath => Path.Combine(Path.GetDirectoryName(dataPath_), "Temp");
        public static string streamingAssetsPath => Path.Combine(dataPath_, "StreamingAssets");
        public static bool isEditor => true;
        public static bool isPlaying { get; set; }
        public static bool isFocused => true;
        public static bool isBatchMode => false;
        public static string unityVersion => "6000.3.28f1";
        public static string version => "1.0";
        public static string productName => Path.GetFileName(Path.GetDirectoryName(dataPath_));
        public static string companyName => "DefaultCompany";
        public static string identifier => "com.DefaultCompany." + productName;
        public static RuntimePlatform platform => RuntimePlatform.WindowsEditor;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>Addresses the code asked to open (the host prints them).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>
        /// Unlike Unity, which hands the address to the system's default handler, this only records
        /// and logs it.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("[Application] OpenURL " + url); }
        /// <summary>
        /// Unity ignores Quit in the editor; here it raises quitting directly and skips
        /// wantsToQuit.
        /// </summary>
        public static void Quit() { quitting?.Invoke(); }
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<string, string, LogType> logMessageReceived;
        /// <summary>
        /// Unlike Unity, the result of wantsToQuit is not read, so a handler returning false does
        /// not cancel quitting.
        /// </summary>
        internal static void RaiseQuitting() { wantsToQuit?.Invoke(); quitting?.Invoke(); }
    }

    public static partial class Time
    {
        public static float time { get; set; }
        public static float deltaTime { get; set; } = 1f / 60f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Unlike Unity, this returns deltaTime as it is set, and timeScale plays no part.
        /// </summary>
        public static float unscaledDeltaTime => deltaTime;
        public static float unscaledTime => time;
        public static float realtimeSinceStartup => (float)(DateTime.Now - Process.Start).TotalSeconds;
        public static double timeAsDouble => time;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; set; }
        static class Process { public static readonly DateTime Start = DateTime.Now; }
    }

    [Serializable]
    public struct LayerMask
    {
        public int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };
        static readonly string[] builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>Set by the editor stand-in: the layers of the project's tag manager.</summary>
        public static Func<string[]> NamesHook;
        /// <summary>Layer names of the project (index = layer), from its tag manager.</summary>
        public static string[] Names => NamesHook?.Invoke() ?? Enumerable.Range(0, 32).Select(i => i < builtin.Length ? builtin[i] : "").ToArray();
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? Names[layer] : "";
        public static int NameToLayer(string name) => string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(Names, name);
        public static int GetMask(params string[] names) => names.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | (1 << l));
    }

    public class YieldInstruction { }
    public class CustomYieldInstruction : IEnumerator
    {
        public virtual bool keepWaiting => false;
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitForSeconds : YieldInstruction { public readonly float seconds; public WaitForSeconds(float s) { seconds = s; } }
    public sealed class WaitForSecondsRealtime : YieldInstruction { public readonly float seconds; public WaitForSecondsRealtime(float s) { seconds = s; } }
    /// <summary>
    /// Step treats this and WaitForFixedUpdate like yield null, resuming on the next step rather
    /// than at the end of the same frame or after physics.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> p; public WaitUntil(Func<bool> p) { this.p = p; } public override bool keepWaiting => !p(); }
    public sealed class WaitWhile : CustomYieldInstruction { readonly Func<bool> p; public WaitWhile(Func<bool> p) { this.p = p; } public override bool keepWaiting => p(); }

    /// <summary>A running coroutine; the host steps every live one once a frame.</summary>
    public sealed partial class Coroutine : YieldInstruction
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal IEnumerator root;
        float waitUntil = -1;
        object waitingFor;
        public bool Done { get; private set; }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            running.Add(c);
            c.Step();
            return c;
        }
        internal static void Stop(Coroutine c) { if (c != null) { c.Done = true; running.Remove(c); } }
        internal static void Stop(IEnumerator r) { foreach (var c in running.Where(c => c.root == r).ToArray()) Stop(c); }
        internal static void StopAll(MonoBehaviour owner) { foreach (var c in running.Where(c => c.owner == owner).ToArray()) Stop(c); }

        /// <summary>Advances every coroutine by one frame.</summary>
        public static void StepAll() { foreach (var c in running.ToArray()) c.Step(); }

        void Step()
        {
            if (Done) return;
            if (owner is Object o && !o) { Stop(this); return; }
            if (waitUntil >= 0 && Time.time < waitUntil) return;
            waitUntil = -1;
            if (waitingFor is Coroutine inner && !inner.Done) return;
            if (waitingFor is AsyncOperation op && !op.isDone) return;
            waitingFor = null;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(this); return; }
                if (!moved) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is WaitForSeconds ws) { waitUntil = Time.time + ws.seconds; return; }
                // Unlike Unity, which waits on real time, this waits on Time.time, the same clock
                // WaitForSeconds uses.
                if (y is WaitForSecondsRealtime wr) { waitUntil = Time.time + wr.seconds; return; }
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is Coroutine || y is AsyncOperation) { waitingFor = y; return; }
                return;
            }
            Stop(this);
        }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; protected internal set; }
        public virtual float progress { get; protected internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        Action<AsyncOperation> completed_;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else completed_ += value; }
            remove { completed_ -= value; }
        }
        protected internal void Complete() { isDone = true; progress = 1; completed_?.Invoke(this); completed_ = null; }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null) { if (!condition) Debug.LogError("Assertion failed: " + message); }
        public static void IsNotNull(object value, string message = null) { if (value == null) Debug.LogError("Assertion failed: " + message); }
    }
}
