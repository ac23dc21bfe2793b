// Stand-in for Unity's MonoBehaviour and coroutines (not the real engine): messages found by name
// whatever their access, coroutines resumed by the engine loop, Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitFor;
        internal float resumeAt;
        internal int lastStep;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal bool awoken, started;

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && (found == null || m.GetParameters().Length > found.GetParameters().Length)) found = m;
            return methods[key] = found;
        }

        // Calls a message by name; a method that returns IEnumerator runs as a coroutine.
        internal object Call(string name, params object[] args)
        {
            MethodInfo m = FindMethod(GetType(), name);
            if (m == null) return null;
            int n = m.GetParameters().Length;
            if (args.Length != n) args = n == 0 ? new object[0] : args.Length > n ? args[..n] : new object[n];
            object result = null;
            try { result = m.Invoke(this, args); }
            catch (TargetInvocationException e) { Engine.Report(e.InnerException); return null; }
            catch (ArgumentException e) { Engine.Report(e); return null; }
            IEnumerator routine = result as IEnumerator;
            return routine != null ? StartCoroutine(routine) : result;
        }

        internal override void OnActivated()
        {
            if (!awoken)
            {
                awoken = true;
                FillSerialized();
                Call("Awake");
            }
            if (enabled && go.active && !destroyed) Call("OnEnable");
        }

        internal override void OnDeactivated()
        {
            if (awoken && enabled) Call("OnDisable");
            StopAllCoroutines();
        }

        internal override void EnabledChanged(bool value)
        {
            if (!awoken) OnActivated();
            else Call(value ? "OnEnable" : "OnDisable");
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (awoken && enabled && go.active) Call("OnDisable");
            if (awoken) Call("OnDestroy");
            StopAllCoroutines();
            CancelInvoke();
            destroyed = true;
            go.components.Remove(this);
        }

        /// <summary>
        /// The coroutine starts even on an inactive object here, while Unity refuses and reports an
        /// error for one.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = this };
            co.routines.Push(routine);
            Engine.coroutines.Add(co);
            Engine.Step(co);
            return co;
        }

        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

        public Coroutine StartCoroutine(string methodName)
        {
            // A missing method yields null silently here, while Unity reports that the coroutine
            // could not be started.
            return Call(methodName) as Coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Engine.coroutines) if (ReferenceEquals(co.owner, this)) co.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time});
        }

        public void CancelInvoke() { Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this)); }
    }
}
