// Stand-in for UnityEngine.UIElements events (EventBase and the mouse, pointer, key, focus, click, change and
// geometry events the code listens to) and for UQuery (Q, Query by name and class).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in TEventType>(TEventType evt);
    public delegate void EventCallback<in TEventType, in TCallbackArgs>(TEventType evt, TCallbackArgs userArgs);

    public abstract class EventBase : IDisposable
    {
        public IEventHandler target { get; set; }
        public IEventHandler currentTarget { get; internal set; }
        public bool isPropagationStopped { get; private set; }
        public bool isDefaultPrevented { get; private set; }
        public long timestamp { get; } = (long)(Time.time * 1000);
        public void StopPropagation() => isPropagationStopped = true;
        /// <summary>
        /// Same as StopPropagation in this stub, so the other callbacks on the current element
        /// still run; in Unity it also skips those.
        /// </summary>
        public void StopImmediatePropagation() => isPropagationStopped = true;
        public void PreventDefault() => isDefaultPrevented = true;
        public void Dispose() { }
    }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new()
    {
        /// <summary>
        /// Each call makes a new event and Dispose does nothing, whereas Unity hands out pooled
        /// instances and takes them back on Dispose.
        /// </summary>
        public static T GetPooled() => new T();
    }

    public abstract class MouseEventBase<T> : EventBase<T> where T : MouseEventBase<T>, new()
    {
        public Vector2 mousePosition { get; set; }
        public Vector2 localMousePosition { get; set; }
        public Vector2 mouseDelta { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; } = 1;
        public bool shiftKey { get; set; }
        public bool ctrlKey { get; set; }
        public bool altKey { get; set; }
    }
    public class MouseDownEvent : MouseEventBase<MouseDownEvent> { }
    public class MouseUpEvent : MouseEventBase<MouseUpEvent> { }
    public class MouseMoveEvent : MouseEventBase<MouseMoveEvent> { }
    public class MouseEnterEvent : MouseEventBase<MouseEnterEvent> { }
    public class MouseLeaveEvent : MouseEventBase<MouseLeaveEvent> { }

    public abstract class PointerEventBase<T> : EventBase<T> where T : PointerEventBase<T>, new()
    {
        public Vector3 position { get; set; }
        public Vector3 localPosition { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; } = 1;
    }
    public class PointerEnterEvent : PointerEventBase<PointerEnterEvent> { }
    public class PointerLeaveEvent : PointerEventBase<PointerLeaveEvent> { }
    public class PointerDownEvent : PointerEventBase<PointerDownEvent> { }
    public class PointerUpEvent : PointerEventBase<PointerUpEvent> { }
    public class ClickEvent : PointerEventBase<ClickEvent> { }

    public abstract class KeyboardEventBase<T> : EventBase<T> where T : KeyboardEventBase<T>, new()
    {
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public bool shiftKey { get; set; }
        public bool ctrlKey { get; set; }
    }
    public class KeyDownEvent : KeyboardEventBase<KeyDownEvent> { }
    public class KeyUpEvent : KeyboardEventBase<KeyUpEvent> { }

    public class FocusInEvent : EventBase<FocusInEvent> { }
    public class FocusOutEvent : EventBase<FocusOutEvent> { }
    /// <summary>
    /// Nothing in these stubs sends these when an element is added or removed; Unity sends them
    /// when an element joins or leaves a panel.
    /// </summary>
    public class AttachToPanelEvent : EventBase<AttachToPanelEvent> { }
    public class DetachFromPanelEvent : EventBase<DetachFromPanelEvent> { }

    public class GeometryChangedEvent : EventBase<GeometryChangedEvent>
    {
        public Rect oldRect { get; set; }
        public Rect newRect { get; set; }
    }

    public class ChangeEvent<T> : EventBase<ChangeEvent<T>>
    {
        public T previousValue { get; set; }
        public T newValue { get; set; }
        public static ChangeEvent<T> GetPooled(T previousValue, T newValue) => new ChangeEvent<T> { previousValue = previousValue, newValue = newValue };
    }

    public static class UQueryExtensions
    {
        static IEnumerable<T> Match<T>(VisualElement e, string name, string[] classes) where T : VisualElement =>
            e == null ? Enumerable.Empty<T>() :
            e.SelfAndDescendants().OfType<T>().Where(x => (name == null || x.name == name) && classes.All(c => c == null || x.ClassListContains(c)));

        public static T Q<T>(this VisualElement e, string name = null, params string[] classes) where T : VisualElement => Match<T>(e, name, classes).FirstOrDefault();
        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement => Match<T>(e, name, new[] { className }).FirstOrDefault();
        public static VisualElement Q(this VisualElement e, string name = null, params string[] classes) => Q<VisualElement>(e, name, classes);
        public static VisualElement Q(this VisualElement e, string name = null, string className = null) => Q<VisualElement>(e, name, className);
        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null, params string[] classes) where T : VisualElement => new UQueryBuilder<T>(Match<T>(e, name, classes));
        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement => new UQueryBuilder<T>(Match<T>(e, name, new[] { className }));
        public static UQueryBuilder<VisualElement> Query(this VisualElement e, string name = null, params string[] classes) => Query<VisualElement>(e, name, classes);
        public static UQueryBuilder<VisualElement> Query(this VisualElement e, string name = null, string className = null) => Query<VisualElement>(e, name, className);
    }

    public struct UQueryBuilder<T> where T : VisualElement
    {
        readonly IEnumerable<T> found;
        public UQueryBuilder(IEnumerable<T> found) { this.found = found; }
        public UQueryBuilder<T> Build() => this;
        public T First() => found.FirstOrDefault();
        public T Last() => found.LastOrDefault();
        public T AtIndex(int index) => found.ElementAtOrDefault(index);
        public List<T> ToList() => found.ToList();
        public void ForEach(Action<T> funcCall) { foreach (var e in found.ToList()) funcCall(e); }
        public UQueryBuilder<T> Where(Func<T, bool> selectorPredicate) => new UQueryBuilder<T>(found.Where(selectorPredicate));
        public UQueryBuilder<T> Name(string name) => new UQueryBuilder<T>(found.Where(e => e.name == name));
        public UQueryBuilder<T> Class(string className) => new UQueryBuilder<T>(found.Where(e => e.ClassListContains(className)));
    }
}
