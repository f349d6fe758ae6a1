// Stand-in for Unity's engine: GameObject with its components, activation and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// A GameObject keeps its components in a list whose first entry is the Transform, compares
    /// activeInHierarchy for each object in a subtree before and after a change to send activation
    /// calls, and searches only the objects Engine.SceneObjects yields.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeFlag = true;
        [NonSerialized] internal bool keepOnLoad;
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal GameObject prefabRoot;
        public int layer;
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when an undefined tag is
        /// assigned.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset, bool rect = false)
        {
            this.name = name;
            isAsset = asset;
            Transform t = rect ? new RectTransform() : new Transform();
            t.owner = this;
            components.Add(t);
            if (!asset) Engine.Register(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeFlag; } }

        public bool activeInHierarchy
        {
            get { return !destroyed && !isAsset && activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            ChangeHierarchy(() => activeFlag = value);
        }

        // Runs a change of activity or parent and sends the Awake/OnEnable/OnDisable it causes.
        internal void ChangeHierarchy(Action change)
        {
            List<GameObject> tree = Tree().ToList();
            Dictionary<GameObject, bool> before = tree.ToDictionary(g => g, g => g.activeInHierarchy);
            change();
            foreach (GameObject g in tree)
            {
                bool now = g.activeInHierarchy;
                if (now == before[g]) continue;
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (now) mb.Activate();
                    else mb.Deactivate();
                }
            }
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject g in child.gameObject.Tree())
                    yield return g;
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1 })
                    if (t != null && !typeof(Transform).IsAssignableFrom(t) && GetComponent(t) == null) AddComponent(t);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.owner = this;
            components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && activeInHierarchy) mb.Activate();
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
        }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return InChildren(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        /// <summary>
        /// Inactive parents are searched too, whereas Unity's GetComponentInParent without
        /// arguments skips components on inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }

        IEnumerable<GameObject> InChildren(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !isAsset) yield break;
            yield return this;
            foreach (Transform child in transform.children.ToList())
            {
                if (!includeInactive && !child.gameObject.activeSelf) continue;
                foreach (GameObject g in child.gameObject.InChildren(includeInactive)) yield return g;
            }
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.destroyed) continue;
                MethodInfo m = Messages.Find(mb.GetType(), methodName);
                if (m == null) continue;
                received = true;
                Messages.Call(mb, m, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored: each object gets DontRequireReceiver, so no error
            // is logged when nothing receives the message.
            foreach (GameObject g in Tree().ToList()) g.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.transform.MatchesPath(name));
        }

        public static GameObject FindWithTag(string tag)
        {
            // An undefined tag just yields null here; Unity throws.
            return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            List<GameObject> tree = Tree().ToList();
            foreach (GameObject g in tree)
                if (g.activeInHierarchy)
                    foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList()) mb.Deactivate();
            foreach (GameObject g in tree)
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList()) mb.SendDestroy();
            if (transform.parent != null) transform.parent.children.Remove(transform);
            transform.parentT = null;
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
                Engine.Unregister(g);
            }
        }
    }
}
