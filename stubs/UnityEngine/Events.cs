// Stand-in for Unity's events (UnityEngine.Events): UnityAction delegates and UnityEvent with
// runtime listeners and persistent ones (those an inspector would set; the host adds them).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    /// <summary>A callback without arguments.</summary>
    public delegate void UnityAction();

    /// <summary>A callback with one argument.</summary>
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A callback with two arguments.</summary>
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Listener lists shared by the UnityEvent types.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        // Serialized as in Unity, so a copy made by Instantiate keeps the persistent listeners only.
        [SerializeField]
        private List<Delegate> persistentCalls;

        private List<Delegate> calls;

        private List<Delegate> Persistent => persistentCalls ??= new List<Delegate>();
        private List<Delegate> Calls => calls ??= new List<Delegate>();

        /// <summary>Number of persistent listeners (set as in the inspector).</summary>
        public int GetPersistentEventCount() => Persistent.Count;

        /// <summary>Removes every runtime listener; persistent ones stay.</summary>
        public void RemoveAllListeners() => Calls.Clear();

        /// <summary>Adds a runtime or persistent listener.</summary>
        protected void AddCall(Delegate call, bool persistent) => (persistent ? Persistent : Calls).Add(call);

        /// <summary>Removes every runtime listener equal to <paramref name="call"/> (same method and target).</summary>
        protected void RemoveCall(Delegate call) => Calls.RemoveAll(c => c.Equals(call));

        /// <summary>Persistent listeners, then runtime ones, as a snapshot safe against changes while invoking.</summary>
        protected T[] Listeners<T>() where T : Delegate => Persistent.Concat(Calls).Cast<T>().ToArray();
    }

    /// <summary>An event without arguments.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>Adds a runtime listener.</summary>
        public void AddListener(UnityAction call) => AddCall(call, false);

        /// <summary>Host-side: adds a persistent listener, as one set in the inspector.</summary>
        public void AddPersistentListener(UnityAction call) => AddCall(call, true);

        /// <summary>Calls every listener.</summary>
        public void Invoke()
        {
            foreach (var call in Listeners<UnityAction>())
            {
                call();
            }
        }
    }

    /// <summary>An event with one argument.</summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        /// <summary>Adds a runtime listener.</summary>
        public void AddListener(UnityAction<T0> call) => AddCall(call, false);

        /// <summary>Host-side: adds a persistent listener, as one set in the inspector.</summary>
        public void AddPersistentListener(UnityAction<T0> call) => AddCall(call, true);

        /// <summary>Removes a runtime listener.</summary>
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

        /// <summary>Calls every listener with <paramref name="arg0"/>.</summary>
        public void Invoke(T0 arg0)
        {
            foreach (var call in Listeners<UnityAction<T0>>())
            {
                call(arg0);
            }
        }
    }
}
