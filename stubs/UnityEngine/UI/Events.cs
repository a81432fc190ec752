// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent / UnityEvent<T>.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Like Unity, UnityEvent holds two lists. Persistent listeners stand for the ones wired in the
    // editor: they are serialized, so Instantiate copies them (the cloner remaps targets inside the
    // cloned hierarchy); the host adds them with AddPersistentListener. Listeners added by code with
    // AddListener are runtime-only and are not copied by Instantiate. Invoke calls the persistent ones
    // first, then the runtime ones, from a snapshot taken when Invoke starts; a listener whose target
    // is a destroyed UnityEngine.Object is skipped, as in Unity. UnityEvent<T0> has only runtime ones.
    [Serializable]
    public class UnityEvent
    {
        [SerializeField] private List<UnityAction> m_PersistentCalls = new List<UnityAction>();
        private readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }

        // Host API: adds a listener the way the editor wires one (kept through Instantiate).
        public void AddPersistentListener(UnityAction call) { m_PersistentCalls.Add(call); }

        public void Invoke()
        {
            var snapshot = new List<UnityAction>(m_PersistentCalls);
            snapshot.AddRange(m_Calls);
            foreach (var call in snapshot)
            {
                if (EventUtil.Allowed(call)) call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            var snapshot = new List<UnityAction<T0>>(m_Calls);
            foreach (var call in snapshot)
            {
                if (EventUtil.Allowed(call)) call(arg0);
            }
        }
    }

    internal static class EventUtil
    {
        // Unity skips a call whose target object has been destroyed.
        internal static bool Allowed(Delegate call)
        {
            if (call == null) return false;
            if (call.Target is UnityEngine.Object target) return target != null;
            return true;
        }
    }
}
