// Stand-in for Unity's UnityEngine.SceneManagement (engine not rebuilt): scenes are the builders registered with
// EngineLoop.RegisterScene; LoadScene runs at once outside a frame, else at the end of the current frame.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public partial struct Scene
    {
        readonly string m_name;
        readonly int m_index;
        internal Scene(string name, int index) { m_name = name; m_index = index + 1; }
        public string name => m_name;
        public int buildIndex => m_index - 1;
        /// <summary>
        /// In this stub isLoaded is simply the same test as IsValid, so any named Scene counts as
        /// loaded, whereas in Unity a valid scene that is still loading reports false until its
        /// load finishes.
        /// </summary>
        public bool isLoaded => m_name != null;
        public bool IsValid() => m_name != null;
    }

    public partial class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => EngineLoop.s_active;
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineLoop.QueueLoad(sceneName, mode, false);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(EngineLoop.SceneName(sceneBuildIndex));
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => EngineLoop.QueueLoad(sceneName, mode, true);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(EngineLoop.SceneName(sceneBuildIndex));

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            if (sceneLoaded == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
                try { h(scene, mode); } catch (Exception e) { Debug.LogException(e); }
        }
        internal static void ClearHandlers() => sceneLoaded = null;
    }
}
