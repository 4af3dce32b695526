// Stand-in of the Unity engine (see README.md, "The stand-ins"): scene loading. Loading makes that scene the
// active one and, at the end of the frame, removes every object not kept with DontDestroyOnLoad. Scenes are
// assets, not code: nothing builds the new one.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    public static class SceneManager
    {
        internal static string[] buildScenes = Array.Empty<string>();
        internal static Scene active;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            int index = Array.IndexOf(buildScenes, sceneName);
            if (index < 0) { Debug.LogError($"Scene '{sceneName}' is not in the build settings."); return; }
            World.pendingScene = (sceneName, index);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= buildScenes.Length) { Debug.LogError($"Scene with build index {sceneBuildIndex} is not in the build settings."); return; }
            World.pendingScene = (buildScenes[sceneBuildIndex], sceneBuildIndex);
        }
    }
}
