// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: lifecycle state, coroutines, Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        // Lifecycle bookkeeping (for Behaviours): Awake ran, Start ran, OnEnable ran without OnDisable after it.
        internal bool m_Awoken, m_Started, m_Enabled;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }
    }

    public class Behaviour : Component
    {
        bool m_EnabledSelf = true;

        public bool enabled
        {
            get { return m_EnabledSelf; }
            set
            {
                if (m_EnabledSelf == value) return;
                m_EnabledSelf = value;
                if (m_GameObject != null && m_GameObject.IsLive && m_GameObject.activeInHierarchy) Host.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_EnabledSelf && m_GameObject != null && m_GameObject.activeInHierarchy; } }

        internal void SetEnabledRaw(bool value) { m_EnabledSelf = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = Host.CallMethod(this, methodName, value) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Host.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName) { Host.StopCoroutines(this, c => c.m_MethodName == methodName); }

        public void Invoke(string methodName, float time) { Host.Schedule(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.Schedule(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Host.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { Host.CancelInvokes(this, methodName); }
    }
}
