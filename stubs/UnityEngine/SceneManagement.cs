// Stand-in for UnityEngine.SceneManagement: a scene is a builder the host registered with Engine.RegisterScene.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            Engine.QueueScene(sceneName, mode == LoadSceneMode.Single);
    }
}
