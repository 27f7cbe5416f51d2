// Stand-in for the Unity engine: Object (with Unity's null semantics), GameObject, Component, Transform, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum Space { World, Self }
    public enum SendMessageOptions { DontRequireReceiver }

    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objName = "";
        internal bool destroyed;

        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => id;
        public override string ToString() => $"{name} ({GetType().FullName})";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => id;

        // A destroyed object equals null and is false, as in Unity.
        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t) { if (obj) World.destroys.Add((obj, Time.now + t)); }

        // Only a root object is kept, as in Unity.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.go;
            if (g && g.transform.parent is null) g.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var c in World.comps)
                if (c is T t && !c.destroyed && c.go.InScene && c.go.activeInHierarchy) return t;
            return null;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Cloner.Clone(original, parent, true, position, rotation);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, prefab, keep;
        internal readonly int serial = ++World.serial;

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted here, unlike Unity, where setting a tag that is not defined in
        /// the Tag Manager throws.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any value is kept here, unlike Unity, which rejects layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public GameObject(string name, params Type[] components) : this(name, false, TransformType(components))
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool prefab, Type transformType)
        {
            this.name = name;
            this.prefab = prefab;
            World.objects.Add(this);
            transform = (Transform)World.Create(transformType, this);
        }

        // UI objects get a RectTransform in place of the Transform, as in Unity.
        internal static Type TransformType(Type[] types) =>
            Array.Exists(types, t => typeof(RectTransform).IsAssignableFrom(t)) ? typeof(RectTransform) : typeof(Transform);

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.go.activeInHierarchy);
        internal bool InScene => !destroyed && !transform.root.go.prefab;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            World.Sync(this);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// Only whole names are compared here, unlike Unity, where a name containing '/' is
        /// followed as a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var g in World.objects)
                if (g.name == name && g.InScene && g.activeInHierarchy) return g;
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = World.Create(type, this);
            if (c is MonoBehaviour) Cloner.FillNulls(c, 0);
            c.SyncState();
            return c;
        }

        internal Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var ch in transform.children)
            {
                var found = ch.go.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            results.Clear();
            Collect(results, false);
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components) if (c is T t) list.Add(t);
            foreach (var ch in transform.children) ch.go.Collect(list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!t.go.activeInHierarchy) continue;
                var c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        // Calls the method on every MonoBehaviour of this object and its active children (disabled ones too, as Unity does).
        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            var list = new List<MonoBehaviour>();
            Collect(list, false);
            foreach (var mb in list)
                if (!mb.destroyed) World.Call(mb, methodName, null, true);
        }
    }

    public class MissingReferenceException : System.Exception
    {
        public MissingReferenceException(string type) : base("The object of type '" + type + "' has been destroyed but you are still trying to access it.") { }
    }

    public class Component : Object
    {
        internal GameObject go;
        // As in Unity, a destroyed component's gameObject and transform can no longer be reached.
        public GameObject gameObject => destroyed ? throw new MissingReferenceException(GetType().Name) : go;
        public Transform transform => gameObject.transform;
        /// <summary>
        /// These members read the stored object directly, so they still work on a destroyed
        /// component, unlike Unity, where they throw MissingReferenceException.
        /// </summary>
        public override string name { get => go.name; set => go.name = value; }
        public string tag => go.tag;
        public bool CompareTag(string tag) => go.CompareTag(tag);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => go.GetComponentsInChildren(results);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        // Runs the lifecycle messages this component is due (MonoBehaviour only).
        internal virtual void SyncState() { }
    }

    public class Transform : Component
    {
        internal Vector3 lpos, lscale = Vector3.one;
        internal Quaternion lrot = Quaternion.identity;
        internal Transform par;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => lpos; set => lpos = value; }
        /// <summary>
        /// Read-only here, unlike Unity, where localRotation can be set; the rotation setter,
        /// Rotate and LookAt change lrot instead.
        /// </summary>
        public Quaternion localRotation => lrot;
        public Vector3 localScale { get => lscale; set => lscale = value; }

        public Vector3 position
        {
            get => par is null ? lpos : par.TransformPoint(lpos);
            set => lpos = par is null ? value : par.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => par is null ? lrot : par.rotation * lrot;
            set => lrot = par is null ? value : Quaternion.Inverse(par.rotation) * value;
        }

        public Vector3 lossyScale => par is null ? lscale : Vector3.Scale(par.lossyScale, lscale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        public Transform root { get { var t = this; while (t.par is not null) t = t.par; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Transform parent
        {
            get => par;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, par)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            Attach(p);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                lscale = p is null ? ws : Div(ws, p.lossyScale);
            }
            World.Sync(go);
        }

        internal void Attach(Transform p)
        {
            par?.children.Remove(this);
            par = p;
            p?.children.Add(this);
        }

        // A child by name, or a path of names separated by '/'; inactive children are found too.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t is null) return null;
            }
            return t;
        }

        internal Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        internal Vector3 InverseTransformPoint(Vector3 p) => Div(Quaternion.Inverse(rotation) * (p - position), lossyScale);

        static Vector3 Div(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
        void Translate(Vector3 translation, Space relativeTo) =>
            position += relativeTo == Space.World ? translation : rotation * translation;

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);

        void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) lrot = Quaternion.Normalize(lrot * q);
            else rotation = Quaternion.Normalize(q * rotation);
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }
    }

    public class RectTransform : Transform { }

    // Instantiate: copies a hierarchy with its components the way Unity's serializer would.
    internal static class Cloner
    {
        const int MaxDepth = 10;
        static readonly Assembly Engine = typeof(Object).Assembly, CoreLib = typeof(object).Assembly;

        internal static T Clone<T>(T original, Transform parent, bool setPose, Vector3 pos, Quaternion rot) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (!src) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(src, map);
            root.name = src.name + "(Clone)";
            Transform rt = root.transform;
            if (setPose) { rt.Attach(parent); rt.position = pos; rt.rotation = rot; }
            else if (parent is not null) rt.Attach(parent);
            else { rt.lpos = src.transform.position; rt.lrot = src.transform.rotation; }

            foreach (var kv in map)
                if (kv.Key is Component c && c is not Transform) CopyComponent(c, (Component)kv.Value, map);
            foreach (var kv in map)
                if (kv.Value is MonoBehaviour mb) FillNulls(mb, 0);
            World.Sync(root);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name, false, s.transform.GetType()) { tag = s.tag, layer = s.layer, active = s.active };
            Transform st = s.transform, gt = g.transform;
            gt.lpos = st.lpos; gt.lrot = st.lrot; gt.lscale = st.lscale;
            map[s] = g;
            map[st] = gt;
            foreach (var c in s.components)
                if (c is not Transform) map[c] = World.Create(c.GetType(), g);
            foreach (var ch in st.children) CopyTree(ch.go, map).transform.Attach(gt);
            return g;
        }

        // Engine components copy their whole state; scripts copy the fields Unity serializes.
        static void CopyComponent(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is MonoBehaviour mb)
            {
                ((MonoBehaviour)to).en = mb.en;
                foreach (var f in Fields(from.GetType(), typeof(MonoBehaviour)))
                    if (Serialized(f)) f.SetValue(to, Copy(f.GetValue(from), map, 0));
            }
            else
                foreach (var f in Fields(from.GetType(), typeof(Component)))
                    f.SetValue(to, Copy(f.GetValue(from), map, 0));
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v is null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
            if (depth > MaxDepth) return null;
            if (v is UnityEvent e) return e.CloneFor(map);
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (IsList(t))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) n.Add(Copy(x, map, depth + 1));
                return n;
            }
            if (!IsUserSerializable(t)) return v;
            object c = New(t);
            foreach (var f in Fields(t, typeof(object)))
                if (Serialized(f)) f.SetValue(c, Copy(f.GetValue(v), map, depth + 1));
            return c;
        }

        // As Unity's serializer does: null strings, arrays, lists, events and [Serializable] classes become empty ones.
        internal static void FillNulls(object obj, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (var f in Fields(obj.GetType(), obj is MonoBehaviour ? typeof(MonoBehaviour) : typeof(object)))
            {
                if (!Serialized(f)) continue;
                Type ft = f.FieldType;
                object v = f.GetValue(obj);
                if (v is null && !typeof(Object).IsAssignableFrom(ft))
                {
                    v = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : New(ft);
                    f.SetValue(obj, v);
                }
                if (v is not null && IsUserSerializable(ft))
                {
                    FillNulls(v, depth + 1);
                    if (ft.IsValueType) f.SetValue(obj, v);
                }
            }
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType, false);

        static bool SerializableType(Type t, bool inner)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return !inner && t.GetArrayRank() == 1 && SerializableType(t.GetElementType(), true);
            if (IsList(t)) return !inner && SerializableType(t.GetGenericArguments()[0], true);
            if (t.Assembly == Engine && (t.IsValueType || typeof(UnityEvent).IsAssignableFrom(t))) return true;
            return IsUserSerializable(t);
        }

        static bool IsUserSerializable(Type t) =>
            t.IsDefined(typeof(SerializableAttribute), false) && !t.IsPrimitive && !t.IsEnum && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract
            && t.Assembly != CoreLib && t.Assembly != Engine && !typeof(Object).IsAssignableFrom(t);

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static object New(Type t) =>
            t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        static IEnumerable<FieldInfo> Fields(Type t, Type stop)
        {
            for (; t != null && t != stop; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }
    }
}
