// Part of the stand-in for the Unity engine: UnityEvent with persistent (layout) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A listener set in the layout, as Unity's inspector stores it: target, method and an optional fixed argument.
    internal sealed class PersistentCall
    {
        internal object target;
        internal MethodInfo method;
        internal object arg;
        internal bool hasArg;

        internal void Invoke()
        {
            if (target is Object o && !o.Alive) return;
            method.Invoke(target, hasArg ? new[] { arg } : method.GetParameters().Length == 0 ? null : new object[] { null });
        }
    }

    public abstract class UnityEventBase
    {
        internal static bool silent; // set while layouts load, so setters do not fire events on prefabs
        internal readonly List<PersistentCall> persistent = new List<PersistentCall>();
        internal readonly List<Delegate> runtime = new List<Delegate>();

        // Removes the runtime listeners only, as Unity does.
        public void RemoveAllListeners() => runtime.Clear();

        internal void Add(Delegate d) { if (d is not null) runtime.Add(d); }

        internal void Run(Action<Delegate> callRuntime)
        {
            if (silent) return;
            foreach (var p in persistent.ToArray()) Engine.Safe(p.Invoke);
            foreach (var d in runtime.ToArray()) Engine.Safe(() => callRuntime(d));
        }

        // A copy with the persistent listeners only (runtime ones are not copied by Instantiate), remapped.
        internal UnityEventBase Clone(Func<object, object> remap)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var p in persistent)
                e.persistent.Add(new PersistentCall { target = remap(p.target), method = p.method, arg = remap(p.arg), hasArg = p.hasArg });
            return e;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() => Run(d => ((UnityAction)d)());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        internal void Invoke(T0 arg0) => Run(d => ((UnityAction<T0>)d)(arg0));
    }
}
