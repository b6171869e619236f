// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent listener lists.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [System.Serializable]
    public abstract class UnityEventBase<TAction> where TAction : System.Delegate
    {
        protected readonly List<TAction> listeners = new List<TAction>();
        // The calls a scene sets (added while it is built): Instantiate keeps them, bound to the copy's own objects.
        [SerializeField] List<TAction> persistentCalls = new List<TAction>();
        /// <summary>
        /// Unity's AddListener always adds a runtime listener that Instantiate does not copy. Here,
        /// a listener added while Engine.Building is true joins the persistent list, which
        /// RemoveListener and RemoveAllListeners never touch.
        /// </summary>
        public void AddListener(TAction call) { (Engine.Building ? persistentCalls : listeners).Add(call); }
        public void RemoveListener(TAction call) { listeners.RemoveAll(l => l.Equals(call)); }
        public void RemoveAllListeners() { listeners.Clear(); }
        protected TAction[] Snapshot() { var all = new List<TAction>(persistentCalls); all.AddRange(listeners); return all.ToArray(); }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var l in Snapshot()) l(); }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 a) { foreach (var l in Snapshot()) l(a); }
    }

    [System.Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 a, T1 b) { foreach (var l in Snapshot()) l(a, b); }
    }

    [System.Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>>
    {
        public void Invoke(T0 a, T1 b, T2 c) { foreach (var l in Snapshot()) l(a, b, c); }
    }
}
