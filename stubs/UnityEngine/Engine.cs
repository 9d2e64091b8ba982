// Stand-in for the Unity engine (UnityEngine): not the engine; only what this project's scripts call, so they can run without it.
// The frame loop that the engine's part (an example program or a test) drives, and the object registry.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// The engine's part: Frame runs one frame, Reset empties the world. Script exceptions are
    /// logged with Debug.LogError and the frame goes on, as in the engine; they are kept in
    /// Exceptions so a test can check that none happened.
    /// </summary>
    public static class Engine {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly List<Exception> exceptions = new List<Exception>();

        /// <summary>
        /// The exceptions that scripts threw since the last Reset.
        /// </summary>
        public static IReadOnlyList<Exception> Exceptions { get { return exceptions; } }

        /// <summary>
        /// One frame of delta seconds (unscaled): input edges, Start for new scripts, FixedUpdate,
        /// the rigidbody step, Update, LateUpdate, then the destroys. Time.deltaTime and
        /// Time.fixedDeltaTime are delta * Time.timeScale; Time.realtimeSinceStartup advances by
        /// delta.
        /// </summary>
        public static void Frame(float delta) {
            Time.Advance(delta);
            Input.BeginFrame();
            foreach (MonoBehaviour script in Scripts()) {
                if (!script.started && script.enabled && script.gameObject.running && !script.destroyed) {
                    Awake(script);
                    script.started = true;
                    Call(script, "Start");
                }
            }
            Run("FixedUpdate");
            foreach (Rigidbody2D body in Live<Rigidbody2D>()) {
                body.Step(Time.fixedDeltaTime);
            }
            Run("Update");
            Run("LateUpdate");
            FlushDestroys();
        }

        /// <summary>
        /// Destroys every object (prefabs too) at once and resets Time, Input, Screen and
        /// Exceptions, for a clean start.
        /// </summary>
        public static void Reset() {
            foreach (GameObject go in objects.ToList()) {
                DestroyNow(go);
            }
            objects.Clear();
            pendingDestroy.Clear();
            exceptions.Clear();
            Time.Reset();
            Input.Reset();
            Screen.showCursor = true;
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        /// <summary>
        /// Components of type T on running objects, in creation order.
        /// </summary>
        internal static List<T> Live<T>() {
            var found = new List<T>();
            foreach (GameObject go in objects.ToList()) {
                if (go.running) {
                    found.AddRange(go.components.OfType<T>());
                }
            }
            return found;
        }

        static List<MonoBehaviour> Scripts() { return Live<MonoBehaviour>(); }

        static void Run(string message) {
            foreach (MonoBehaviour script in Scripts()) {
                if (script.started && script.enabled && script.gameObject.running && !script.destroyed) {
                    Call(script, message);
                }
            }
        }

        /// <summary>
        /// Calls Awake once, when the script's object is running.
        /// </summary>
        internal static void Awake(Component component) {
            if (component is MonoBehaviour script && !script.awoken && script.gameObject.running) {
                script.awoken = true;
                Call(script, "Awake");
            }
        }

        internal static void AwakeTree(GameObject go) {
            foreach (Component c in go.components.ToList()) {
                Awake(c);
            }
            foreach (Transform child in go.transform.children.ToList()) {
                AwakeTree(child.gameObject);
            }
        }

        static void Call(MonoBehaviour script, string message) {
            MethodInfo method = Methods(script.GetType(), message).FirstOrDefault(m => m.GetParameters().Length == 0);
            if (method != null) {
                Invoke(script, method, new object[0]);
            }
        }

        internal static void Send(GameObject go, string message, object value) {
            if (go.destroyed) {
                return;
            }
            foreach (MonoBehaviour script in go.components.OfType<MonoBehaviour>().ToList()) {
                MethodInfo[] candidates = Methods(script.GetType(), message);
                MethodInfo withValue = candidates.FirstOrDefault(m => m.GetParameters().Length == 1
                    && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
                MethodInfo without = candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
                if (withValue != null) {
                    Invoke(script, withValue, new[] { value });
                }
                else if (without != null) {
                    Invoke(script, without, new object[0]);
                }
            }
        }

        static void Invoke(MonoBehaviour script, MethodInfo method, object[] args) {
            try {
                method.Invoke(script, args);
            }
            catch (TargetInvocationException e) {
                exceptions.Add(e.InnerException);
                Debug.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Instance methods of that name declared on the type or its bases up to MonoBehaviour,
        /// most derived first.
        /// </summary>
        static MethodInfo[] Methods(Type type, string name) {
            if (!methods.TryGetValue((type, name), out MethodInfo[] found)) {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var list = new List<MethodInfo>();
                for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType) {
                    list.AddRange(t.GetMethods(flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition));
                }
                found = list.ToArray();
                methods[(type, name)] = found;
            }
            return found;
        }

        internal static void QueueDestroy(Object obj) {
            if (obj is null || obj.destroyed || pendingDestroy.Contains(obj)) {
                return;
            }
            pendingDestroy.Add(obj);
        }

        static void FlushDestroys() {
            while (pendingDestroy.Count > 0) {
                List<Object> batch = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (Object obj in batch) {
                    DestroyNow(obj);
                }
            }
            objects.RemoveAll(go => go.destroyed);
        }

        static void DestroyNow(Object obj) {
            if (obj.destroyed) {
                return;
            }
            if (obj is GameObject go) {
                foreach (Transform child in go.transform.children.ToList()) {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components) {
                    c.destroyed = true;
                }
                go.transform.SetParentKeepLocal(null);
            }
            else if (obj is Component component) {
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }
    }

    public static class Time {
        /// <summary>
        /// The frame's delta times timeScale.
        /// </summary>
        public static float deltaTime { get; private set; }

        /// <summary>
        /// The one physics step per frame covers the whole frame, so this equals deltaTime.
        /// </summary>
        public static float fixedDeltaTime { get; private set; }

        /// <summary>
        /// The sum of the unscaled frame deltas.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }

        public static float timeScale { get; set; } = 1;

        internal static void Advance(float delta) {
            realtimeSinceStartup += delta;
            deltaTime = delta * timeScale;
            fixedDeltaTime = deltaTime;
        }

        internal static void Reset() {
            deltaTime = fixedDeltaTime = realtimeSinceStartup = 0;
            timeScale = 1;
        }
    }

    public enum KeyCode {
        Return,
        Space,
        UpArrow,
        DownArrow
    }

    /// <summary>
    /// The engine's part sets the state (SetMouse, SetButton, SetKey) between frames; the Down
    /// and Up queries hold for the one frame in which the state changed.
    /// </summary>
    public static class Input {
        class State<T> {
            readonly HashSet<T> held = new HashSet<T>();
            HashSet<T> previous = new HashSet<T>(), down = new HashSet<T>(), up = new HashSet<T>();

            public void Set(T item, bool pressed) {
                if (pressed) {
                    held.Add(item);
                }
                else {
                    held.Remove(item);
                }
            }

            public void Begin() {
                down = new HashSet<T>(held.Except(previous));
                up = new HashSet<T>(previous.Except(held));
                previous = new HashSet<T>(held);
            }

            public void Reset() {
                held.Clear();
                previous.Clear();
                down.Clear();
                up.Clear();
            }

            public bool Held(T item) { return held.Contains(item); }
            public bool Down(T item) { return down.Contains(item); }
            public bool Up(T item) { return up.Contains(item); }
        }

        static readonly State<int> buttons = new State<int>();
        static readonly State<KeyCode> keys = new State<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button) { return buttons.Held(button); }
        public static bool GetMouseButtonDown(int button) { return buttons.Down(button); }
        public static bool GetMouseButtonUp(int button) { return buttons.Up(button); }
        public static bool GetKey(KeyCode key) { return keys.Held(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Down(key); }

        /// <summary>
        /// For the engine's part: the mouse position in screen pixels (which Camera maps one to one
        /// to world x and y).
        /// </summary>
        public static void SetMouse(Vector3 position) { mousePosition = position; }

        /// <summary>
        /// For the engine's part: mouse button 0 (left), 1 (right) or 2 (middle) held or not.
        /// </summary>
        public static void SetButton(int button, bool pressed) { buttons.Set(button, pressed); }

        /// <summary>
        /// For the engine's part: a key held or not.
        /// </summary>
        public static void SetKey(KeyCode key, bool pressed) { keys.Set(key, pressed); }

        internal static void BeginFrame() {
            buttons.Begin();
            keys.Begin();
        }

        internal static void Reset() {
            buttons.Reset();
            keys.Reset();
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug {
        /// <summary>
        /// Writes the message to standard output.
        /// </summary>
        public static void Log(object message) { Console.WriteLine(message ?? "Null"); }

        /// <summary>
        /// Writes the message to standard error.
        /// </summary>
        public static void LogError(object message) { Console.Error.WriteLine(message ?? "Null"); }

        /// <summary>
        /// Draws nothing: there is no rendering.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static class Screen {
        public static bool showCursor { get; set; } = true;
    }
}
