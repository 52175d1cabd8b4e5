// Stand-in for the Unity engine's GameObject, Component and Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true, keep, asset;

        public string tag = "Untagged";
        public Transform transform => comps[0] as Transform;
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !asset && (transform.parent is not { } p || p.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            asset = EngineHost.makingAsset;
            // Every object gets a RectTransform here, where Unity gives a plain Transform unless
            // the object is made for UI.
            Attach(new RectTransform());
            if (!asset) EngineHost.objects.Add(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            comps.Add(c);
        }

        public void SetActive(bool value)
        {
            if (value == active) return;
            active = value;
            Refresh();
        }

        internal void Refresh()
        {
            foreach (var b in GetComponentsInChildren<Behaviour>(true)) b.Refresh();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            (c as Behaviour)?.Refresh();
            return c;
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        // As in Unity, inactive objects are skipped unless includeInactive is set.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            list.AddRange(g.comps.OfType<T>());
            foreach (Transform t in g.transform) Collect(t.gameObject, list, includeInactive);
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            EngineHost.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        public static GameObject Find(string path)
        {
            var parts = path.TrimStart('/').Split('/');
            foreach (var g in EngineHost.objects.ToArray())
            {
                if (g.name != parts[0] || path.Contains('/') && g.transform.parent || !g.activeInHierarchy) continue;
                var t = g.transform;
                for (int i = 1; t && i < parts.Length; i++) t = t.Find(parts[i]);
                if (t && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition, localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform ? parentTransform.root : this;
        public int childCount => children.Count;
        public Vector3 position
        {
            // This only adds local offsets up the chain, ignoring the parents' scale, unlike
            // Unity, which applies parent rotation and scale to the world position.
            get => parentTransform ? parentTransform.position + localPosition : localPosition;
            set => localPosition = parentTransform ? value - parentTransform.position : value;
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var world = position;
            Link(p);
            if (worldPositionStays) position = world;
            gameObject.Refresh();
        }

        internal void Link(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
        }

        public Transform GetChild(int index) => children[index];

        public void SetSiblingIndex(int index)
        {
            // Root objects keep their order here, while Unity reorders them among the scene's root
            // objects.
            if (!parentTransform) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(Math.Min(index, parentTransform.children.Count), this);
        }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var n in path.Split('/')) t = t?.children.FirstOrDefault(k => k.name == n);
            return t;
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta, offsetMin, offsetMax, anchoredPosition;
    }
}
