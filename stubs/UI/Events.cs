// Stand-in for UnityEngine.Events (Unity package, not served by any registry).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // Serializable, so that Instantiate gives a copy its own listeners; a listener that is a method of an
    // object of the copied hierarchy then calls that method on the copy, as an inspector-wired one does.
    [Serializable]
    public class UnityEvent
    {
        [Serializable]
        class Call
        {
            public Object target;
            public UnityAction action;

            public UnityAction Bound => target is null || ReferenceEquals(target, action.Target) ? action
                : (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, action.Method);
        }

        List<Call> calls = new List<Call>();

        public void AddListener(UnityAction call) => calls.Add(new Call { target = call.Target as Object, action = call });
        public void RemoveListener(UnityAction call) => calls.RemoveAll(c => c.Bound == call);
        public void RemoveAllListeners() => calls.Clear();

        // A listener may add or remove listeners while the event runs: this call uses the list as it was.
        public void Invoke()
        {
            foreach (var call in calls.ToArray())
                call.Bound();
        }
    }
}
