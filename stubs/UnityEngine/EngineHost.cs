// Stand-in for the Unity player's frame loop (driven by the host) and for the engine's Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Behaviour> awakeLater = new List<Behaviour>();
        internal static readonly List<Object> destroyLater = new List<Object>();
        internal static int defer;
        internal static bool makingAsset;

        public static string PersistentDataPath { get; set; } =
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "persistent");
        public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool HasQuit { get; private set; }
        public static IEnumerable<GameObject> RootObjects => objects.Where(g => !g.transform.parent).ToArray();

        internal static IEnumerable<T> All<T>() => objects.ToArray().SelectMany(g => g.comps.ToArray()).OfType<T>();

        internal static void EndDefer()
        {
            if (--defer > 0) return;
            var list = awakeLater.ToArray();
            awakeLater.Clear();
            foreach (var b in list) b.Refresh();
        }

        internal static GameObject MakeAsset(Func<GameObject> build)
        {
            bool was = makingAsset;
            makingAsset = true;
            try
            {
                return build();
            }
            finally
            {
                makingAsset = was;
            }
        }

        public static void Frame()
        {
            var running = coroutines.ToArray();
            // Each frame advances the clock by a fixed 1/60 s here, while Unity's deltaTime is the
            // real time the last frame took.
            Time.deltaTime = 1 / 60f;
            Time.time += Time.deltaTime;
            SceneManager.LoadPending();
            var all = All<Behaviour>().ToArray();
            foreach (var b in all)
            {
                if (!b.live || b.started) continue;
                b.started = true;
                b.Call("Start");
            }
            foreach (var b in all)
                if (b.live && b.started) b.Call("Update");
            foreach (var c in running)
                if (!c.Step()) coroutines.Remove(c);
            var doomed = destroyLater.ToArray();
            destroyLater.Clear();
            foreach (var o in doomed) Object.Kill(o);
            Input.pressed.Clear();
            Thread.Sleep(1);
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        public static void PressKey(KeyCode key) => Input.pressed.Add(key);

        public static void Quit()
        {
            foreach (var b in All<Behaviour>().ToArray())
                if (b.awoken) b.Call("OnApplicationQuit");
            HasQuit = true;
        }

        // Destroys every object as unloading does (OnDisable, OnDestroy); keeps the scene and prefab registrations.
        public static void Reset()
        {
            while (objects.Count > 0)
            {
                var g = objects[0].transform.root.gameObject;
                Object.Kill(g);
                objects.Remove(g);
            }
            coroutines.Clear();
            awakeLater.Clear();
            destroyLater.Clear();
            defer = 0;
            makingAsset = false;
            Time.time = Time.deltaTime = 0;
            Input.pressed.Clear();
            SceneManager.Reset();
            Resources.built.Clear();
            HasQuit = false;
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        internal static readonly Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();

        // The build runs once, on the first Load, with no lifecycle calls: its result is a prefab asset.
        public static void RegisterPrefab(string path, Func<GameObject> build) => prefabs[path] = build;

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            if (prefabs.TryGetValue(path, out var build) && type.IsAssignableFrom(typeof(GameObject)))
            {
                if (!built.TryGetValue(path, out var g)) built[path] = g = EngineHost.MakeAsset(build);
                return g;
            }
            // Only a .txt file gives a TextAsset here, while Unity also loads .json, .bytes and
            // other text files as TextAssets. A ScriptableObject is read from a .json file here
            // rather than from a built asset.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            Object o = null;
            // The png is only checked for existence and its pixels are never read, unlike Unity,
            // which loads the image.
            if (type.IsAssignableFrom(typeof(Sprite)) && File.Exists(file + ".png"))
                o = new Sprite();
            else if (type.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file + ".txt"))
                o = new TextAsset(File.ReadAllText(file + ".txt"));
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(file + ".json"))
                o = (Object)JsonSerializer.Deserialize(File.ReadAllText(file + ".json"), type, new JsonSerializerOptions { IncludeFields = true });
            if (o is not null) o.name = Path.GetFileName(path);
            return o;
        }
    }
}
