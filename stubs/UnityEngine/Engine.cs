// Stand-in for Unity's player loop: the frame the host drives, the scene objects, scene loading.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static string pendingScene;
        static AsyncOperation pendingOperation;

        // Parts that advance with the frame (animations).
        internal static event Action Tick;

        public static bool QuitRequested { get; internal set; }

        // Every exception a message or coroutine threw, as Unity logs them and goes on.
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Unregister(GameObject go) { objects.Remove(go); }

        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed).ToList(); }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        public static void RegisterScene(string name, Action builder) { sceneBuilders[name] = builder; }

        internal static void RequestScene(string name, AsyncOperation operation)
        {
            if (!sceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pendingScene = name;
            pendingOperation = operation;
        }

        // Loads a scene now: everything not kept with DontDestroyOnLoad goes, then the scene is built.
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList())
                go.DestroyNow();
            SceneManagement.SceneManager.active = new SceneManagement.Scene(name);
            sceneBuilders[name]();
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.Where(g => !g.destroyed && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed).ToList();
        }

        // One frame of deltaTime seconds, in Unity's order.
        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            if (pendingScene != null)
            {
                string scene = pendingScene;
                AsyncOperation op = pendingOperation;
                pendingScene = null;
                pendingOperation = null;
                LoadScene(scene);
                if (op != null) op.Complete();
            }
            StartPending();
            Each(b => Messages.Send(b, "Update"));
            if (Tick != null) Tick();
            Each(b => b.RunInvokes());
            Each(b => b.StepCoroutines(false));
            Each(b => Messages.Send(b, "LateUpdate"));
            Each(b => b.StepCoroutines(true));
            StartPending();
            foreach (KeyValuePair<Object, float> d in pendingDestroy.Where(d => d.Value <= Time.time).ToList())
            {
                pendingDestroy.Remove(d);
                Object.DestroyImmediate(d.Key);
            }
            Input.EndFrame();
        }

        // Start for the behaviours enabled since the last pass: before their first Update, and before
        // the player sees the frame they appeared in.
        static void StartPending()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                List<MonoBehaviour> toStart = Behaviours().Where(b => b.isActiveAndEnabled && !b.started).ToList();
                if (toStart.Count == 0) break;
                foreach (MonoBehaviour b in toStart)
                {
                    if (b.started || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    Messages.Send(b, "Start");
                }
            }
        }

        static void Each(Action<MonoBehaviour> action)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (!b.destroyed && b.started && b.isActiveAndEnabled) action(b);
        }

        internal static void Quit()
        {
            QuitRequested = true;
            Console.WriteLine("Application.Quit");
        }
    }
}
