// Stand-in for UnityEngine.SceneManagement: loading a scene runs the builder the start program
// registered under its name (Engine.RegisterScene), after the old scene's objects are destroyed.
using System;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get { return name != null; } }
        public bool IsValid() { return !string.IsNullOrEmpty(name); }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseLoaded()
        {
            Action<Scene, LoadSceneMode> h = sceneLoaded;
            if (h != null) h(GetActiveScene(), LoadSceneMode.Single);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.ActiveSceneName, buildIndex = Engine.ActiveSceneIndex };
        }

        public static int sceneCountInBuildSettings { get { return Engine.SceneOrder.Count; } }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        /// <summary>
        /// The mode argument is ignored, so Additive also replaces the open scene, unlike Unity,
        /// where an additive load keeps the scenes already loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestScene(sceneName, null); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(Engine.SceneOrder[sceneBuildIndex]); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.RequestScene(sceneName, op);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(Engine.SceneOrder[sceneBuildIndex]); }
    }
}
