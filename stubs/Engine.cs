// Stand-in for the Unity player loop: messages, Invoke, coroutines, scene loads, destruction, and the small
// static services the scripts use (Time, Debug, Application, PlayerPrefs, GUIUtility, Random, Camera).
// Engine.RunFrame is what a host calls to run one frame; it is not a Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Frames run only when the host calls RunFrame with a fixed length, unlike Unity's self-driven
    /// loop. Within a frame, pending loads, Start, Update, due Invokes, coroutines, LateUpdate,
    /// graphic rebuilds and queued destruction run in that order.
    /// </summary>
    public static class Engine
    {
        public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string ScenesFolder = Path.Combine(AppContext.BaseDirectory, "Scenes");

        internal static readonly List<GameObject> s_roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> s_invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Object> s_toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int s_pendingScene = -1, s_activeScene;

        /// <summary>Runs one frame of the given length, in Unity's order.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            if (s_pendingScene >= 0) LoadScene();
            foreach (var b in Live())
                if (!b.m_started) { b.m_started = true; Send(b, "Start"); }
            EventSystem.BeforeUpdate();
            foreach (var b in Live()) Send(b, "Update");
            foreach (var call in s_invokes.Where(i => i.time <= Time.time).ToArray())
            {
                s_invokes.Remove(call);
                if (call.target.IsAlive) Send(call.target, call.method);
            }
            foreach (var c in s_coroutines.ToArray()) c.Tick();
            foreach (var b in Live()) Send(b, "LateUpdate");
            foreach (var g in Live().OfType<UI.Graphic>().Where(g => g.m_dirty)) g.Rebuild();
            while (s_toDestroy.Count > 0)
            {
                var o = s_toDestroy[0];
                s_toDestroy.RemoveAt(0);
                DestroyNow(o);
            }
            s_behaviours.RemoveAll(b => !b.IsAlive);
            s_coroutines.RemoveAll(c => c.m_done);
            Input.s_upThisFrame = false;
        }

        /// <summary>Destroys every object, scene-surviving ones too, and sets the clock back: a fresh start.</summary>
        public static void Reset()
        {
            foreach (var root in s_roots.ToArray()) DestroyNow(root);
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_toDestroy.Clear();
            s_pendingScene = -1;
            s_activeScene = 0;
            Time.time = 0;
            Application.QuitRequested = false;
            EventSystem.s_over = EventSystem.s_pressed = null;
        }

        /// <summary>Every object of the scene and of DontDestroyOnLoad, parents before children.</summary>
        public static IEnumerable<GameObject> SceneObjects => All(s_roots.ToArray());

        static MonoBehaviour[] Live() => s_behaviours.Where(b => b.IsAlive && b.m_enabled).ToArray();

        internal static IEnumerable<GameObject> All(IEnumerable<GameObject> roots)
        {
            foreach (var go in roots)
            {
                yield return go;
                foreach (var child in All(go.transform.m_children.Select(t => t.gameObject).ToArray()))
                    yield return child;
            }
        }

        static void LoadScene()
        {
            int index = s_pendingScene;
            s_pendingScene = -1;
            foreach (var root in s_roots.Where(r => !r.m_dontDestroy).ToArray()) DestroyNow(root);
            s_activeScene = index;
            Layout.BuildScene(Path.Combine(ScenesFolder, index + ".json"));
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (!s_methods.TryGetValue((type, name), out var method))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                s_methods[(type, name)] = method;
            }
            return method;
        }

        // Calls a no-argument method by name, private ones too; an exception is logged, as Unity does.
        internal static void Send(Object target, string name)
        {
            try { FindMethod(target.GetType(), name)?.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (b.m_gameObject.m_asset || !b.IsAlive) return;
            if (!b.m_awoken) { b.m_awoken = true; Send(b, "Awake"); }
            if (!b.m_enabled && b.gameObject.activeInHierarchy) { b.m_enabled = true; Send(b, "OnEnable"); }
        }

        static void Sleep(MonoBehaviour b)
        {
            if (!b.m_enabled) return;
            b.m_enabled = false;
            foreach (var c in s_coroutines.Where(c => c.m_owner == b)) c.m_done = true;
            Send(b, "OnDisable");
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy || go.m_asset) return;
            foreach (var b in go.m_components.OfType<MonoBehaviour>().ToArray()) Wake(b);
            foreach (var child in go.transform.m_children.ToArray()) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var b in go.m_components.OfType<MonoBehaviour>().ToArray()) Sleep(b);
            foreach (var child in go.transform.m_children.ToArray())
                if (child.gameObject.m_active) Deactivate(child.gameObject);
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !s_toDestroy.Contains(obj)) s_toDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                Deactivate(go);
                MarkDestroyed(go);
                if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
                s_roots.Remove(go);
            }
            else if (obj is MonoBehaviour b)
            {
                Sleep(b);
                if (b.m_awoken) Send(b, "OnDestroy");
                b.m_gameObject.m_components.Remove(b);
            }
            obj.m_destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (var b in go.m_components.OfType<MonoBehaviour>().ToArray())
                if (b.m_awoken) Send(b, "OnDestroy");
            foreach (var child in go.transform.m_children.ToArray()) MarkDestroyed(child.gameObject);
            go.m_destroyed = true;
        }

        /// <summary>Copies a hierarchy without messages; fields that point inside it point at the copies.</summary>
        internal static GameObject Copy(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(original, parent, map);
            foreach (var pair in map)
                if (pair.Key is Component src && !(src is Transform))
                    CopyFields(src, (Component)pair.Value, map);
            return copy;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            // Only the active flag, position, scale, angle and rect size carry over, while Unity's
            // Instantiate copies every serialized value of the object and its transform.
            var go = new GameObject(src.name) { m_active = src.m_active };
            if (src.transform is RectTransform rect)
            {
                go.EnsureRect();
                ((RectTransform)go.transform).m_size = rect.m_size;
            }
            go.transform.SetParent(parent, false);
            go.transform.m_localPosition = src.transform.m_localPosition;
            go.transform.m_localScale = src.transform.m_localScale;
            go.transform.m_angle = src.transform.m_angle;
            map[src] = go;
            map[src.transform] = go.transform;
            go.m_asset = true;  // no messages while the copy is incomplete
            foreach (var c in src.m_components.Skip(1)) map[c] = go.AddComponent(c.GetType());
            go.m_asset = false;
            foreach (var child in src.transform.m_children) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = src.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(flags))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
                        f.SetValue(dst, Remap(f.GetValue(src), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case Array array:
                    var result = (Array)array.Clone();
                    for (int i = 0; i < result.Length; i++) result.SetValue(Remap(result.GetValue(i), map), i);
                    return result;
                case Events.UnityEvent e:
                    var ev = (Events.UnityEvent)Activator.CreateInstance(e.GetType());
                    foreach (var (target, method) in e.m_persistent) ev.m_persistent.Add(((Object)Remap(target, map), method));
                    return ev;
                // Values that are not Unity objects, arrays or UnityEvents, such as lists or
                // serializable class instances, are shared with the copy, whereas Unity's
                // Instantiate gives the copy its own.
                default:
                    return value;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) => m_seconds = seconds;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) => m_predicate = predicate;
        public override bool keepWaiting => !m_predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        float m_resumeAt;
        int m_readyFrame;
        Coroutine m_waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_root = routine;
            m_stack.Push(routine);
        }

        internal void Tick()
        {
            if (!m_owner.IsAlive) m_done = true;
            if (m_done || Time.frameCount < m_readyFrame || Time.time < m_resumeAt || (m_waitFor != null && !m_waitFor.m_done)) return;
            Step();
        }

        // Runs the routine up to its next yield; a nested IEnumerator runs at once, as in Unity.
        internal void Step()
        {
            m_waitFor = null;
            m_resumeAt = 0;
            m_readyFrame = Time.frameCount + 1;
            while (!m_done)
            {
                var top = m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); m_done = true; return; }
                if (m_done) return;
                if (!more)
                {
                    m_stack.Pop();
                    m_done = m_stack.Count == 0;
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds wait: m_resumeAt = Time.time + wait.m_seconds; return;
                    case Coroutine other: m_waitFor = other; return;
                    case IEnumerator nested: m_stack.Push(nested); continue;
                    default: return;
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        /// <summary>Set by Quit; the host reads it and ends.</summary>
        public static bool QuitRequested { get; internal set; }
        /// <summary>
        /// Only sets the flag, and the current frame and script keep running, unlike a player
        /// build, where Unity quits the application.
        /// </summary>
        public static void Quit() => QuitRequested = true;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary for the life of the process, unlike Unity, which
        /// keeps them between runs.
        /// </summary>
        static readonly Dictionary<string, int> s_ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue) => s_ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => s_ints[key] = value;
    }

    public static class GUIUtility
    {
        /// <summary>
        /// A plain string here, not the system clipboard that Unity reads and writes.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class Random
    {
        static System.Random s_random = new System.Random();
        public static void InitState(int seed) => s_random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : s_random.Next(minInclusive, maxExclusive);
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Takes the first active camera found parents-first in the hierarchy; Unity takes the
        /// first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.All(Engine.s_roots.ToArray()).Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        // Screen points map 1:1 onto the world around the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + position;
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Always returns true and subtracts only the rect's position, ignoring its rotation and
        /// scale; Unity maps into the rect's local space and can return false.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
            localPoint = world - rect.position;
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Takes effect at the next frame, as in Unity.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.s_pendingScene = sceneBuildIndex;
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.s_activeScene };
    }
}
