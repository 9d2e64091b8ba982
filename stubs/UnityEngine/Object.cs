// Stand-in for the Unity engine (UnityEngine): not the engine; only what this project's scripts call, so they can run without it.
// Objects: Object (Instantiate, Destroy, null comparison), GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        [NonSerialized] string objectName = "";
        [NonSerialized] internal bool destroyed;

        public virtual string name {
            get { return objectName; }
            set { objectName = value; }
        }

        static bool IsNull(Object o) { return o is null || o.destroyed; }

        /// <summary>
        /// A destroyed object equals null, as in the engine.
        /// </summary>
        public static bool operator ==(Object a, Object b) {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) {
            return other is Object o ? this == o : other is null && destroyed;
        }

        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Copies a GameObject (or the GameObject of a Component, returning the copy's matching
        /// component) with its children, or a Material. See Copy.
        /// </summary>
        public static Object Instantiate(Object original) {
            return Copy(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return Copy(original, position, rotation);
        }

        /// <summary>
        /// The object goes at the end of the current frame (at the end of the next Engine.Frame
        /// when called between frames); a GameObject goes with its children and components.
        /// </summary>
        public static void Destroy(Object obj) {
            Engine.QueueDestroy(obj);
        }

        /// <summary>
        /// Each component of the copy is a fresh instance (field initializers run) given the
        /// original's public field values (every field of the engine's own components, but none
        /// marked [NonSerialized]). Lists and arrays are copied; references to objects inside the
        /// copied hierarchy point at their copies. The copy sits at the root, at the original's
        /// world position and rotation (or the given ones), and is awake at once.
        /// </summary>
        static Object Copy(Object original, Vector3? position, Quaternion? rotation) {
            if (original is Material material) {
                return new Material(material) { name = material.name + "(Clone)" };
            }
            GameObject root = original as GameObject ?? (original as Component)?.gameObject;
            if (root is null) {
                throw new ArgumentException("Instantiate cannot copy a " + original.GetType().Name);
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(root, null, map);
            foreach (KeyValuePair<Object, Object> pair in map) {
                if (pair.Key is Component c) {
                    CopyFields(c, (Component)pair.Value, map);
                }
            }
            copy.name = root.name + "(Clone)";
            copy.transform.localPosition = position ?? root.transform.position;
            copy.transform.localRotation = rotation ?? root.transform.rotation;
            Engine.AwakeTree(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map) {
            var copy = new GameObject(original.name);
            copy.SetActiveQuietly(original.activeSelf);
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.SetParentKeepLocal(parent);
            foreach (Component c in original.components) {
                if (!(c is Transform)) {
                    var component = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(component);
                    map[c] = component;
                }
            }
            foreach (Transform child in original.transform.children) {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType) {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(all)) {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) {
                        continue;
                    }
                    if (!engine && !f.IsPublic) {
                        continue;
                    }
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map) {
            if (value is Object o) {
                return map.TryGetValue(o, out Object copy) ? copy : o;
            }
            if (value is Array array) {
                var copy = (Array)array.Clone();
                if (!array.GetType().GetElementType().IsValueType) {
                    for (int i = 0; i < copy.Length; i++) {
                        copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            return value;
        }
    }

    public sealed class GameObject : Object {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] bool prefab;
        [NonSerialized] bool active = true;

        public GameObject(string name) {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.Register(this);
        }

        /// <summary>
        /// For the engine's part: an object that only serves Instantiate. It and every object
        /// under it are never updated, found, hit or awoken; its copies are ordinary live objects.
        /// </summary>
        public static GameObject Prefab(string name) {
            return new GameObject(name) { prefab = true };
        }

        public Transform transform { get; }

        public bool activeSelf { get { return active; } }

        internal bool activeInHierarchy {
            get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool inPrefab {
            get { return prefab || (!(transform.parent is null) && transform.parent.gameObject.inPrefab); }
        }

        /// <summary>
        /// Live, active and not part of a prefab: the objects the frame runs.
        /// </summary>
        internal bool running { get { return !destroyed && activeInHierarchy && !inPrefab; } }

        /// <summary>
        /// Activating wakes the components that were added while the object was inactive.
        /// </summary>
        public void SetActive(bool value) {
            active = value;
            Engine.AwakeTree(this);
        }

        internal void SetActiveQuietly(bool value) { active = value; }

        /// <summary>
        /// Attaches a new T and, on a running object, calls its Awake at once.
        /// </summary>
        public T AddComponent<T>() where T : Component {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            Attach(component);
            component.OnAdded();
            Engine.Awake(component);
            return component;
        }

        internal void Attach(Component component) {
            component.gameObject = this;
            components.Add(component);
        }

        /// <summary>
        /// The first component that is a T (a subclass counts); null when there is none.
        /// </summary>
        public T GetComponent<T>() {
            foreach (Component c in components) {
                if (c is T found) {
                    return found;
                }
            }
            return default(T);
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        /// <summary>
        /// Calls the method of that name (public or not) on each script of the object, passing
        /// value when the method takes a parameter.
        /// </summary>
        public void SendMessage(string methodName, object value = null) {
            Engine.Send(this, methodName, value);
        }
    }

    public class Component : Object {
        [NonSerialized] GameObject owner;

        public GameObject gameObject {
            get { return owner; }
            internal set { owner = value; }
        }

        public Transform transform { get { return owner.transform; } }

        public override string name {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
        public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }

        /// <summary>
        /// Runs once AddComponent has attached the component, for components that need others.
        /// </summary>
        internal virtual void OnAdded() { }
    }

    public class Behaviour : Component {
        bool isEnabled = true;

        public bool enabled {
            get { return isEnabled; }
            set { isEnabled = value; }
        }
    }

    /// <summary>
    /// Scripts. The frame calls their Awake, Start, FixedUpdate, Update and LateUpdate methods,
    /// public or not, by name (see Engine).
    /// </summary>
    public class MonoBehaviour : Behaviour {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
    }
}
