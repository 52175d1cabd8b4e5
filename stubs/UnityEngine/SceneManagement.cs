// Stand-in for the Unity engine's SceneManager: scenes are built by code the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) => this.name = name;
        public string name { get; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string active = "", pending;

        // LoadScene(name) runs the build at the start of the next frame; Awake and OnEnable of its objects follow it.
        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void LoadScene(string sceneName) => pending = sceneName;
        public static Scene GetActiveScene() => new Scene(active);

        internal static void Reset()
        {
            active = "";
            pending = null;
        }

        internal static void LoadPending()
        {
            string name = pending;
            pending = null;
            if (name == null) return;
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded");
                return;
            }
            foreach (var g in EngineHost.RootObjects)
                if (!g.keep) Object.Kill(g);
            active = name;
            EngineHost.defer++;
            try
            {
                build();
            }
            finally
            {
                EngineHost.EndDefer();
            }
        }
    }
}
