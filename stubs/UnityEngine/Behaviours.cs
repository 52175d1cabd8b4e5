// Stand-in for the Unity engine's Behaviour and MonoBehaviour (lifecycle, coroutines) and small components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        internal bool awoken, started, live;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                m_Enabled = value;
                Refresh();
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;

        internal void Refresh()
        {
            if (destroyed) return;
            if (!awoken)
            {
                if (!gameObject.activeInHierarchy) return;
                if (EngineHost.defer > 0)
                {
                    EngineHost.awakeLater.Add(this);
                    return;
                }
                awoken = true;
                Call("Awake");
            }
            bool on = isActiveAndEnabled;
            if (on == live) return;
            live = on;
            if (!gameObject.activeInHierarchy) (this as MonoBehaviour)?.StopAllCoroutines();
            Call(on ? "OnEnable" : "OnDisable");
        }

        internal void Die()
        {
            if (live)
            {
                live = false;
                Call("OnDisable");
            }
            if (awoken) Call("OnDestroy");
            (this as MonoBehaviour)?.StopAllCoroutines();
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Lifecycle methods are found by name, private ones too, as the engine does.
        internal void Call(string name)
        {
            var type = GetType();
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var t = type; m == null && t != typeof(Behaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                methods[(type, name)] = m;
            }
            try
            {
                m?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            if (c.Step()) EngineHost.coroutines.Add(c);
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in EngineHost.coroutines)
                if (c.owner == this) c.done = true;
        }
    }

    // Each yield waits a frame.
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Step()
        {
            if (done || !owner) return false;
            try
            {
                // The yielded value is never read, so every yield resumes on the next frame,
                // unlike Unity, where yielding a WaitForSeconds or another Coroutine waits for
                // that time or that routine.
                if (routine.MoveNext()) return !done;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return !(done = true);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>
        /// This stub only logs the clip's name, while Unity plays the clip on this source.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => Debug.Log("Sound: " + (clip ? clip.name : "none"));
    }
}
