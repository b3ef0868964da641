// Stand-in for UnityEngine.Events: events whose listeners are wired in a prefab, each a method named on a target object.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    // One listener wired in a prefab: the method of that name on the target script, or on the first script of a target
    // GameObject that has it.
    [Serializable]
    public class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void InvokeCalls(object arg)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.m_Target == null) continue;
                var go = call.m_Target as GameObject;
                if (go == null)
                {
                    if (call.m_Target is MonoBehaviour b) Host.Send(b, call.m_MethodName, arg);
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && Host.Send(mb, call.m_MethodName, arg)) break;
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void Invoke() { InvokeCalls(null); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) { InvokeCalls(arg0); }
    }
}
