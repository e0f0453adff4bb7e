// Stand-in for the Unity engine: SceneManager and Scene. A scene is what the host's builder
// (Engine.registerScene) creates; the load happens at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string sceneName;
        readonly int index;

        internal Scene(string name, int buildIndex) { sceneName = name; index = buildIndex; }

        public string name { get { return sceneName ?? ""; } }
        public int buildIndex { get { return index; } }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.requestScene(sceneName); }

        public static void LoadScene(int sceneBuildIndex) { Engine.requestScene(Engine.sceneNameAt(sceneBuildIndex) ?? ""); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.requestScene(sceneName); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.requestScene(Engine.sceneNameAt(sceneBuildIndex) ?? ""); }

        public static Scene GetActiveScene() { return new Scene(Engine.activeSceneName, Engine.activeSceneIndex); }
    }
}
