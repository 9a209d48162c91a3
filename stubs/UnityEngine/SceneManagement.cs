// Stand-in for Unity's SceneManager. Scenes are names here: a Single load destroys every object not
// kept with DontDestroyOnLoad and makes the scene active; the host builds what a scene holds.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<string> loaded = new List<string> { "Main" };

        public static int sceneCount => loaded.Count;
        public static Scene GetActiveScene() => new Scene { name = loaded[0] };

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject g in Host.objects.ToArray())
                    if (g.transform.parent == null && !g.keepOnLoad) Object.Destroy(g);
                loaded.Clear();
            }
            loaded.Add(sceneName);
        }

        /// <summary>Null when no scene of that name is loaded.</summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName) =>
            loaded.Remove(sceneName) ? new AsyncOperation() : null;

        internal static void Reset()
        {
            loaded.Clear();
            loaded.Add("Main");
        }
    }
}
