// Stand-in for the part of the Unity engine that runs a game: scene loading, the lifecycle
// messages, fixed frames, coroutines, Instantiate and Destroy. Engine is what host/ drives; the
// rest (SceneManager, Time, Coroutine, WaitForSeconds, WaitUntil) is the engine's own API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<CoroutineState> coroutines = new List<CoroutineState>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static string pendingScene;
        private static bool building;
        private static int copying;

        public static string ActiveScene { get; private set; }

        /// <summary>
        /// Every object of the loaded scenes (prefabs left out), in the order made.
        /// </summary>
        public static IEnumerable<GameObject> Objects => objects.ToArray();

        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;

        /// <summary>
        /// Destroys every object, kept ones too, and forgets the pending work: a fresh start.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null)
                    DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            pendingScene = null;
        }

        /// <summary>
        /// Takes the object and its children out of the scene: never found, updated or awoken.
        /// </summary>
        public static GameObject MakePrefab(GameObject go)
        {
            foreach (GameObject child in go.transform.Subtree())
            {
                child.isPrefab = true;
                objects.Remove(child);
            }
            return go;
        }

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void LoadScene(string name) => pendingScene = name;

        /// <summary>
        /// Plays one frame of Time.deltaTime.
        /// </summary>
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            AudioSource.Step();
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.enabledState)
                        continue;
                    // Each component's Start runs just before its own first Update, in turn with
                    // the other components' Updates; Unity runs every pending Start of a frame
                    // before any Update of that frame.
                    if (!c.started)
                    {
                        c.started = true;
                        Call(c, "Start");
                    }
                    if (c.enabledState)
                        Call(c, "Update");
                }
            }
            StepCoroutines();
            DG.Tweening.DOTween.Step();
            Physics.StepTriggers();
            EndOfFrame();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--)
                Frame();
        }

        internal static void EndOfFrame()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
            if (pendingScene == null)
                return;
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.kept)
                    DestroyNow(go);
            ActiveScene = name;
            int first = objects.Count;
            building = true;
            try
            {
                scenes[name]();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.GetRange(first, objects.Count - first))
                foreach (Component c in go.components.ToArray())
                    Sync(c);
        }

        /// <summary>
        /// Brings a component's messages in line with its state: Awake once its object is active,
        /// OnEnable when it starts running, OnDisable when it stops.
        /// </summary>
        internal static void Sync(Component c)
        {
            GameObject go = c.gameObject;
            if (building || copying > 0 || go.isPrefab || c.destroyed)
                return;
            if (!c.awoken && go.activeInHierarchy)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            bool run = c.awoken && !c.destroyed && go.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
            if (run && !c.enabledState)
            {
                c.enabledState = true;
                Call(c, "OnEnable");
            }
            else if (!run && c.enabledState)
            {
                c.enabledState = false;
                Call(c, "OnDisable");
            }
        }

        internal static void Destroy(Object obj)
        {
            if (!(obj is null))
                destroyQueue.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (GameObject child in go.transform.Subtree())
                    foreach (Component c in child.components.ToArray())
                        DestroyComponent(c);
                foreach (GameObject child in go.transform.Subtree())
                {
                    child.destroyed = true;
                    objects.Remove(child);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.enabledState)
            {
                c.enabledState = false;
                Call(c, "OnDisable");
            }
            if (c.awoken)
                Call(c, "OnDestroy");
            c.destroyed = true;
        }

        /// <summary>
        /// Sends a message to every component of the object that has a method of that name.
        /// </summary>
        internal static void Send(GameObject go, string message, object arg)
        {
            foreach (Component c in go.components.ToArray())
                if (c.enabledState || !(c is Behaviour))
                    Call(c, message, arg);
        }

        private static void Call(Component c, string name, params object[] args)
        {
            Type type = c.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length == args.Length)
                            method = m;
                methods[(type, name)] = method;
            }
            try
            {
                method?.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        /// <summary>
        /// An exception in a script is logged, and the game goes on, as in the engine.
        /// </summary>
        public static void LogException(Exception e) => Debug.LogError(e);

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            copying++;
            GameObject copy;
            try
            {
                copy = CopyTree(source, map);
                if (parent != null)
                    copy.transform.SetParent(parent, false);
                foreach (var pair in map)
                    if (pair.Key is Component)
                        CopyFields(pair.Key, pair.Value, map);
            }
            finally
            {
                copying--;
            }
            foreach (GameObject go in copy.transform.Subtree())
                foreach (Component c in go.components.ToArray())
                    Sync(c);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name, whereas Unity appends "(Clone)" to the name of an
            // instantiated root object.
            var copy = new GameObject(source.name) { tag = source.tag };
            map[source] = copy;
            foreach (Component c in source.components)
            {
                Component cc = c is Transform ? copy.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (cc != copy.transform)
                    copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            if (!source.activeSelf)
                copy.SetActive(false);
            return copy;
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(Remap(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                        newList.Add(Remap(item, map));
                    return newList;
                case Events.UnityEvent e:
                    return e.Copy(o => Remap(o, map) as Object);
                default:
                    return value;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var state = new CoroutineState { owner = owner, routine = routine };
            try
            {
                // The coroutine runs to its first yield even when its owner is inactive; Unity
                // refuses to start one on an inactive object and logs an error.
                if (Advance(state))
                    coroutines.Add(state);
            }
            catch (Exception e)
            {
                LogException(e);
            }
            return new Coroutine();
        }

        private static void StepCoroutines()
        {
            foreach (CoroutineState state in coroutines.ToArray())
            {
                if (state.owner == null || !state.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(state);
                    continue;
                }
                if (!Ready(state.waiting))
                    continue;
                try
                {
                    if (!Advance(state))
                        coroutines.Remove(state);
                }
                catch (Exception e)
                {
                    coroutines.Remove(state);
                    LogException(e);
                }
            }
        }

        private static bool Ready(object waiting)
        {
            switch (waiting)
            {
                case WaitForSeconds w:
                    return Time.time >= w.until;
                case WaitUntil w:
                    return w.predicate();
                // Anything else, whether null, a Coroutine or another IEnumerator, resumes the
                // coroutine on the next frame here; Unity waits for a yielded Coroutine or
                // IEnumerator to end.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Runs the coroutine to its next wait; false once it has ended.
        /// </summary>
        private static bool Advance(CoroutineState state)
        {
            if (!state.routine.MoveNext())
                return false;
            state.waiting = state.routine.Current;
            if (state.waiting is WaitForSeconds w)
                w.until = Time.time + w.seconds;
            return true;
        }

        private class CoroutineState
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public object waiting;
        }
    }

    public class Coroutine
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        internal float until;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly a sixtieth of a second here, unlike Unity, where deltaTime is
        /// the real time the last frame took, scaled by timeScale.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float time { get; internal set; }
    }

    public struct Scene
    {
        public string name;
    }

    namespace SceneManagement
    {
        public static class SceneManager
        {
            /// <summary>
            /// Takes effect at the end of the frame.
            /// </summary>
            public static void LoadScene(string name) => Engine.LoadScene(name);

            public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
        }
    }
}
