// Part of the plain stand-in of the Unity engine that runs the game's scripts outside Unity: the
// player loop (Engine, which the start drives), and Application, Time, Input, Screen, SystemInfo,
// Debug, PlayerPrefs and WWW.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine
{
    /// Not Unity's: the part of the Unity player that the start drives. It registers scene builders,
    /// loads scenes, runs frames and feeds the mouse.
    public static class Engine
    {
        public static Action<string> Output = Console.WriteLine;
        public const float FrameTime = 0.02f;
        internal static int frame;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int building;
        static string pendingLoad;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object wait;
            public float until;
            public int since;
        }

        public static void Print(string line) { Output(line); }
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// Destroys every object, kept ones too, and forgets all state, as a new start of the player.
        public static void Reset()
        {
            foreach (GameObject go in live.ToArray()) DestroyNow(go);
            live.Clear(); doomed.Clear(); routines.Clear(); loading.Clear(); scenes.Clear();
            pendingLoad = null;
            frame = 0;
            Input.Clear();
            Application.ClearLog();
        }

        /// A prefab is an asset: it takes no part in the scene until Instantiate copies it.
        public static GameObject Prefab(GameObject go) { go.prefab = true; return go; }

        public static IEnumerable<GameObject> Objects { get { return live.Where(IsLive).ToList(); } }

        internal static List<T> Live<T>()
        {
            List<T> found = new List<T>();
            foreach (GameObject go in live)
                if (IsLive(go) && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is T t && !c.destroyed) found.Add(t);
            return found;
        }

        static bool IsLive(GameObject go)
        {
            Transform t = go.transform;
            while (t.parent != null) t = t.parent;
            return !go.destroyed && !t.gameObject.prefab;
        }

        internal static void Created(GameObject go) { live.Add(go); }

        internal static void Added(Component c)
        {
            if (building == 0 && IsLive(c.gameObject) && c.gameObject.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (!c.enabledSent && !(c is Behaviour b && !b.enabled) && !c.destroyed)
            {
                c.enabledSent = true;
                Send(c, "OnEnable");
            }
        }

        static void WakeAll()
        {
            foreach (GameObject go in live.ToArray())
                if (IsLive(go) && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray()) Wake(c);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (building > 0 || !IsLive(go)) return;
            if (nowActive) WakeAll();
            else Disable(go);
        }

        static void Disable(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c.enabledSent)
                {
                    c.enabledSent = false;
                    Send(c, "OnDisable");
                }
            foreach (Transform child in go.transform.children.ToArray()) Disable(child.gameObject);
        }

        /// Copies a GameObject with its children and components; references that point into the
        /// original point into the copy. Public fields are what a scene file would hold.
        internal static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            building++;
            GameObject copy = Copy(source, null, map);
            building--;
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Value is Component c && !(c is Transform))
                    foreach (FieldInfo f in Fields(c.GetType()))
                    {
                        object v = f.GetValue(c);
                        if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                        else if (v is Array a) f.SetValue(c, a.Clone());
                        else if (v is IList && v.GetType().IsGenericType) f.SetValue(c, Activator.CreateInstance(v.GetType(), v));
                    }
            if (building == 0) WakeAll();
            return map[original];
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component n = copy.AddComponent(c.GetType());
                // Only public, non-readonly fields are copied. Unity's Instantiate also copies
                // private fields marked SerializeField and gives the copy its own serializable
                // nested objects, which here stay shared with the original.
                foreach (FieldInfo f in Fields(c.GetType())) f.SetValue(n, f.GetValue(c));
                map[c] = n;
            }
            foreach (Transform child in source.transform.children) Copy(child.gameObject, copy.transform, map);
            return copy;
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            return t.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsInitOnly);
        }

        internal static void Keep(Object target)
        {
            Transform t = (target as GameObject ?? ((Component)target).gameObject).transform;
            while (t.parent != null) t = t.parent;
            t.gameObject.kept = true;
        }

        internal static Object Find(Type type)
        {
            return Live<Component>().Find(type.IsInstanceOfType);
        }

        /// Takes effect at the end of the frame.
        internal static void Destroy(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) go.doomed = true;
            doomed.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Component c)
            {
                if (c.enabledSent) Send(c, "OnDisable");
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            if (!(obj is GameObject go)) { obj.destroyed = true; return; }
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            Disable(go);
            foreach (Component comp in go.components) { if (comp.awoken) Send(comp, "OnDestroy"); comp.destroyed = true; }
            go.destroyed = true;
            go.transform.SetParent(null, false);
            live.Remove(go);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            if (!owner || !owner.gameObject.activeInHierarchy) return null;
            Routine r = new Routine { owner = owner, body = body };
            if (Step(r)) routines.Add(r);
            return new Coroutine();
        }

        static bool Step(Routine r)
        {
            try
            {
                if (!r.body.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            r.wait = r.body.Current;
            r.since = frame;
            if (r.wait is WaitForSeconds w) r.until = Time.time + w.seconds;
            return true;
        }

        static bool Ready(Routine r)
        {
            if (r.since == frame) return false;
            if (r.wait is WaitForSeconds) return Time.time + 0.0001f >= r.until;
            if (r.wait is AsyncOperation op) return op.isDone;
            if (r.wait is WWW www) return www.isDone;
            return true;
        }

        internal static AsyncOperation LoadAsync(string scene)
        {
            AsyncOperation op = new AsyncOperation { scene = scene };
            loading.Add(op);
            return op;
        }

        internal static void Load(string scene) { pendingLoad = scene; }

        /// Loads a scene now: every object not kept is destroyed, the scene is built, then woken.
        public static void LoadScene(string name)
        {
            Print("scene " + name);
            foreach (GameObject go in live.ToArray())
                if (go.transform.parent == null && !go.kept && IsLive(go)) DestroyNow(go);
            Application.loadedLevelName = name;
            building++;
            try { scenes[name](); }
            finally { building--; }
            WakeAll();
            EndOfFrame();
            StartAll();
        }

        /// Start for the behaviours that have not had it; nothing is seen between a load and this.
        static void StartAll()
        {
            foreach (MonoBehaviour b in Running())
                if (!b.started && !b.destroyed)
                {
                    b.started = true;
                    Send(b, "Start");
                }
        }

        static void EndOfFrame()
        {
            while (doomed.Count > 0)
            {
                Object o = doomed[0];
                doomed.RemoveAt(0);
                DestroyNow(o);
            }
        }

        static List<MonoBehaviour> Running()
        {
            return Live<MonoBehaviour>().FindAll(b => b.awoken && b.enabled && !b.gameObject.doomed);
        }

        /// One frame: Start for newcomers, FixedUpdate, Update, coroutines, loading, then the end of
        /// the frame (destroys and a pending scene load).
        public static void Frame()
        {
            frame++;
            StartAll();
            // FixedUpdate runs exactly once per frame here, while Unity runs it zero or more times
            // per frame according to its fixed timestep.
            foreach (MonoBehaviour b in Running()) if (b.started && !b.destroyed) Send(b, "FixedUpdate");
            foreach (MonoBehaviour b in Running()) if (b.started && !b.destroyed) Send(b, "Update");
            foreach (Routine r in routines.ToArray())
            {
                if (!r.owner || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
                else if (Ready(r) && !Step(r)) routines.Remove(r);
            }
            AsyncOperation loaded = null;
            foreach (AsyncOperation op in loading.ToArray())
            {
                // An async load gains 0.2 per frame, so the scene loads on the fifth frame and
                // isDone is set only after that. In Unity, progress follows the real loading work.
                op.progress = Math.Min(1f, op.progress + 0.2f);
                if (op.progress < 1f) continue;
                pendingLoad = op.scene;
                loaded = op;
                loading.Remove(op);
            }
            EndOfFrame();
            if (pendingLoad != null)
            {
                string name = pendingLoad;
                pendingLoad = null;
                LoadScene(name);
                if (loaded != null) loaded.isDone = true;
            }
            Input.Clear();
        }

        /// Sends a message to every awake, active behaviour, as the player does on focus changes.
        public static void SendAll(string message, params object[] args)
        {
            foreach (MonoBehaviour b in Running()) Send(b, message, args);
        }

        public static void SetMouse(Vector3 position, bool? pressed)
        {
            Input.mousePosition = position;
            if (pressed == true && !Input.held) Input.down = true;
            if (pressed == false && Input.held) Input.up = true;
            if (pressed.HasValue) Input.held = pressed.Value;
        }

        internal static void Send(Component c, string message, params object[] args)
        {
            Type type = c.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null,
                        args.Select(a => a.GetType()).ToArray(), null);
                messages[(type, message)] = m;
            }
            if (m == null) return;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is fixed at 0.02 s, and time is the frame count since Reset times 0.02, so 50
        /// frames read as 1 s. In Unity both follow the real clock.
        /// </summary>
        public static float deltaTime { get { return Engine.FrameTime; } }
        public static float time { get { return (float)(Engine.frame * (double)Engine.FrameTime); } }
    }

    public enum TouchPhase { Began, Ended }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// The mouse alone: this host has no touch screen.
    public static class Input
    {
        internal static bool down, up, held;
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
        /// <summary>
        /// Only button 0 ever reports a press here; Unity also reports the right button (1) and the
        /// middle button (2).
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        internal static void Clear() { down = up = false; }
    }

    public struct Resolution
    {
        public int width, height;
    }

    /// Set by the start, as a device sets it.
    public static class Screen
    {
        public static int width = 800, height = 600;
        public static float dpi = 160;
        public static bool fullScreen = true;
        public static int sleepTimeout;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
    }

    public enum DeviceType { Desktop }

    /// This machine's figures where .NET has them.
    public static class SystemInfo
    {
        public static string deviceModel { get { return System.Runtime.InteropServices.RuntimeInformation.OSArchitecture + " PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string deviceUniqueIdentifier { get { return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        /// <summary>
        /// These graphics figures are fixed here, whereas Unity reports the real device.
        /// </summary>
        public static string graphicsDeviceName { get { return "none"; } }
        public static string graphicsDeviceVendor { get { return "none"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static int graphicsPixelFillrate { get { return -1; } }
        public static int maxTextureSize { get { return 16384; } }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static string persistentDataPath = ".";
        public static string productName = "", identifier = "", version = "1.0";
        public static int targetFrameRate;
        public static string loadedLevelName { get; internal set; }

        public static void LoadLevel(string name) { Engine.Load(name); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadAsync(name); }
        /// <summary>
        /// Prints the URL instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) { Engine.Print("url " + url); }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
        }
        internal static void ClearLog() { logMessageReceived = null; }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() { return new System.Diagnostics.StackTrace(1).ToString(); }
    }

    public static class Debug
    {
        public static void LogError(object message)
        {
            Engine.Print("error " + message);
            Application.Log(message + "", StackTraceUtility.ExtractStackTrace(), LogType.Error);
        }
        public static void LogException(Exception e)
        {
            Engine.Print("error " + e);
            Application.Log(e.Message, e.StackTrace, LogType.Exception);
        }
    }

    /// Kept in a file under persistentDataPath, so that a later run finds what an earlier one stored.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string loadedFrom;

        static Dictionary<string, int> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (loadedFrom != file)
                {
                    loadedFrom = file;
                    values = new Dictionary<string, int>();
                    if (File.Exists(file))
                        foreach (string line in File.ReadAllLines(file))
                        {
                            int eq = line.LastIndexOf('=');
                            if (eq > 0) values[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1));
                        }
                }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out int v) ? v : defaultValue; }
        /// <summary>
        /// Rewrites the whole file on every call, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(loadedFrom, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    /// Makes the real HTTP request, a GET or a POST with the given body and headers, and finishes it
    /// before the constructor returns.
    public class WWW : YieldInstruction
    {
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };
        public string url { get; private set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public string text { get; private set; }

        public WWW(string url) : this(url, null, null) { }
        /// <summary>
        /// The request finishes before the constructor returns, blocking the caller for up to the
        /// 10 s timeout, so isDone is already true. Unity's WWW downloads in the background and
        /// finishes later.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (HttpResponseMessage response = http.Send(request))
                {
                    text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            isDone = true;
        }
    }
}
