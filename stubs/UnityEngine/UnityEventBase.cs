// Stand-in for UnityEngine.Events.UnityEventBase: the persistent calls wired in a scene or prefab (target object
// and method name); the event's argument is passed to a method that takes one.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        protected void InvokePersistent(params object[] args)
        {
            foreach (var call in m_PersistentCalls)
            {
                if (!call.m_Target) continue;
                var method = call.m_Target.GetType().GetMethod(call.m_MethodName, BindingFlags.Instance | BindingFlags.Public, null,
                    Array.ConvertAll(args, a => a?.GetType() ?? typeof(object)), null) ?? call.m_Target.GetType().GetMethod(call.m_MethodName, Type.EmptyTypes);
                if (method == null) { Debug.LogError($"[UnityEvent] {call.m_Target.GetType().Name} has no method {call.m_MethodName}"); continue; }
                method.Invoke(call.m_Target, method.GetParameters().Length == 0 ? null : args);
            }
        }
    }
}
