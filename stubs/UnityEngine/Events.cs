// Stand-in for UnityEngine.Events: UnityEvent and UnityEvent<T> call their listeners wired in scenes/prefabs
// (persistent calls, UnityEventBase.cs), then those added in code, in order.
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        event UnityAction calls;
        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() { InvokePersistent(); calls?.Invoke(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        event UnityAction<T0> calls;
        public void AddListener(UnityAction<T0> call) => calls += call;
        public void Invoke(T0 arg0) { InvokePersistent(arg0); calls?.Invoke(arg0); }
    }
}
