// Stand-in for Unity's engine: the scenes in build order, which the host registers and builds in code.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static Scene active;

        /// <summary>Stand-in extra: the host adds each scene, in build order, with the code that builds it.</summary>
        public static void AddScene(string name, Action build)
        {
            scenes.RemoveAll(s => s.name == name);
            scenes.Add((name, build));
        }

        public static int sceneCountInBuildSettings { get { return scenes.Count; } }

        /// <summary>
        /// Before the first load, the active scene is a default Scene whose name is null, which
        /// RequestScene relies on to load that first scene at once. In Unity a scene is always
        /// active while the player runs.
        /// </summary>
        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { PlayerLoop.RequestScene(Find(sceneName).name); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            string name = Find(sceneName).name;
            PlayerLoop.RequestScene(name, op);
            return op;
        }

        static (string name, Action build) Find(string sceneName)
        {
            int i = scenes.FindIndex(s => s.name == sceneName);
            if (i < 0)
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            return scenes[i];
        }

        internal static void Build(string sceneName)
        {
            int i = scenes.FindIndex(s => s.name == sceneName);
            active = new Scene { name = sceneName };
            PlayerLoop.BeginBuild();
            try
            {
                scenes[i].build();
            }
            finally
            {
                PlayerLoop.EndBuild();
            }
        }

        internal static void Reset() { active = default(Scene); }
    }
}
