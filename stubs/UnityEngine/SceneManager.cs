// Part of the stand-in for the Unity engine: UnityEngine.SceneManagement (a scene is built from its script list).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // At the end of the frame: the scene's objects go (not the kept ones) and the named scene is built.
        public static void LoadScene(string sceneName) => Player.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Player.activeScene };
    }
}
