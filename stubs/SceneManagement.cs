// Stand-in for Unity's scene management (UnityEngine.SceneManagement). Scene files are not read:
// the host registers the build's scenes in order, each a name and the code that builds its objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public record struct Scene(string name, int buildIndex);

    public static class SceneManager
    {
        static readonly List<(Scene scene, Action build)> scenes = new List<(Scene, Action)>();
        static Scene active;
        static int? pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // The host's call: registers the build's next scene.
        public static void AddScene(string name, Action build)
        {
            scenes.Add((new Scene(name, scenes.Count), build));
        }

        public static Scene GetActiveScene() => active;

        public static Scene GetSceneAt(int index) => active; // one scene is loaded at a time

        public static void LoadScene(string sceneName) => Load(scenes.FindIndex(s => s.scene.name == sceneName));

        public static void LoadSceneAsync(int sceneBuildIndex) => pending = sceneBuildIndex;

        internal static void LoadPending()
        {
            if (pending is int index)
            {
                pending = null;
                Load(index);
            }
        }

        // Destroys what DontDestroyOnLoad does not keep, builds the scene, then wakes its components
        // in the order they were added, as the engine does once their fields are read.
        static void Load(int index)
        {
            foreach (var gameObject in GameObject.scene.Where(g => !g.kept).ToList())
                Object.Destroy(gameObject);
            var added = GameObject.sleeping = new List<Component>();
            scenes[index].build();
            GameObject.sleeping = null;
            foreach (var component in added)
                GameObject.Call(component, "Awake");
            active = scenes[index].scene;
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
