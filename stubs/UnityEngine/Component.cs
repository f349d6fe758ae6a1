// Stand-in for Unity's engine: Component, Behaviour and Transform/RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Component, Behaviour and Transform pass lookups, messages and parent changes on to the
    /// owning GameObject, and keep only local position, rotation and scale, working out world
    /// values by walking up the parent chain on each access.
    /// </summary>
    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner.transform; } }

        public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }

        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public bool CompareTag(string t) { return owner.CompareTag(t); }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return owner.GetComponentsInChildren<Component>(includeInactive).Where(type.IsInstanceOfType).ToArray(); }

        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return owner.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { owner.SendMessage(methodName); }

        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }

        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            owner.BroadcastMessage(methodName, value, options);
        }

        internal virtual void DestroyNow()
        {
            if (destroyed) return;
            MonoBehaviour mb = this as MonoBehaviour;
            if (mb != null)
            {
                if (owner.activeInHierarchy) mb.Deactivate();
                mb.SendDestroy();
            }
            destroyed = true;
            owner.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && owner != null && owner.activeInHierarchy) mb.EnabledChanged(value);
            }
        }

        public bool isActiveAndEnabled { get { return enabledFlag && owner != null && owner.activeInHierarchy; } }
    }

    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        /// <summary>
        /// When worldPositionStays is true, only world position and rotation are restored after
        /// reparenting; unlike Unity, world scale is not kept, so localScale stays as it was under
        /// the old parent.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            gameObject.ChangeHierarchy(() =>
            {
                if (parentT != null) parentT.children.Remove(this);
                parentT = p;
                if (p != null) p.children.Add(this);
            });
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }

        public Transform root { get { return parentT == null ? this : parentT.root; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(Mathf.Clamp(index, 0, parentT.children.Count), this);
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentT) if (t == p) return true;
            return false;
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }

        internal string Path { get { return parentT == null ? name : parentT.Path + "/" + name; } }

        // GameObject.Find's rule: "a/b" matches the end of the hierarchy path, "/a/b" the whole path.
        internal bool MatchesPath(string p)
        {
            if (p.StartsWith("/")) return Path == p.Substring(1);
            string full = Path;
            return full == p || full.EndsWith("/" + p);
        }

        public Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public void Translate(Vector3 v) { Translate(v, Space.Self); }

        public void Translate(Vector3 v, Space space) { position += space == Space.Self ? rotation * v : v; }

        public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 target)
        {
            Vector3 d = target - position;
            if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d);
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public enum Edge { Left, Right, Top, Bottom }

        /// <summary>
        /// anchoredPosition is a plain field here and is not tied to localPosition as it is in
        /// Unity, so setting one leaves the other unchanged.
        /// </summary>
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// The size is always sizeDelta, even with separated anchors, where Unity adds the parent's
        /// size across the anchor spread; only the pivot shifts the origin.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            // Writes the size straight into sizeDelta, while Unity subtracts the parent's
            // stretched size when the anchors are apart, so the two agree only while anchorMin
            // equals anchorMax.
            if (axis == Axis.Horizontal) sizeDelta.x = size;
            else sizeDelta.y = size;
        }
    }
}
