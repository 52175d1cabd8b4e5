// Stand-in for the Unity engine's Object: Instantiate, Destroy, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private string objName;
        internal bool destroyed;

        public virtual string name { get => objName; set => objName = value; }

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => !a || !b ? !a && !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && !this;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        public static void Destroy(Object obj) => EngineHost.destroyLater.Add(obj);
        public static void DestroyImmediate(Object obj) => Kill(obj);

        public static void DontDestroyOnLoad(Object obj) =>
            ((obj as Component)?.gameObject ?? (GameObject)obj).transform.root.gameObject.keep = true;

        public static T FindObjectOfType<T>() where T : Object =>
            EngineHost.All<T>().FirstOrDefault(c => (c as Component).gameObject.activeInHierarchy);

        internal static void Kill(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                var all = g.GetComponentsInChildren<Component>(true);
                foreach (var b in all.OfType<Behaviour>()) b.Die();
                g.transform.Link(null);
                foreach (var c in all)
                {
                    c.destroyed = c.gameObject.destroyed = true;
                    EngineHost.objects.Remove(c.gameObject);
                }
            }
            else if (obj is Component c)
            {
                (c as Behaviour)?.Die();
                c.gameObject.comps.Remove(c);
            }
            obj.destroyed = true;
        }

        static Object Clone(Object original, Transform parent)
        {
            var root = (original as Component)?.gameObject ?? (GameObject)original;
            var map = new Dictionary<object, object>();
            EngineHost.defer++;
            try
            {
                var copy = CloneTree(root, map);
                copy.name = root.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component c)
                        foreach (var f in SerializedFields(c.GetType()))
                            f.SetValue(pair.Value, Copy(f.GetValue(c), map));
                if (parent) copy.transform.SetParent(parent, false);
                foreach (var b in map.Values.OfType<Behaviour>()) b.Refresh();
            }
            finally { EngineHost.EndDefer(); }
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject g, Dictionary<object, object> map)
        {
            var n = new GameObject(g.name) { tag = g.tag };
            n.active = g.activeSelf;
            map[g] = n;
            map[g.transform] = n.transform;
            foreach (var c in g.comps.Skip(1))
            {
                var k = (Component)Activator.CreateInstance(c.GetType(), true);
                n.Attach(k);
                map[c] = k;
            }
            foreach (Transform t in g.transform) CloneTree(t.gameObject, map).transform.Link(n.transform);
            return n;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // The fields the engine serializes, so copies: public or [SerializeField], not delegates or dictionaries.
        static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != typeof(Object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !typeof(IDictionary).IsAssignableFrom(f.FieldType)));
            return fieldCache[type] = list.ToArray();
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case Object o:
                    return map.TryGetValue(o, out var n) ? n : o;
                case Events.UnityEventBase e:
                    // Listeners added from code are carried to the copy and re-pointed at the
                    // clone, whereas Unity's Instantiate copies only the persistent listeners set
                    // in the editor.
                    return e.Clone(d => Repoint(d, map));
                case Array a:
                    var na = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(Copy(x, map));
                    return nl;
                default:
                    // Other references, such as an instance of a [Serializable] class, end up
                    // shared by the original and the copy here, while Unity's Instantiate gives
                    // the copy its own instance.
                    return v;
            }
        }

        // A listener on an object of the tree, or a lambda capturing some, is re-pointed at the clone.
        static Delegate Repoint(Delegate d, Dictionary<object, object> map)
        {
            object t = d.Target;
            if (t == null) return d;
            if (map.TryGetValue(t, out var n)) return Delegate.CreateDelegate(d.GetType(), n, d.Method);
            if (!t.GetType().IsDefined(typeof(CompilerGeneratedAttribute))) return d;
            var fields = t.GetType().GetFields();
            if (!fields.Any(f => f.GetValue(t) is object x && map.ContainsKey(x))) return d;
            var c = RuntimeHelpers.GetUninitializedObject(t.GetType());
            foreach (var f in fields) f.SetValue(c, Copy(f.GetValue(t), map));
            return Delegate.CreateDelegate(d.GetType(), c, d.Method);
        }
    }

    public class ScriptableObject : Object
    {
    }
}
