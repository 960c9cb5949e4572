// Stand-in for the Unity engine: the object registry, messages, Awake/Start/Update/LateUpdate/OnGUI,
// coroutines, Invoke, Destroy, Instantiate's cloning and level loading, plus Time, Application,
// PlayerPrefs and Screen. Not Unity's code; written from what the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double wakeAt;
        internal int frame;
        internal bool endOfFrame;
    }

    public static class Time
    {
        internal const float frameTime = 0.02f;
        public static float timeScale = 1;
        /// <summary>
        /// Every frame lasts a fixed 0.02 s times timeScale, whereas Unity measures the real time
        /// between frames.
        /// </summary>
        public static float deltaTime { get { return frameTime * timeScale; } }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1424x1024, whereas Unity reports the actual window or screen.
        /// </summary>
        public static int width { get { return 1424; } }
        public static int height { get { return 1024; } }
    }

    public static class Application
    {
        public static string dataPath { get { return AppContext.BaseDirectory.Replace('\\', '/').TrimEnd('/') + "/Assets"; } }
        /// <summary>The scene ends at the end of this frame and the named one is built.</summary>
        public static void LoadLevel(string name) { Engine.pendingLevel = name; }
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        /// <summary>
        /// The values live in memory only and are lost when the program ends, unlike Unity, which
        /// saves them between runs.
        /// </summary>
        public static int GetInt(string key) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : 0; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static string GetString(string key, string def) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : def; }
    }

    internal static class Engine
    {
        internal class Timed { public MonoBehaviour owner; public string method; public double at; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timed> invokes = new List<Timed>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static double now;
        internal static int frame;
        internal static string pendingLevel;

        /// <summary>
        /// Errors and script exceptions are collected in Host.Errors for the host to print, not
        /// written to Unity's console.
        /// </summary>
        internal static void Log(object message) { Host.Errors.Add(message.ToString()); }

        internal static List<GameObject> SceneObjects()
        {
            return objects.FindAll(go => !go.destroyed && go.inScene && go.activeInHierarchy);
        }

        internal static List<GameObject> Tree(GameObject go)
        {
            List<GameObject> list = new List<GameObject> { go };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform t in list[i].transform.children) list.Add(t.gameObject);
            return list;
        }

        static bool Live(MonoBehaviour mb)
        {
            return !mb.destroyed && !mb.gameObject.destroyed && mb.gameObject.inScene && mb.gameObject.activeInHierarchy;
        }

        internal static void Wake(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.awoken || !Live(mb)) return;
            mb.awoken = true;
            Run(mb, "Awake");
        }

        internal static void AwakeTree(GameObject go)
        {
            foreach (GameObject g in Tree(go))
                foreach (Component c in g.components.ToArray()) Wake(c);
        }

        /// <summary>A method by name, public or not, taking one argument when one is given, else none.</summary>
        internal static MethodInfo Find(Type t, string name, bool withArg)
        {
            string key = t.FullName + "." + name + withArg;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            MethodInfo zero = null, one = null;
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (m.Name == name)
                {
                    int n = m.GetParameters().Length;
                    if (n == 0) zero = m;
                    else if (n == 1) one = m;
                }
            return methods[key] = withArg ? one ?? zero : zero;
        }

        internal static object Call(MonoBehaviour mb, MethodInfo m, object arg, bool hasArg)
        {
            object[] args = null;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                if (arg is IConvertible && !pt.IsInstanceOfType(arg) && pt.IsPrimitive) arg = Convert.ChangeType(arg, pt);
                args = new[] { arg };
            }
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Log(e.InnerException); return null; }
        }

        static void Run(MonoBehaviour mb, string name)
        {
            MethodInfo m = Find(mb.GetType(), name, false);
            if (m != null) Call(mb, m, null, false);
        }

        static bool Deliver(GameObject go, string method, object value, bool hasArg)
        {
            bool found = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                MethodInfo m = Find(mb.GetType(), method, hasArg);
                if (m == null) continue;
                found = true;
                IEnumerator e = Call(mb, m, value, hasArg) as IEnumerator;
                // A message handler that returns an IEnumerator is started as a coroutine on its
                // script.
                if (e != null) mb.StartCoroutine(e);
            }
            return found;
        }

        static void Missing(bool found, string method, SendMessageOptions options)
        {
            if (!found && options == SendMessageOptions.RequireReceiver) Log("SendMessage " + method + " has no receiver!");
        }

        internal static void Send(GameObject go, string method, object value, bool hasArg, SendMessageOptions options)
        {
            Missing(Deliver(go, method, value, hasArg), method, options);
        }

        /// <summary>To the object and the children whose own active flag is set, as Unity's per-object active had it.</summary>
        internal static void Broadcast(GameObject go, string method, object value, bool hasArg, SendMessageOptions options)
        {
            bool found = false;
            foreach (GameObject g in Tree(go))
                if (g == go || g.activeSelf) found |= Deliver(g, method, value, hasArg);
            Missing(found, method, options);
        }

        internal static void Upwards(GameObject go, string method, object value)
        {
            bool found = false;
            for (Transform t = go.transform; t != null; t = t.parent) found |= Deliver(t.gameObject, method, value, true);
            Missing(found, method, SendMessageOptions.RequireReceiver);
        }

        internal static void Step(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Log(e); more = false; }
            coroutines.Remove(co);
            if (!more) return;
            object y = co.routine.Current;
            co.frame = frame;
            co.wakeAt = y is WaitForSeconds ? now + ((WaitForSeconds)y).seconds : now;
            co.endOfFrame = y is WaitForEndOfFrame;
            coroutines.Add(co);
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!Live(co.owner)) coroutines.Remove(co);
                else if (co.endOfFrame == endOfFrame && (endOfFrame || co.frame < frame) && now >= co.wakeAt - 1e-4) Step(co);
            }
        }

        static List<MonoBehaviour> Scripts()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in SceneObjects())
                foreach (Component c in go.components)
                    if (c is MonoBehaviour) { Wake(c); list.Add((MonoBehaviour)c); }
            return list;
        }

        static void Each(string name, bool start)
        {
            foreach (MonoBehaviour mb in Scripts())
                if (mb.enabled && Live(mb) && mb.started != start)
                {
                    mb.started = true;
                    Run(mb, name);
                }
        }

        internal static void Frame()
        {
            Input.BeginFrame();
            Each("Start", true);
            Physics.Step();
            Each("Update", false);
            Physics.Move();
            Resume(false);
            foreach (Timed t in invokes.ToArray())
            {
                if (t.owner.destroyed || t.owner.gameObject.destroyed) invokes.Remove(t);
                else if (now >= t.at - 1e-4)
                {
                    invokes.Remove(t);
                    Run(t.owner, t.method);
                }
            }
            Each("LateUpdate", false);
            GUI.BeginFrame();
            foreach (MonoBehaviour mb in Scripts())
                if (mb.enabled && Live(mb) && mb.started)
                {
                    GUI.BeginCall();
                    Run(mb, "OnGUI");
                }
            Resume(true);
            DestroyQueued();
            now += Time.deltaTime;
            frame++;
            Input.EndFrame();
            if (pendingLevel != null) Load();
        }

        static void DestroyQueued()
        {
            foreach (Object o in destroyQueue.ToArray())
            {
                GameObject go = o as GameObject;
                Component c = o as Component;
                if (go)
                {
                    go.transform.SetParent(null);
                    foreach (GameObject g in Tree(go))
                    {
                        g.destroyed = true;
                        foreach (Component gc in g.components) gc.destroyed = true;
                    }
                }
                else if (c)
                {
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
                else if (!ReferenceEquals(o, null)) o.destroyed = true;
            }
            destroyQueue.Clear();
            objects.RemoveAll(g => g.destroyed);
        }

        /// <summary>Ends every object, coroutine and pending call, then builds the named scene.</summary>
        internal static void Load()
        {
            string name = pendingLevel;
            pendingLevel = null;
            if (!scenes.ContainsKey(name))
            {
                Log("Level '" + name + "' couldn't be loaded.");
                return;
            }
            // Every object is ended here. Unlike Unity, there is no exception for objects marked
            // DontDestroyOnLoad.
            Clear();
            Host.Loaded.Add(name);
            scenes[name]();
        }

        internal static void Clear()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
        }

        /// <summary>Copies a tree of objects with their components; references inside the tree point at the copies.</summary>
        internal static GameObject Clone(GameObject src, bool prefab)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject root = CloneObjects(src, null, map);
            root.isPrefab = prefab;
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                GameObject s = pair.Key as GameObject, d = pair.Value as GameObject;
                if (s == null) continue;
                foreach (Component c in s.components)
                    if (!(c is Transform))
                    {
                        Component n = (Component)Activator.CreateInstance(c.GetType());
                        n.gameObject = d;
                        d.components.Add(n);
                        map[c] = n;
                    }
            }
            Func<object, object> remap = null;
            remap = v =>
            {
                object r;
                if (v is Object && map.TryGetValue(v, out r)) return r;
                Array a = v as Array;
                if (a == null || !typeof(Object).IsAssignableFrom(a.GetType().GetElementType())) return v;
                Array b = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) b.SetValue(remap(a.GetValue(i)), i);
                return b;
            };
            foreach (KeyValuePair<object, object> pair in map)
                if (pair.Key is Component) ((Component)pair.Value).CopyFrom((Component)pair.Key, remap);
            AwakeTree(root);
            return root;
        }

        static GameObject CloneObjects(GameObject s, Transform parent, Dictionary<object, object> map)
        {
            GameObject d = new GameObject(s.name) { tag = s.tag, activeSelf = s.activeSelf };
            d.transform.SetParent(parent);
            map[s] = d;
            map[s.transform] = d.transform;
            foreach (Transform t in s.transform.children) CloneObjects(t.gameObject, d.transform, map);
            return d;
        }
    }
}
