// Stand-in for UnityEngine.SceneManagement: no scene files; loading a scene by name destroys the objects not kept
// with DontDestroyOnLoad, makes that name the active scene and raises sceneLoaded, at the end of the frame as Unity does.
// The objects of the new scene are made by whoever plays the engine's part (the host or a test), e.g. in sceneLoaded.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "" };
        static string pending;
        static AsyncOperation pendingOp;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { pending = sceneName; pendingOp = null; }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            pending = sceneName;
            pendingOp = new AsyncOperation();
            return pendingOp;
        }

        internal static void FinishPendingLoad()
        {
            if (pending == null) return;
            string name = pending;
            AsyncOperation op = pendingOp;
            pending = null;
            pendingOp = null;
            foreach (GameObject go in Engine.AllObjects.Where(g => g.transform.parent == null && !g.keptOnLoad))
                Engine.DestroyNow(go);
            active = new Scene { name = name };
            if (op != null) op.isDone = true;
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            active = new Scene { name = "" };
            pending = null;
            pendingOp = null;
        }
    }
}
