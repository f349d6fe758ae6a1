// Stand-in for Unity's engine (UnityEngine.Object): names, Unity's "== null" for destroyed
// objects, Destroy/DestroyImmediate, Instantiate as a deep copy, DontDestroyOnLoad, FindObjectsOfType.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] readonly int instanceId = nextId++;
        [NonSerialized] string objName = "";

        /// <summary>
        /// Reading the name of a destroyed object still returns it here, where Unity throws a
        /// MissingReferenceException.
        /// </summary>
        public virtual string name { get { return objName; } set { objName = value ?? ""; } }

        public int GetInstanceID() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }

        public override int GetHashCode() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            GameObject go = obj as GameObject;
            if (go != null) { go.DestroyNow(); return; }
            Component c = obj as Component;
            if (c != null) { c.DestroyNow(); return; }
            obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform t = copy is GameObject ? ((GameObject)copy).transform : ((Component)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            // This overload has no null check, so a null original fails at the cast with a
            // NullReferenceException and a destroyed one is cloned, unlike Unity, which throws an
            // ArgumentException for a null or destroyed original in every Instantiate overload.
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = Cloner.Clone(src, parent);
            return original is GameObject ? (Object)copy : copy.GetComponent(original.GetType());
        }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Instantiate(original, (Transform)null);
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.GetComponents<Component>())
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }
}
