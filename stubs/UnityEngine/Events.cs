// Stand-in for the Unity engine's events (UnityEngine.Events): listener lists that Invoke runs in order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Listeners set in the scene (the inspector's persistent calls) run first and stay on RemoveAllListeners.
        internal List<Delegate> persistent = new List<Delegate>(), calls = new List<Delegate>();
        // The control whose field holds this event; a clone that still shares the event gets its own copy.
        internal object owner;

        public void RemoveAllListeners() { calls.Clear(); }

        internal static T Own<T>(ref T e, object who) where T : UnityEventBase, new()
        {
            if (e == null) e = new T();
            else if (e.owner != null && !ReferenceEquals(e.owner, who))
            {
                T copy = new T();
                copy.calls.AddRange(e.calls);
                copy.persistent.AddRange(e.persistent);
                e = copy;
            }
            e.owner = who;
            return e;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void AddPersistentListener(UnityAction call) { persistent.Add(call); }
        public void Invoke() { foreach (var c in persistent.Concat(calls).ToArray()) ((UnityAction)c)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddPersistentListener(UnityAction<T0> call) { persistent.Add(call); }
        public void Invoke(T0 arg0) { foreach (var c in persistent.Concat(calls).ToArray()) ((UnityAction<T0>)c)(arg0); }
    }
}
