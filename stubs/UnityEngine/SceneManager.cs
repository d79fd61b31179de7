// Stand-in for the engine's scene loading: scenes are builders that the host registers.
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
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string active = "";
        static readonly List<AsyncOperation> ops = new List<AsyncOperation>();

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static Scene GetActiveScene() => new Scene { name = active };
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!scenes.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            ops.Add(op);
            // A call made during a frame only records the scene name for Engine. Outside a frame
            // the scene is built before this returns, unlike Unity's loading over later frames.
            if (Engine.InFrame) Engine.sceneToLoad = sceneName;
            else LoadNow(sceneName);
            return op;
        }

        internal static void LoadNow(string name)
        {
            Engine.DestroyScene(false);
            active = name;
            int mark = Engine.pending.Count;
            Engine.building = true;
            try { scenes[name](); }
            finally { Engine.building = false; }
            foreach (var op in ops) op.isDone = true;
            ops.Clear();
            Engine.ActivatePending(mark);
        }
    }
}
