// Stand-in for Unity's engine: UnityEvents with runtime listeners and the persistent calls a view binds
// (method, optional argument, optional target), looked up when the event fires.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class PersistentCall
    {
        public string method;
        public object argument;
        public string target;
    }

    public abstract class UnityEventBase
    {
        [NonSerialized] internal Component owner;
        [NonSerialized] internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public int GetPersistentEventCount() { return persistentCalls.Count; }

        public string GetPersistentMethodName(int index) { return persistentCalls[index].method; }

        internal UnityEventBase CloneFor(Component newOwner)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            copy.owner = newOwner;
            copy.persistentCalls = persistentCalls.ToList();
            return copy;
        }

        protected void InvokePersistent(object dynamicArg, bool hasDynamic)
        {
            foreach (PersistentCall call in persistentCalls.ToList())
            {
                MonoBehaviour target;
                MethodInfo m = Resolve(call, out target);
                if (m == null)
                {
                    Debug.LogError("Missing method " + call.method + " for the event on " + (owner != null ? owner.name : "?"));
                    continue;
                }
                ParameterInfo[] ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    object a = call.argument != null ? call.argument : (hasDynamic ? dynamicArg : null);
                    if (a != null && !ps[0].ParameterType.IsInstanceOfType(a))
                        a = ps[0].ParameterType.IsEnum ? Enum.ToObject(ps[0].ParameterType, Convert.ToInt32(a)) : Convert.ChangeType(a, ps[0].ParameterType);
                    if (a == null && ps[0].ParameterType.IsValueType) a = Activator.CreateInstance(ps[0].ParameterType);
                    args = new[] { a };
                }
                try
                {
                    m.Invoke(target, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        MethodInfo Resolve(PersistentCall call, out MonoBehaviour target)
        {
            target = null;
            if (owner == null) return null;
            IEnumerable<GameObject> candidates;
            if (string.IsNullOrEmpty(call.target))
            {
                List<GameObject> up = new List<GameObject>();
                for (Transform t = owner.transform; t != null; t = t.parent) up.Add(t.gameObject);
                candidates = up;
            }
            else if (call.target.StartsWith("@"))
            {
                GameObject root = owner.gameObject.prefabRoot ?? owner.transform.root.gameObject;
                string path = call.target.Substring(1);
                Transform found = path.Length == 0 ? root.transform : root.transform.Find(path);
                candidates = found == null ? new GameObject[0] : new[] { found.gameObject };
            }
            else
            {
                candidates = Engine.SceneObjects().Where(g => g.transform.MatchesPath(call.target)).Take(1);
            }
            foreach (GameObject go in candidates)
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    MethodInfo m = Messages.Find(mb.GetType(), call.method);
                    if (m != null)
                    {
                        target = mb;
                        return m;
                    }
                }
            return null;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void RemoveListener(UnityAction call) { listeners.Remove(call); }

        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            InvokePersistent(null, false);
            foreach (UnityAction a in listeners.ToList()) a();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }

        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0, true);
            foreach (UnityAction<T0> a in listeners.ToList()) a(arg0);
        }
    }
}
