// Stands in for UnityEngine.Events: UnityAction, UnityAction<T0>, UnityEvent and UnityEvent<T0>
// (the runtime listeners: AddListener, Invoke).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        // Runtime listeners only: they are not part of the serialized event, as in Unity.
        [System.NonSerialized] private List<UnityAction> listeners;

        private List<UnityAction> Calls
        {
            get { return listeners ?? (listeners = new List<UnityAction>()); }
        }

        public void AddListener(UnityAction call)
        {
            Calls.Add(call);
        }

        // Calls the listeners as they were when the call began: one added meanwhile waits for the next Invoke.
        public void Invoke()
        {
            foreach (UnityAction listener in Calls.ToArray())
            {
                listener();
            }
        }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        // Runtime listeners only: they are not part of the serialized event, as in Unity.
        [System.NonSerialized] private List<UnityAction<T0>> listeners;

        private List<UnityAction<T0>> Calls
        {
            get { return listeners ?? (listeners = new List<UnityAction<T0>>()); }
        }

        public void AddListener(UnityAction<T0> call)
        {
            Calls.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in Calls.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
