// Stand-in for Unity's engine API (headless): Object, GameObject, Component, Transform, MonoBehaviour, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        // Unity's "fake null": a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        // Deferred: the object goes away at the end of the current frame (FrameLoop.Tick).
        public static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go) FrameLoop.MarkDestroy(go);
            else if (obj is Transform) Debug.LogError("Destroying the Transform component is not allowed: destroy the GameObject");
            else if (obj is Component c) FrameLoop.MarkDestroy(c);
            else obj.destroyed = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Instantiate(original, parent);

        internal Object ShallowCopy() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, inScene, pendingDestroy;
        readonly Transform _transform;

        // For the host and tests: a new live root object in the scene.
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool scene)
        {
            this.name = name;
            // Every GameObject gets a RectTransform in this stub, unlike Unity, where only UI
            // objects have one and others get a plain Transform; code that reads sizeDelta or rect
            // always finds values here.
            _transform = new RectTransform();
            Attach(_transform);
            inScene = scene;
            if (scene) FrameLoop.roots.Add(this);
        }

        public Transform transform => _transform;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => active;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = _transform; t != null; t = t.parentT) if (!t.go.active) return false;
                return true;
            }
        }
        internal bool IsLive => !destroyed && _transform.root.go.inScene;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (!value) FrameLoop.StopCoroutinesUnder(_transform);
        }

        internal void Attach(Component c) { c.go = this; components.Add(c); }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (!c.destroyed && c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        /// <summary>
        /// A message that no behaviour handles is silently skipped in this stub, while Unity's
        /// default SendMessage logs an error when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName) => Messages.Send(this, methodName, false, null);
        public void SendMessage(string methodName, object value) => Messages.Send(this, methodName, true, value);

        // An active object with that name anywhere in the scene, or null.
        public static GameObject Find(string name)
        {
            // This stub matches whole names only; Unity's GameObject.Find also accepts a
            // slash-separated path through the hierarchy.
            GameObject found = null;
            FrameLoop.Walk(g => { if (found == null && g.name == name && g.activeInHierarchy) found = g; });
            return found;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            FrameLoop.Walk(g => { if (g.tag == tag && g.activeInHierarchy) list.Add(g); });
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool registered;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);

        // Called on a fresh clone after its fields were copied (Instantiate).
        internal virtual void AfterClone() { }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => FrameLoop.StartCoroutine(this, routine);
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = Quaternion.identity; // world rotation, not composed

        public Vector3 position
        {
            // World position is the parent's position plus localPosition, ignoring parent rotation
            // and scale, unlike Unity, which applies the parent's full transform.
            get => parentT == null ? localPosition : parentT.position + localPosition;
            set => localPosition = parentT == null ? value : value - parentT.position;
        }
        public Vector3 lossyScale
        {
            get
            {
                var s = localScale;
                for (var p = parentT; p != null; p = p.parentT) s = new Vector3(s.x * p.localScale.x, s.y * p.localScale.y, s.z * p.localScale.z);
                return s;
            }
        }
        public Vector3 InverseTransformVector(Vector3 v)
        {
            // This stub divides only by the lossy scale and maps a zero axis to 0; Unity's
            // InverseTransformVector also undoes rotation.
            var s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return children[index];
        }
        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parentT) if (ReferenceEquals(t, p)) return true;
            return false;
        }

        // Path of names split on '/', direct children only (inactive included), ".." = parent; real null if missing.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var seg in path.Split('/'))
            {
                if (seg.Length == 0 || seg == ".") continue;
                if (seg == "..") t = t.parentT;
                else
                {
                    Transform hit = null;
                    foreach (var c in t.children) if (c.go.name == seg) { hit = c; break; }
                    t = hit;
                }
                if (t is null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            if (p is not null && p.IsChildOf(this)) throw new InvalidOperationException("SetParent would create a cycle: " + name);
            var old = parentT;
            bool wasLive = go.IsLive;
            var world = position;
            if (old != null) { old.children.Remove(this); parentT = null; }
            else FrameLoop.roots.Remove(go);
            if (p is null)
            {
                go.inScene = wasLive;
                if (wasLive) FrameLoop.roots.Add(go);
            }
            else { p.children.Add(this); parentT = p; }
            if (worldPositionStays) position = world;
            if (!wasLive && go.IsLive) FrameLoop.RegisterTree(go);
            if (old != null && !ReferenceEquals(old, p)) FrameLoop.ChildrenChanged(old);
            if (p is not null) FrameLoop.ChildrenChanged(p);
        }

        public void SetAsLastSibling()
        {
            var list = parentT != null ? parentT.children : null;
            if (list == null) { if (FrameLoop.roots.Remove(go)) FrameLoop.roots.Add(go); return; }
            list.Remove(this);
            list.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    // Finds message methods by reflection (any visibility, declared on the class or its bases) and calls them.
    static class Messages
    {
        static readonly Dictionary<(Type, string, bool, Type), MethodInfo> cache = new Dictionary<(Type, string, bool, Type), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, bool hasArg, Type argType)
        {
            var key = (type, name, hasArg, argType);
            lock (cache)
            {
                if (cache.TryGetValue(key, out var found)) return found;
                MethodInfo hit = null;
                for (var t = type; hit == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        var ps = m.GetParameters();
                        bool ok = !hasArg ? ps.Length == 0
                            : ps.Length == 1 && (argType == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null
                                                                 : ps[0].ParameterType.IsAssignableFrom(argType));
                        if (ok) { hit = m; break; }
                    }
                cache[key] = hit;
                return hit;
            }
        }

        // Calls the message on one behaviour if it defines it; exceptions are logged, as Unity does.
        internal static object Call(MonoBehaviour b, string name, bool hasArg = false, object arg = null)
        {
            var m = Find(b.GetType(), name, hasArg, arg?.GetType());
            if (m == null) return null;
            try { return m.Invoke(b, hasArg ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogError(e); }
            return null;
        }

        internal static void Send(GameObject g, string name, bool hasArg, object arg)
        {
            if (g.destroyed) return;
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed) Call(b, name, hasArg, arg);
        }
    }

    // Deep copy for Object.Instantiate: hierarchy, names, tags, active flags, positions and components.
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = CopyTree(src, map);
            clone.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            clone.inScene = true;
            FrameLoop.roots.Add(clone);
            FrameLoop.RegisterTree(clone);
            if (parent is not null) clone.transform.SetParent(parent, false);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name, false) { tag = s.tag, active = s.active };
            map[s] = g;
            map[s.transform] = g.transform;
            var st = (RectTransform)s.transform; var gt = (RectTransform)g.transform;
            gt.localPosition = st.localPosition; gt.localScale = st.localScale; gt.rotation = st.rotation; gt.sizeDelta = st.sizeDelta;
            foreach (var c in s.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
            }
            foreach (var child in s.transform.children)
            {
                var cg = CopyTree(child.go, map);
                cg.transform.parentT = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        // Engine components: all their state. Game scripts: public fields of plain values, UnityEngine objects
        // (remapped into the copy) and lists/arrays of those; events start empty; other references keep the new
        // instance's own initial value (Unity would not serialise models, delegates or dictionaries either).
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
            for (var t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsLiteral) continue;
                    var v = f.GetValue(from);
                    // In this stub, UnityEvent fields start with no listeners in the copy, whereas
                    // Unity's Instantiate keeps their persistent listeners.
                    if (v is Events.UnityEventBase) { f.SetValue(to, Activator.CreateInstance(v.GetType(), true)); continue; }
                    if (!engine)
                    {
                        // Game scripts get only their public fields copied here; Unity's
                        // Instantiate also copies private fields marked SerializeField and nested
                        // Serializable classes.
                        if (!f.IsPublic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!Copyable(f.FieldType, v, map, out v)) continue;
                    }
                    else if (v is Object o && map.TryGetValue(o, out var m)) v = m;
                    f.SetValue(to, v);
                }
            }
            to.AfterClone();
        }

        static bool Plain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) ||
                                     (t.IsValueType && t.Assembly == typeof(Object).Assembly) || typeof(Object).IsAssignableFrom(t);

        static object Remap(object v, Dictionary<Object, Object> map) => v is Object o && map.TryGetValue(o, out var m) ? m : v;

        static bool Copyable(Type type, object v, Dictionary<Object, Object> map, out object result)
        {
            result = v;
            if (Plain(type)) { result = Remap(v, map); return true; }
            if (v == null) return false;
            if (type.IsArray && Plain(type.GetElementType()))
            {
                var a = (Array)((Array)v).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                result = a;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Plain(type.GetGenericArguments()[0]))
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) l.Add(Remap(e, map));
                result = l;
                return true;
            }
            return false;
        }
    }
}
