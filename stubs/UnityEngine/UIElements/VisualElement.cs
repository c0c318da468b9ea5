// Stand-in for UnityEngine.UIElements.VisualElement: a real element tree (children, names, classes, inline
// style, enabled state, event callbacks that bubble to the ancestors, scheduled work and UQuery).
// Nothing is laid out or drawn: layout rects come from the inline width/height.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public enum PickingMode { Position, Ignore }
    public enum TrickleDown { NoTrickleDown, TrickleDown }

    public class VisualElement : Focusable
    {
        readonly List<VisualElement> children = new List<VisualElement>();
        readonly List<string> classes = new List<string>();
        readonly List<(Type type, Delegate callback)> callbacks = new List<(Type, Delegate)>();
        bool enabledSelf_ = true;

        public string name { get; set; }
        public string tooltip { get; set; } = "";
        public object userData { get; set; }
        public VisualElement parent { get; private set; }
        public PickingMode pickingMode { get; set; }
        public bool visible { get; set; } = true;
        public IStyle style { get; } = new IStyle();
        public ITransform transform { get; } = new ITransform();
        public IVisualElementScheduler schedule => new IVisualElementScheduler(this);
        public VisualElementStyleSheetSet styleSheets { get; } = new VisualElementStyleSheetSet();
        public virtual VisualElement contentContainer => this;

        public bool enabledSelf => enabledSelf_;
        public bool enabledInHierarchy => enabledSelf_ && (parent == null || parent.enabledInHierarchy);
        public void SetEnabled(bool value) => enabledSelf_ = value;

        public int childCount => contentContainer.children.Count;
        public VisualElement this[int index] => contentContainer.children[index];
        public VisualElement ElementAt(int index) => this[index];
        public int IndexOf(VisualElement element) => contentContainer.children.IndexOf(element);
        public IEnumerable<VisualElement> Children() => contentContainer.children.ToArray();
        public void Add(VisualElement child) => Insert(contentContainer.childCount, child);
        public void Insert(int index, VisualElement child) => contentContainer.InsertChild(index, child);
        /// <summary>Puts a child right under this element, past any content container.</summary>
        protected void InsertChild(int index, VisualElement child)
        {
            // A null child is ignored and an index past the end is clamped to the end, whereas
            // Unity's Insert throws for both.
            if (child == null) return;
            child.RemoveFromHierarchy();
            children.Insert(Math.Min(index, children.Count), child);
            child.parent = this;
        }
        public void Remove(VisualElement child)
        {
            // Takes the child out of whatever parent it has, even when that parent is not this
            // element; Unity throws if the element is not a child of the one it is removed from.
            if (child?.parent != null && child.parent.children.Remove(child)) child.parent = null;
        }
        public void RemoveAt(int index) => Remove(this[index]);
        public void RemoveFromHierarchy() => Remove(this);
        public void Clear()
        {
            foreach (var c in contentContainer.children) c.parent = null;
            contentContainer.children.Clear();
        }
        public void BringToFront() { var p = parent; p?.Remove(this); p?.Add(this); }
        public void SendToBack() { var p = parent; p?.Remove(this); p?.Insert(0, this); }
        public bool Contains(VisualElement child) => child != null && (child == this || Contains(child.parent));

        /// <summary>This element and all below it, depth first (the order UQuery visits).</summary>
        public IEnumerable<VisualElement> SelfAndDescendants() => new[] { this }.Concat(children.SelectMany(c => c.SelfAndDescendants()));

        public IEnumerable<string> GetClasses() => classes;
        public void AddToClassList(string className) { if (!classes.Contains(className)) classes.Add(className); }
        public void RemoveFromClassList(string className) => classes.Remove(className);
        public void ClearClassList() => classes.Clear();
        public bool ClassListContains(string className) => classes.Contains(className);
        public void ToggleInClassList(string className) => EnableInClassList(className, !ClassListContains(className));
        public void EnableInClassList(string className, bool enable) { if (enable) AddToClassList(className); else RemoveFromClassList(className); }

        public Rect layout => new Rect(style.left.value.value, style.top.value.value, style.width.value.value, style.height.value.value);
        public Rect contentRect => new Rect(0, 0, layout.width, layout.height);
        public Rect localBound => layout;
        /// <summary>
        /// Same as layout here, with no ancestor offsets added; in Unity worldBound is in panel
        /// coordinates.
        /// </summary>
        public Rect worldBound => layout;
        public virtual bool ContainsPoint(Vector2 localPoint) => contentRect.Contains(localPoint);
        public void MarkDirtyRepaint() { }

        /// <summary>
        /// useTrickleDown is ignored, so every callback runs in the bubbling pass of SendEvent;
        /// Unity runs trickle-down callbacks on the way from the root to the target.
        /// </summary>
        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown) where TEventType : EventBase<TEventType>, new()
            => callbacks.Add((typeof(TEventType), callback));
        public void RegisterCallback<TEventType, TUserArgsType>(EventCallback<TEventType, TUserArgsType> callback, TUserArgsType userArgs, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown) where TEventType : EventBase<TEventType>, new()
            => RegisterCallback<TEventType>(e => callback(e, userArgs));
        public void UnregisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown) where TEventType : EventBase<TEventType>, new()
            => callbacks.RemoveAll(c => c.type == typeof(TEventType) && Equals(c.callback, callback));

        /// <summary>Whether anything listens to this element's events (it is interactive).</summary>
        public bool HasCallbacks => callbacks.Count > 0;

        /// <summary>Sends the event to this element, then up through its ancestors until one stops it.</summary>
        public void SendEvent(EventBase e)
        {
            // Every event type bubbles here and there is no trickle-down pass from the root; in
            // Unity some events, such as mouse enter and leave or attach and detach, go only to
            // their target.
            e.target = e.target ?? this;
            for (var el = this; el != null && !e.isPropagationStopped; el = el.parent)
            {
                e.currentTarget = el;
                foreach (var (type, callback) in el.callbacks.ToArray())
                    if (type == e.GetType()) callback.DynamicInvoke(e);
                // Runs on every element on the path and even after PreventDefault; Unity calls it
                // only on the target, after its callbacks, and not when the default is prevented.
                el.ExecuteDefaultAction(e);
            }
        }
        protected virtual void ExecuteDefaultAction(EventBase evt) { }
    }

    public class Focusable : CallbackEventHandler
    {
        public static VisualElement focused;
        public bool focusable { get; set; } = true;
        public int tabIndex { get; set; }
        public bool delegatesFocus { get; set; }
        /// <summary>
        /// The focusable flag is not checked, and one static field holds the focus for every tree;
        /// in Unity an element that is not focusable does not take focus, and each panel tracks its
        /// own.
        /// </summary>
        public void Focus()
        {
            var me = (VisualElement)this;
            if (focused == me) return;
            var old = focused;
            focused = me;
            old?.SendEvent(new FocusOutEvent());
            me.SendEvent(new FocusInEvent());
        }
        public void Blur()
        {
            if (focused != this) return;
            focused = null;
            ((VisualElement)this).SendEvent(new FocusOutEvent());
        }
    }

    public abstract class CallbackEventHandler : IEventHandler { }
    public interface IEventHandler { }

    public class VisualElementStyleSheetSet
    {
        readonly List<StyleSheet> sheets = new List<StyleSheet>();
        public int count => sheets.Count;
        public void Add(StyleSheet sheet) => sheets.Add(sheet);
        public bool Remove(StyleSheet sheet) => sheets.Remove(sheet);
        public void Clear() => sheets.Clear();
        public bool Contains(StyleSheet sheet) => sheets.Contains(sheet);
    }

    public class ITransform
    {
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 scale { get; set; } = Vector3.one;
    }

    public class TimerState
    {
        public long start, now;
        public long deltaTime => now - start;
    }

    public class IVisualElementScheduler
    {
        readonly VisualElement element;
        internal IVisualElementScheduler(VisualElement element) { this.element = element; }
        public IVisualElementScheduledItem Execute(Action timerUpdateEvent) => Execute(_ => timerUpdateEvent());
        public IVisualElementScheduledItem Execute(Action<TimerState> timerUpdateEvent) => IVisualElementScheduledItem.Add(element, timerUpdateEvent);
    }

    /// <summary>Work scheduled on an element; the host runs what is due once a frame (Tick), on game time.</summary>
    public class IVisualElementScheduledItem
    {
        static readonly List<IVisualElementScheduledItem> items = new List<IVisualElementScheduledItem>();
        static long Now => (long)(Time.time * 1000);
        readonly Action<TimerState> action;
        long startAt, every = -1, last;
        Func<bool> until;
        public VisualElement element { get; }
        public bool isActive { get; private set; }

        IVisualElementScheduledItem(VisualElement element, Action<TimerState> action) { this.element = element; this.action = action; }

        internal static IVisualElementScheduledItem Add(VisualElement element, Action<TimerState> action)
        {
            var item = new IVisualElementScheduledItem(element, action) { startAt = Now, last = Now };
            item.Resume();
            return item;
        }
        public IVisualElementScheduledItem StartingIn(long delayMs) { startAt = Now + delayMs; return this; }
        public IVisualElementScheduledItem Every(long intervalMs) { every = intervalMs; return this; }
        public IVisualElementScheduledItem Until(Func<bool> stopCondition) { until = stopCondition; return this; }
        public IVisualElementScheduledItem ForDuration(long durationMs) { var end = startAt + durationMs; return Until(() => Now >= end); }
        public void ExecuteLater(long delayMs) { StartingIn(delayMs); Resume(); }
        public void Pause() { isActive = false; lock (items) items.Remove(this); }
        public void Resume() { isActive = true; lock (items) if (!items.Contains(this)) items.Add(this); }

        /// <summary>Runs the scheduled work that is due.</summary>
        public static void Tick()
        {
            IVisualElementScheduledItem[] due;
            lock (items) due = items.ToArray();
            foreach (var item in due)
            {
                var now = Now;
                if (!item.isActive || now < item.startAt) continue;
                if (item.until != null && item.until()) { item.Pause(); continue; }
                item.action(new TimerState { start = item.last, now = now });
                item.last = now;
                if (item.every < 0) item.Pause();
                else item.startAt = now + item.every;
            }
        }
    }
}
