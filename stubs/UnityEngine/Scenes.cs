// Stand-in for Unity's engine: scenes (builders the host registers by name) and AsyncOperation.
namespace UnityEngine
{
    /// <summary>
    /// AsyncOperation finishes only when Complete is called; both scene loads hand the name to
    /// Engine.RequestScene.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public float progress { get; private set; }
        public bool allowSceneActivation { get; set; }
        public int priority { get; set; }

        public AsyncOperation() { allowSceneActivation = true; }

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;

        internal Scene(string name) { sceneName = name; }

        public string name { get { return sceneName ?? ""; } }

        public bool IsValid() { return sceneName != null; }
    }

    public static class SceneManager
    {
        internal static Scene active;

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName, null); }

        /// <summary>
        /// The mode is ignored.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.RequestScene(sceneName, op);
            return op;
        }
    }
}
