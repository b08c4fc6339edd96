// Stand-in for UnityEngine.SceneManagement: a scene is a builder the host registered with Engine.RegisterScene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.QueueScene(sceneName);
    }
}
