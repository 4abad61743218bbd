// Stand-in for the Unity engine's UnityEngine.SceneManagement: scenes are built by builders that the host
// registers (UnityStandIn.Engine.RegisterScene); loading one destroys all that is not DontDestroyOnLoad.
using UnityEngine.Events;
using UnityStandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly int handle;
        internal Scene(int handle, string name, int buildIndex) { this.handle = handle; this.name = name; this.buildIndex = buildIndex; }

        public string name { get; }
        public int buildIndex { get; }

        // The scene's live root objects (those marked DontDestroyOnLoad aside).
        public GameObject[] GetRootGameObjects() => Engine.Roots(handle);
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        internal static void RaiseLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        internal static void RaiseUnloaded(Scene scene) => sceneUnloaded?.Invoke(scene);

        public static Scene GetActiveScene() => Engine.activeScene;

        // The scene loads at the start of the next frame, as in Unity.
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex, null);
        public static void LoadScene(string sceneName) => Engine.RequestScene(0, sceneName);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex, null);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.RequestScene(0, sceneName);
    }
}
