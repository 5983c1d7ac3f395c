// Stand-in for UnityEngine.Events' UnityEvent and UnityAction (see README).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // A listener on a method of an engine object keeps that object as a field, so Instantiate points the
    // copy's event at the copied object, as it does with calls wired in a scene.
    public abstract class UnityEventBase
    {
        [Serializable]
        class Call
        {
            public Object target;
            public MethodInfo method;
            public Delegate action;
            public bool Matches(Delegate d) { return target != null ? ReferenceEquals(d.Target, target) && d.Method == method : action.Equals(d); }
            public Delegate Get(Type type) { return target != null ? Delegate.CreateDelegate(type, target, method) : action; }
        }

        readonly List<Call> m_Calls = new List<Call>();

        protected void Add(Delegate d)
        {
            var c = new Call();
            if (d.Target is Object o) { c.target = o; c.method = d.Method; } else c.action = d;
            m_Calls.Add(c);
        }
        protected void Remove(Delegate d) { int i = m_Calls.FindIndex(c => c.Matches(d)); if (i >= 0) m_Calls.RemoveAt(i); }
        protected List<T> Listeners<T>() where T : Delegate { return m_Calls.ConvertAll(c => (T)c.Get(typeof(T))); }
        public void RemoveAllListeners() { m_Calls.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (var a in Listeners<UnityAction>()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (var a in Listeners<UnityAction<T0>>()) a(arg0); }
    }
}
