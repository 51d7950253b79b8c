// Stand-in for UnityEngine.SceneManagement: loading the scene NAME gives one placeholder object
// carrying the component class of that same name; unloading destroys the scene's root objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        public string name { get; internal set; }
        public bool isLoaded { get { var h = handle; return h != 0 && SceneManager.loaded.Any(s => s.handle == h); } }
        public bool IsValid() { return handle != 0; }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object o) { return o is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        internal static readonly List<Scene> loaded = new List<Scene>();
        static Scene active;
        static int nextHandle = 1;
        internal static Scene DontDestroyOnLoadScene = new Scene { handle = -1, name = "DontDestroyOnLoad" };

        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>The scene that new objects go into: the active one.</summary>
        internal static Scene LoadingScene { get { return active; } }

        public static Scene GetActiveScene() { return active; }
        public static Scene GetSceneByName(string name) { return loaded.FirstOrDefault(s => s.name == name); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var previous = active;
            active = scene;
            activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // The load finishes within this call, while Unity completes a LoadScene in the next
            // frame.
            if (mode == LoadSceneMode.Single)
                foreach (var s in loaded.ToArray()) Unload(s);
            var scene = new Scene { handle = nextHandle++, name = sceneName };
            loaded.Add(scene);
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(sceneName, false)).FirstOrDefault(t => t != null && typeof(Component).IsAssignableFrom(t));
            var previous = active;
            // Setting active directly raises no activeSceneChanged, while Unity raises it when a
            // Single load replaces the active scene.
            active = scene;
            if (type != null) Placeholder.Create(type, sceneName, null, false);
            active = mode == LoadSceneMode.Single || !previous.IsValid() ? scene : previous;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            LoadScene(sceneName, mode);
            // Already done on return, unlike Unity, where the operation completes over later
            // frames.
            return new AsyncOperation { isDone = true };
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var scene = GetSceneByName(sceneName);
            if (scene.IsValid()) Unload(scene);
            return new AsyncOperation { isDone = true };
        }

        static void Unload(Scene scene)
        {
            foreach (var go in Host.LiveObjects().Where(g => g.scene == scene && g.transform.parent == null))
                Object.Destroy(go);
            loaded.Remove(scene);
        }

        internal static void Reset()
        {
            loaded.Clear();
            active = default(Scene);
            activeSceneChanged = null;
        }
    }
}
