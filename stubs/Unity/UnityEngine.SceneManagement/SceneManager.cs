// Stand-in for the Unity engine: UnityEngine.SceneManagement.SceneManager. As in Unity a load happens on the next
// frame: the request is stored here and the frame loop (a later issue) builds the scene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The load asked for and not yet carried out, or null.
        internal static string pendingScene { get; private set; }
        internal static LoadSceneMode pendingMode { get; private set; }
        internal static AsyncOperation pendingOperation { get; private set; }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            pendingScene = sceneName;
            pendingMode = mode;
            pendingOperation = new AsyncOperation();
            return pendingOperation;
        }

        // Takes the stored request, for the frame loop to carry out.
        internal static bool TakePendingLoad(out string sceneName, out LoadSceneMode mode, out AsyncOperation operation)
        {
            sceneName = pendingScene;
            mode = pendingMode;
            operation = pendingOperation;
            pendingScene = null;
            pendingOperation = null;
            return sceneName != null;
        }
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }
}
