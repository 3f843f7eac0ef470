// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform and
// MonoBehaviour with their lifecycle (Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate,
// OnDisable, OnDestroy), Instantiate as a clone of a hierarchy, Destroy, Find and FindObjectOfType.
// Written from the game scripts' calls; not Unity's code. Host (Host.cs) runs the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        string m_name;
        public string name { get => m_name ?? GetType().Name; set => m_name = value; }

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.m_destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(b, null)) return !Alive(a);
            if (ReferenceEquals(a, null)) return !Alive(b);
            return false;
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null)) return;
            Host.DestroyLater(obj, delay);
        }
        public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            // A child object makes its root persist here, whereas Unity applies DontDestroyOnLoad
            // only to root objects and warns for others.
            if (go != null) go.transform.root.gameObject.m_keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var o = Clone(original, null);
            var t = (o as GameObject)?.transform ?? ((Component)o).transform;
            t.position = position; t.rotation = rotation;
            return o;
        }

        static Object Clone(Object original, Transform parent)
        {
            var go = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            Host.BeginDefer();
            var copy = go.CloneTree(map);
            foreach (var kv in map) if (kv.Key is Component c) ((Component)kv.Value).CopyFieldsFrom(c, map);
            copy.transform.SetParent(parent, false);
            if (parent == null) Host.AddRoot(copy);
            foreach (var t in copy.transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy)) t.gameObject.Activated();
            Host.EndDefer();
            return map[original];
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type t) => Host.AllActive(t).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Host.AllActive(typeof(T)).Cast<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_asset;
        internal bool m_keep;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) : this(name, (Transform)null) { }
        /// <summary>Creates the object under a parent; an object under a prefab is part of that prefab.</summary>
        public GameObject(string name, Transform parent)
        {
            this.name = name;
            // Every new object gets a RectTransform in this stub, so GetComponent<RectTransform>()
            // succeeds on any object, unlike Unity, where a plain GameObject has an ordinary
            // Transform.
            var t = new RectTransform();
            AttachComponent(t, false);
            if (parent != null) { m_asset = parent.gameObject.m_asset; t.SetParent(parent, false); }
            if (!m_asset) Host.Register(this);
        }
        /// <summary>Marks this object and its children as a prefab: kept out of the scene, it only serves Instantiate.</summary>
        public GameObject AsPrefab()
        {
            foreach (var g in transform.SelfAndDescendants().Select(t => t.gameObject)) { g.m_asset = true; Host.Unregister(g); }
            return this;
        }

        public Transform transform => (Transform)m_components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => !m_destroyed && m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            var before = transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy).ToList();
            m_activeSelf = value;
            var after = transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy).ToList();
            if (m_asset) return;
            if (value) foreach (var t in after.Except(before)) t.gameObject.Activated();
            else foreach (var t in before.Except(after)) t.gameObject.Deactivated();
        }

        internal void Activated()
        {
            foreach (var c in m_components.ToArray()) if (c is Behaviour b) Host.Enable(b);
        }
        internal void Deactivated()
        {
            foreach (var c in m_components.ToArray()) if (c is Behaviour b) Host.Disable(b, true);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c, true);
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type) == null) AddComponent(rc.m_Type);
            return c;
        }
        void AttachComponent(Component c, bool lifecycle)
        {
            c.m_gameObject = this;
            m_components.Add(c);
            if (lifecycle && !m_asset) Host.Awake(c);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t) => m_components.FirstOrDefault(c => !c.m_destroyed && t.IsInstanceOfType(c));
        public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() =>
            transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy).Select(t => t.gameObject.GetComponent<T>()).FirstOrDefault(c => c != null);
        /// <summary>
        /// Inactive children are included here, whereas Unity's GetComponentsInChildren without
        /// arguments skips inactive objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => transform.SelfAndDescendants().SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive) => includeInactive ? GetComponentsInChildren<T>().FirstOrDefault() : GetComponentInChildren<T>();

        /// <summary>
        /// An undefined tag simply gives an empty array in this stub, unlike Unity, which throws
        /// for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string t) =>
            Host.Objects.Where(g => g.tag == t && g.activeInHierarchy).ToArray();

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            // The copy keeps the original's name, whereas Unity's Instantiate appends "(Clone)" to
            // it.
            var copy = new GameObject(name, (Transform)null) { tag = tag, layer = layer, m_activeSelf = m_activeSelf };
            Host.Unregister(copy);
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.CopyLocal(transform);
            foreach (var c in m_components.Skip(1))
            {
                if (c.m_destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_gameObject = copy;
                copy.m_components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in transform.m_children.ToArray())
            {
                var cg = child.gameObject.CloneTree(map);
                cg.transform.m_parent = copy.transform;
                copy.transform.m_children.Add(cg.transform);
            }
            Host.RegisterClone(copy);
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public new string name { get => m_gameObject.name; set => m_gameObject.name = value; }
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type t) => m_gameObject.GetComponent(t);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();

        /// <summary>Copies the serialized state: references into the cloned hierarchy point at the copies.</summary>
        internal virtual void CopyFieldsFrom(Component src, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // For script classes every instance field is copied, private and
                    // non-serialized ones included, whereas Unity's Instantiate copies only
                    // serialized fields and leaves the others at their defaults.
                    if (t.Assembly == typeof(Object).Assembly && !(f.IsPublic || f.Name == "m_enabled" || f.Name == "m_isOn" || f.Name == "m_value")) continue;
                    f.SetValue(this, CopyValue(f.GetValue(src), map));
                }
        }
        internal static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Events.UnityEventBase ev)
            {
                var copy = (Events.UnityEventBase)Activator.CreateInstance(v.GetType());
                copy.CopyFrom(ev, d => d.Target is Object t && map.TryGetValue(t, out var m) ? Delegate.CreateDelegate(d.GetType(), m, d.Method) : d);
                return copy;
            }
            if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                var c = (Array)a.Clone();
                for (int i = 0; i < c.Length; i++) c.SetValue(CopyValue(c.GetValue(i), map), i);
                return c;
            }
            if (v is IList l && v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
            {
                var c = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) c.Add(CopyValue(e, map));
                return c;
            }
            // Any other reference value, such as a list of plain objects or a dictionary, is
            // shared between original and copy, while Unity's serialization gives the clone its
            // own copy of serializable data.
            return v;
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (gameObject.activeInHierarchy && !gameObject.m_asset)
                {
                    if (value) Host.Enable(this); else Host.Disable(this, false);
                }
            }
        }
        public bool isActiveAndEnabled => m_enabled && gameObject.activeInHierarchy;
    }

    public class Coroutine : YieldInstruction
    {
        internal IEnumerator m_routine;
        internal MonoBehaviour m_owner;
        internal string m_methodName;
        internal bool m_done;
        internal object m_wait;
        internal float m_waitUntil;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
        internal readonly List<(string method, float time, float repeat)> m_invokes = new List<(string, float, float)>();
        internal bool m_awoken, m_started;
        /// <summary>Between OnEnable and OnDisable.</summary>
        internal bool m_live;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);
        public void StopCoroutine(string methodName) { foreach (var c in m_coroutines) if (c.m_methodName == methodName) c.m_done = true; }
        public void StopAllCoroutines() { foreach (var c in m_coroutines) c.m_done = true; }
        public void Invoke(string method, float time) => m_invokes.Add((method, Time.time + time, -1));
        public void InvokeRepeating(string method, float time, float repeat) => m_invokes.Add((method, Time.time + time, repeat));
        public void CancelInvoke(string method) => m_invokes.RemoveAll(i => i.method == method);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        Vector3 m_localPosition;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;

        internal void CopyLocal(Transform t)
        {
            m_localPosition = t.m_localPosition; m_localRotation = t.m_localRotation; m_localScale = t.m_localScale;
            if (this is RectTransform r && t is RectTransform o) { r.sizeDelta = o.sizeDelta; r.anchoredPosition = o.anchoredPosition; }
        }
        internal override void CopyFieldsFrom(Component src, Dictionary<Object, Object> map) { }

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform root => m_parent == null ? this : m_parent.root;
        public int childCount => m_children.Count;
        public Transform GetChild(int i) => m_children[i];
        /// <summary>
        /// Only a direct child with exactly that name is found, whereas Unity's Transform.Find also
        /// accepts a path such as "a/b" through deeper levels.
        /// </summary>
        public Transform Find(string n) => m_children.FirstOrDefault(c => c.name == n);
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            Vector3 pos = position; Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (m_parent != null) m_parent.m_children.Remove(this); else Host.Roots.Remove(gameObject);
            m_parent = p;
            if (p != null) p.m_children.Add(this); else if (!gameObject.m_asset && !gameObject.m_destroyed) Host.Roots.Add(gameObject);
            // Only world position and rotation are kept, so under a scaled parent the world scale
            // changes, unlike Unity, which also adjusts the local scale to keep the world scale.
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (gameObject.m_asset || wasActive == gameObject.activeInHierarchy) return;
            foreach (var t in SelfAndDescendants().Where(t => t.gameObject.m_activeSelf))
                if (wasActive) t.gameObject.Deactivated(); else t.gameObject.Activated();
        }
        public void SetAsLastSibling()
        {
            var list = m_parent != null ? m_parent.m_children : null;
            if (list == null) return;
            list.Remove(this); list.Add(this);
        }
        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in m_children.ToArray()) foreach (var d in c.SelfAndDescendants()) yield return d;
        }
        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);
        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale; var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition;
        /// <summary>
        /// The rect always starts at (0, 0), whereas Unity's rect is placed relative to the pivot,
        /// giving (-50, -50) for the default centred pivot and a 100 by 100 size.
        /// </summary>
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type;
        public RequireComponent(Type t) { m_Type = t; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
