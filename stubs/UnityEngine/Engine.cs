// Stand-in for the Unity engine's player loop: scenes, prefabs, the frame, messages, Invoke and
// coroutines, destroys, and the host's hooks (input, settings, output). It is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<Timer> invokes = new List<Timer>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;
        static string requestedScene;

        /// <summary>Every line the engine printed, for the host to read back.</summary>
        public static readonly List<string> Log = new List<string>();
        public static TextWriter Out = Console.Out;
        public static string SceneName { get; private set; }
        public static int Frame { get; private set; }
        internal static int levelLoadFrame;
        internal static bool BuildingPrefab;

        // Project settings.
        public static readonly Dictionary<string, int> Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
        };
        public static readonly Dictionary<string, KeyCode[]> Buttons = new Dictionary<string, KeyCode[]>();

        // Hooks of the other parts of the engine, set by their module initializers.
        internal static Action PhysicsStep;
        internal static Action TweenStep;
        internal static Action RenderStep;
        internal static Action SceneCleared;

        public static void Print(string line)
        {
            Log.Add(line);
            Out?.WriteLine(line);
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Builds a prefab: an object kept out of the scene that runs nothing, kept under Resources' path.</summary>
        public static GameObject Prefab(string path, Func<GameObject> build)
        {
            bool was = BuildingPrefab;
            BuildingPrefab = true;
            try
            {
                var go = build();
                if (path != null)
                {
                    resources[path] = go;
                }
                return go;
            }
            finally
            {
                BuildingPrefab = was;
            }
        }

        /// <summary>Clears the whole engine: scenes, objects, resources, settings, input and time.</summary>
        public static void Reset()
        {
            // The old scene's objects count as destroyed (Unity's null), as after a scene load.
            foreach (var go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            pendingDestroys.Clear();
            invokes.Clear();
            coroutines.Clear();
            scenes.Clear();
            resources.Clear();
            Buttons.Clear();
            Log.Clear();
            Input.Clear();
            Random.InitState(0);
            Frame = 0;
            levelLoadFrame = 0;
            requestedScene = null;
            SceneName = null;
            SceneCleared?.Invoke();
        }

        /// <summary>Loads a scene at once, as the player does at start.</summary>
        public static void LoadScene(string name)
        {
            requestedScene = name;
            LoadRequested();
        }

        internal static void RequestScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            requestedScene = name;
        }

        static void LoadRequested()
        {
            var name = requestedScene;
            requestedScene = null;
            foreach (var go in objects.ToList())
            {
                Kill(go);
            }
            objects.Clear();
            invokes.Clear();
            coroutines.Clear();
            SceneCleared?.Invoke();
            SceneName = name;
            levelLoadFrame = Frame;
            Print("Scene loaded: " + name);
            loading = true;
            try
            {
                scenes[name]();
            }
            finally
            {
                loading = false;
            }
            foreach (var go in objects.ToList())
            {
                if (go.transform.parent == null)
                {
                    Wake(go);
                }
            }
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.deltaTime);
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>One frame, which is one fixed step.</summary>
        public static void Step()
        {
            Frame++;
            foreach (var b in Live())
            {
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            Broadcast("FixedUpdate");
            PhysicsStep?.Invoke();
            Broadcast("Update");
            RunTimers();
            TweenStep?.Invoke();
            Broadcast("LateUpdate");
            RenderStep?.Invoke();
            EndOfFrame();
            Input.EndFrame();
        }

        static IEnumerable<MonoBehaviour> Live() =>
            objects.ToList().SelectMany(go => go.components.OfType<MonoBehaviour>().ToList());

        static void Broadcast(string message)
        {
            foreach (var b in Live())
            {
                if (b.started && b.isActiveAndEnabled)
                {
                    Call(b, message);
                }
            }
        }

        static void RunTimers()
        {
            foreach (var t in invokes.ToList())
            {
                if (t.at <= Time.time + 1e-4f && invokes.Remove(t) && !t.owner.destroyed)
                {
                    Call(t.owner, t.method);
                }
            }
            foreach (var c in coroutines.ToList())
            {
                if (c.resumeAt <= Time.time + 1e-4f)
                {
                    Advance(c);
                }
            }
            Animator.StepAll();
        }

        internal static void Advance(Coroutine c)
        {
            if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
            {
                coroutines.Remove(c);
                return;
            }
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception ex)
            {
                LogException(ex);
                more = false;
            }
            if (!more)
            {
                coroutines.Remove(c);
                return;
            }
            // Only WaitForSeconds delays the routine by its length here. Any other yielded value,
            // including a nested IEnumerator or Coroutine, resumes after one frame. Unity instead
            // waits for a nested coroutine to finish.
            var w = c.routine.Current as WaitForSeconds;
            c.resumeAt = Time.time + (w != null ? w.seconds : Time.deltaTime);
        }

        static void EndOfFrame()
        {
            foreach (var o in pendingDestroys.ToList())
            {
                if (o.destroyAt <= Time.time + 1e-4f)
                {
                    pendingDestroys.Remove(o);
                    if (o is GameObject go)
                    {
                        Kill(go);
                    }
                    else if (o is Component c && !c.destroyed)
                    {
                        c.destroyed = true;
                        if (c.awoken)
                        {
                            Call(c, "OnDestroy");
                        }
                    }
                    else
                    {
                        o.destroyed = true;
                    }
                }
            }
            if (requestedScene != null)
            {
                LoadRequested();
            }
        }

        static void Kill(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (var child in go.transform.children.ToList())
            {
                Kill(child.gameObject);
            }
            bool active = go.activeInHierarchy;
            foreach (var c in go.components)
            {
                if (c is MonoBehaviour b && b.awoken && active && b.enabled)
                {
                    Call(b, "OnDisable");
                }
            }
            foreach (var c in go.components)
            {
                if (c.awoken)
                {
                    Call(c, "OnDestroy");
                }
                c.destroyed = true;
            }
            go.destroyed = true;
            go.transform.parent?.children.Remove(go.transform);
            objects.Remove(go);
        }

        internal static void Track(GameObject go)
        {
            if (!go.isPrefab)
            {
                objects.Add(go);
            }
        }

        /// <summary>Awake and OnEnable for the components of an active object and its active children.</summary>
        internal static void Wake(GameObject go)
        {
            if (loading || go.isPrefab || !go.activeInHierarchy)
            {
                return;
            }
            foreach (var c in go.components.ToList())
            {
                if (c.destroyed)
                {
                    continue;
                }
                if (!c.awoken)
                {
                    c.awoken = true;
                    Call(c, "Awake");
                    if (c is Behaviour b && b.enabled)
                    {
                        Call(c, "OnEnable");
                    }
                }
                else if (c is MonoBehaviour b && b.enabled)
                {
                    Call(c, "OnEnable");
                }
            }
            foreach (var child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    Wake(child.gameObject);
                }
            }
        }

        internal static void Sleep(GameObject go)
        {
            foreach (var c in go.components.ToList())
            {
                if (c is MonoBehaviour b && b.awoken && b.enabled)
                {
                    Call(b, "OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    Sleep(child.gameObject);
                }
            }
        }

        /// <summary>Sends a message to the enabled scripts of an active object.</summary>
        internal static void Send(GameObject go, string message, params object[] args)
        {
            if (go.destroyed || !go.activeInHierarchy)
            {
                return;
            }
            foreach (var c in go.components.ToList())
            {
                if (c is MonoBehaviour b && b.enabled && !b.destroyed)
                {
                    Call(b, message, args);
                }
            }
        }

        /// <summary>Calls a message on one component, found by name whatever its access.</summary>
        internal static void Call(Component c, string message, params object[] args)
        {
            var m = Find(c.GetType(), message);
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException ex)
            {
                LogException(ex.InnerException);
            }
        }

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found))
            {
                return found;
            }
            MethodInfo m = null;
            for (var t = type; t != null && m == null; t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            }
            methods[(type, name)] = m;
            return m;
        }

        internal static void LogException(Exception ex)
        {
            Print("Exception: " + ex.GetType().Name + ": " + ex.Message + " " + ex.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
        }

        /// <summary>Scene objects that are not destroyed, in creation order.</summary>
        public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed);

        /// <summary>The live, enabled components of type T on active scene objects.</summary>
        public static IEnumerable<T> All<T>() where T : Component =>
            objects.ToList().Where(o => !o.destroyed && o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<T>().ToList())
                .Where(c => !c.destroyed && (!(c is Behaviour b) || b.enabled));

        /// <summary>The first scene object of that name, active or not.</summary>
        public static GameObject Find(string name) => Objects.FirstOrDefault(o => o.name == name);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 seconds in this stub, so every frame is exactly one fixed step. In Unity,
        /// deltaTime is measured from the real frame and changes from frame to frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
        /// <summary>
        /// This is derived from the frame count, which Step raises before running scripts. The
        /// first frame's Start and Update therefore see 0.02 rather than 0, and time never moves
        /// between frames.
        /// </summary>
        public static float time => Engine.Frame * 0.02f;
        public static float timeSinceLevelLoad => (Engine.Frame - Engine.levelLoadFrame) * 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print(message?.ToString());
        public static void LogError(object message) => Engine.Print("Error: " + message);
    }

    public static class Application
    {
        /// <summary>
        /// Always true in this stub. In Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
    }

    public static class Resources
    {
        /// <summary>
        /// Loads only objects that Engine.Prefab registered under that exact path. Unity loads
        /// assets from the project's Resources folders.
        /// </summary>
        public static Object Load(string path) => Engine.resources.TryGetValue(path, out var o) ? o : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public struct LayerMask
    {
        /// <summary>-1 for an unknown name, as in Unity.</summary>
        public static int NameToLayer(string layerName) =>
            Engine.Layers.TryGetValue(layerName, out int layer) ? layer : -1;
    }

    public static class Screen
    {
        /// <summary>
        /// Plain writable fields that start at 1920 by 1080 and never follow a real window. In
        /// Unity these report the actual screen or window size.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Runs at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
    }
}
