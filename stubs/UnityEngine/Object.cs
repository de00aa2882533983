// Stand-in for the Unity engine (not Unity's code): Object, GameObject, Component, Transform,
// Behaviour and MonoBehaviour, with Unity's null semantics, deferred Destroy, component lookup and
// the active state that drives the lifecycle run by Host.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's scene objects. Object supplies the comparison in which a destroyed object
    /// equals null, and hands cloning and deferred destruction to Host. GameObject keeps its
    /// Transform at index 0 of its component list and reports activation changes to Host. Transform
    /// holds the parent and child links with local position, rotation and scale. Behaviour and
    /// MonoBehaviour pass enable changes and coroutine calls on to Host.
    /// </summary>
    public class Object
    {
        static int nextId;
        [NonSerialized] internal int id = ++nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroyQueued;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public override string ToString() { return name; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null)) return IsNull(b);
            if (ReferenceEquals(b, null)) return IsNull(a);
            return false;
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        public override int GetHashCode() { return id; }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Host.Clone(original, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Host.Clone(original); }

        public static void Destroy(Object obj) { Host.QueueDestroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.keptOnLoad = true;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool template;
        [NonSerialized] internal bool keptOnLoad;
        [NonSerialized] internal int order;
        bool active = true;
        string tagName = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            template = Host.buildingPrefab > 0;
            components.Add(new Transform { gameObject = this });
            Host.Register(this);
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return (Transform)components[0]; } }

        /// <summary>
        /// Any string is stored as a tag here, while Unity throws a UnityException when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get { return tagName; } set { tagName = value; } }

        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
        /// others.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentTransform)
                    if (!t.gameObject.active) return false;
                return true;
            }
        }

        public bool CompareTag(string tag) { return tagName == tag; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (!was && now) Host.Activate(this);
            else if (was && !now) Host.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return transform is RectTransform ? transform : ReplaceTransform();
            if (typeof(UI.Graphic).IsAssignableFrom(type) && !(transform is RectTransform)) ReplaceTransform();
            // RequireComponent attributes are not read here. The only extra component added is the
            // RectTransform for UI graphics, whereas Unity adds each component the attribute
            // names.
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Host.Added(c);
            return c;
        }

        RectTransform ReplaceTransform()
        {
            Transform old = transform;
            RectTransform rt = new RectTransform { gameObject = this };
            rt.CopyFrom(old);
            components[0] = rt;
            if (rt.parentTransform != null) rt.parentTransform.children[rt.parentTransform.children.IndexOf(old)] = rt;
            foreach (Transform child in rt.children) child.parentTransform = rt;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components) if (c is T t && !c.destroyed) found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }

        /// <summary>
        /// Names are compared whole here, whereas Unity reads a name that holds '/' as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Host.Live())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Host.Live())
                if (go.tagName == tag && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in Host.Live())
                if (go.tagName == tag && go.activeInHierarchy) found.Add(go);
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject { get { return owner; } internal set { owner = value; } }

        public override string name { get { return owner.name; } set { owner.name = value; } }

        public Transform transform { get { return owner.transform; } }

        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public bool CompareTag(string tag) { return owner.CompareTag(tag); }

        internal virtual void OnHostEnable() { }

        internal virtual void OnHostDisable() { }

        internal virtual void Tick() { }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }

        public T GetComponentInChildren<T>()
        {
            foreach (GameObject go in transform.Walk(false))
            {
                T found = go.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            foreach (GameObject go in transform.Walk(false)) found.AddRange(go.GetComponents<T>());
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentTransform)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        internal void CopyFrom(Transform other)
        {
            parentTransform = other.parentTransform;
            children = other.children;
            localPos = other.localPos;
            localRot = other.localRot;
            localScl = other.localScl;
        }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

        internal Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScl;
                for (Transform p = parentTransform; p != null; p = p.parentTransform) s = Vector3.Scale(s, p.localScl);
                return s;
            }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        /// <summary>
        /// World points come from position, rotation and the product of local scales. This matches
        /// Unity's matrix only when no rotated ancestor has non-uniform scale.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// Looks only at direct children by exact name, whereas Unity's Transform.Find also follows
        /// '/' paths to deeper children.
        /// </summary>
        public Transform FindChild(string name)
        {
            foreach (Transform child in children) if (child.gameObject.name == name) return child;
            return null;
        }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform) return;
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScl = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            bool now = gameObject.activeInHierarchy;
            if (!was && now) Host.Activate(gameObject);
            else if (was && !now) Host.Deactivate(gameObject);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) { localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir, worldUp);
        }


        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) yield break;
            yield return gameObject;
            foreach (Transform child in children.ToArray())
                foreach (GameObject go in child.Walk(includeInactive)) yield return go;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// These four are plain stored values here. In Unity they are derived from anchors, pivot
        /// and rect, so setting one changes the others.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Vector2 sizeDelta { get; set; }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && !gameObject.template)
                {
                    if (value) Host.Enable(mb);
                    else Host.Disable(mb);
                }
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool onEnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = Host.FindMethod(GetType(), methodName);
            object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
            return Host.StartCoroutine(this, (IEnumerator)method.Invoke(this, args), methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Host.StopCoroutines(this, c => c.root == routine); }

        public void StopCoroutine(Coroutine routine) { Host.StopCoroutines(this, c => c == routine); }

        public void StopCoroutine(string methodName) { Host.StopCoroutines(this, c => c.methodName == methodName); }

        public void StopAllCoroutines() { Host.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { Host.Invoke(this, methodName, time); }

    }
}
