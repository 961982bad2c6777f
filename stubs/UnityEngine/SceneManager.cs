// Part of the stand-in for the Unity engine: UnityEngine.SceneManagement (a scene is built from its script list).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // At the end of the frame: the scene's objects go (not the kept ones) and the named scene is built.
        public static void LoadScene(string sceneName) => Player.pendingScene = sceneName;
    }
}
