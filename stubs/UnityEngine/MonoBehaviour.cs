// Stand-in for Unity's engine: MonoBehaviour messages (found by name like Unity, private ones too),
// Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

        // The most derived declaration of a message, public or not, like Unity finds it.
        public static MethodInfo Find(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null) break;
            }
            cache[key] = found;
            return found;
        }

        public static object Call(MonoBehaviour target, MethodInfo m, object value)
        {
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                return m.Invoke(target, ps.Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        public static void Send(MonoBehaviour target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return;
            object result = Call(target, m, null);
            IEnumerator routine = result as IEnumerator;
            if (routine != null) target.StartCoroutine(routine);
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;

        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        float resumeTime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            root = routine;
            stack.Push(routine);
        }

        internal bool AtEndOfFrame { get { return waitingOn is WaitForEndOfFrame; } }

        internal bool Ready
        {
            get
            {
                object w = waitingOn;
                if (w == null) return true;
                if (w is WaitForSeconds) return Time.time >= resumeTime;
                Coroutine c = w as Coroutine;
                if (c != null) return c.done;
                AsyncOperation op = w as AsyncOperation;
                if (op != null) return op.isDone;
                CustomYieldInstruction cy = w as CustomYieldInstruction;
                if (cy != null) return !cy.keepWaiting;
                // Any other yielded value counts as ready, WaitForFixedUpdate included, so a
                // coroutine yielding it resumes on the next ordinary pass as if it had yielded
                // null, unlike Unity, which resumes it after the next physics step.
                return true;
            }
        }

        // Runs the coroutine up to its next yield.
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null && !(y is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = y;
                WaitForSeconds ws = y as WaitForSeconds;
                if (ws != null) resumeTime = Time.time + ws.seconds;
                return;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        [NonSerialized] internal readonly List<KeyValuePair<string, float>> invokes = new List<KeyValuePair<string, float>>();

        public bool useGUILayout { get; set; }

        public static void print(object message) { Debug.Log(message); }

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Messages.Send(this, "Awake");
            }
            if (enabled && !destroyed && gameObject.activeInHierarchy) Messages.Send(this, "OnEnable");
        }

        internal void Deactivate()
        {
            if (awoken && enabled) Messages.Send(this, "OnDisable");
            StopAllCoroutines();
        }

        internal void EnabledChanged(bool value)
        {
            // Only whether Awake has run is checked, so enabling a component whose game object is
            // inactive still sends OnEnable here, unlike Unity, which holds OnEnable back until
            // the object is active.
            if (!awoken) return;
            Messages.Send(this, value ? "OnEnable" : "OnDisable");
        }

        internal void SendDestroy()
        {
            StopAllCoroutines();
            if (awoken) Messages.Send(this, "OnDestroy");
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new ArgumentNullException("routine");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            coroutines.Add(c);
            c.Step();
            if (c.done) coroutines.Remove(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return StartCoroutine(routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.Where(c => c.methodName == methodName).ToList()) Stop(c);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.Where(c => c.root == routine).ToList()) Stop(c);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) Stop(routine);
        }

        void Stop(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList()) c.done = true;
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time));
        }

        public void CancelInvoke() { invokes.Clear(); }

        public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.Key == methodName); }

        public bool IsInvoking(string methodName) { return invokes.Any(i => i.Key == methodName); }

        // One pass of the frame over this behaviour's coroutines.
        internal void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || c.AtEndOfFrame != endOfFrame || !c.Ready) continue;
                c.Step();
                if (c.done) coroutines.Remove(c);
            }
        }

        internal void RunInvokes()
        {
            foreach (KeyValuePair<string, float> i in invokes.ToList())
            {
                if (i.Value > Time.time || !invokes.Remove(i)) continue;
                Messages.Send(this, i.Key);
            }
        }
    }
}
