// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject, Transform): objects live in scenes, destroyed objects compare equal to null, and the
// lifecycle messages are sent by the Engine class in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Flags that hide an object from the hierarchy or from saving.
    /// </summary>
    [Flags]
    public enum HideFlags
    {
        HideInHierarchy = 1,
    }

    /// <summary>
    /// Base of every engine object. A destroyed object equals null, as in Unity.
    /// </summary>
    public class Object
    {
        private static int nextId;
        private readonly int instanceId = ++nextId;
        private string objectName = string.Empty;

        internal bool destroyed;

        /// <summary>
        /// Every live object, in creation order.
        /// </summary>
        internal static readonly List<Object> all = new List<Object>();

        protected Object()
        {
            all.Add(this);
        }

        /// <summary>
        /// The object's name; a component shares the name of its GameObject.
        /// </summary>
        public virtual string name
        {
            get => objectName;
            set => objectName = value ?? string.Empty;
        }

        /// <summary>
        /// Hierarchy and save flags.
        /// </summary>
        public HideFlags hideFlags { get; set; }

        public override string ToString() => $"{name} ({GetType().FullName})";

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => instanceId;

        private static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => !IsNull(obj);

        /// <summary>
        /// Copies an object: a GameObject with its whole hierarchy, a component with its GameObject, or an asset.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Clone(original, null, null, null);
        }

        /// <summary>
        /// Copies an object under a parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Clone(original, null, null, parent);
        }

        /// <summary>
        /// Copies an object at a position and rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Clone(original, position, rotation, null);
        }

        /// <summary>
        /// Copies an object at a world position and rotation under a parent.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Engine.Clone(original, position, rotation, parent);
        }

        /// <summary>
        /// Destroys an object at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                Engine.pendingDestroy.Add(obj);
            }
        }

        /// <summary>
        /// Keeps the object's root GameObject when another scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.sceneHandle = SceneManager.DontDestroyScene.handle;
            }
        }

        /// <summary>
        /// The live objects of a type in the loaded scenes, and the live assets of that type.
        /// </summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            return FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        /// <summary>
        /// The first live object of a type, or null.
        /// </summary>
        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object
        {
            return FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        }

        /// <summary>
        /// The live objects whose type is or derives from <paramref name="type"/>.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type, bool includeInactive = false)
        {
            return all.Where(obj => !obj.destroyed && type.IsInstanceOfType(obj) && Engine.IsFindable(obj, includeInactive)).ToArray();
        }
    }

    /// <summary>
    /// An entity in a scene holding components.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal int sceneHandle;
        internal bool lifeActive;
        private bool active = true;

        /// <summary>
        /// A new GameObject in the active scene, with a Transform and the given components.
        /// </summary>
        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            sceneHandle = Engine.creatingPrefab ? 0 : SceneManager.GetActiveScene().handle;
            bool rect = components.Any(type => typeof(RectTransform).IsAssignableFrom(type));
            Engine.Attach(this, rect ? new RectTransform() : new Transform());
            foreach (Type type in components.Where(type => !typeof(Transform).IsAssignableFrom(type)))
            {
                AddComponent(type);
            }
        }

        /// <summary>
        /// The GameObject's Transform.
        /// </summary>
        public Transform transform { get; internal set; }

        /// <summary>
        /// The object's own active flag.
        /// </summary>
        public bool activeSelf => active;

        /// <summary>
        /// Active itself and under active parents.
        /// </summary>
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// The tag; "Untagged" by default.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// The layer index.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// The scene of the object's root; invalid for a prefab.
        /// </summary>
        public Scene scene => SceneManager.FindScene(transform.root.gameObject.sceneHandle);

        /// <summary>
        /// Activates or deactivates the object, sending OnEnable/OnDisable to its hierarchy.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active != value)
            {
                active = value;
                Engine.Refresh(this);
            }
        }

        /// <summary>
        /// True when the tag matches.
        /// </summary>
        public bool CompareTag(string value) => tag == value;

        /// <summary>
        /// Adds a component (and the components it requires).
        /// </summary>
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Adds a component of a type (and the components it requires).
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in require.types.Where(needed => needed != null && GetComponent(needed) == null))
                {
                    AddComponent(needed);
                }
            }

            var component = (Component)Activator.CreateInstance(type, true);
            Engine.FillSerialized(component);
            Engine.Attach(this, component);
            Engine.Refresh(this);
            return component;
        }

        /// <summary>
        /// The first component of a type (class or interface), or null.
        /// </summary>
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        /// <summary>
        /// The first component of a type, or null.
        /// </summary>
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        /// <summary>
        /// Every component of a type on this object.
        /// </summary>
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        /// <summary>
        /// Finds a component of a type.
        /// </summary>
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        /// <summary>
        /// Finds a component of a type.
        /// </summary>
        public bool TryGetComponent(Type type, out Component component)
        {
            component = GetComponent(type);
            return component != null;
        }

        /// <summary>
        /// The first component of a type on this object or its descendants.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        /// <summary>
        /// The first component of a type on this object or its descendants.
        /// </summary>
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            return Engine.Hierarchy(this, includeInactive).SelectMany(go => go.components).FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        /// <summary>
        /// Every component of a type on this object and its descendants, depth first.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Engine.Hierarchy(this, includeInactive).SelectMany(go => go.components).Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        /// <summary>
        /// The first component of a type on this object or its ancestors.
        /// </summary>
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if ((includeInactive || t.gameObject.activeInHierarchy) && t.gameObject.TryGetComponent(out T found))
                {
                    return found;
                }
            }

            return default;
        }

        /// <summary>
        /// The first active GameObject with a tag in the loaded scenes, or null.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            return FindObjectsOfType<GameObject>().FirstOrDefault(go => go.tag == tag);
        }
    }

    /// <summary>
    /// A part of a GameObject.
    /// </summary>
    public class Component : Object
    {
        /// <summary>
        /// The GameObject this component is attached to.
        /// </summary>
        public GameObject gameObject { get; internal set; }

        /// <summary>
        /// The GameObject's Transform.
        /// </summary>
        public Transform transform => gameObject.transform;

        /// <summary>
        /// The GameObject's name.
        /// </summary>
        public override string name
        {
            get => gameObject != null ? gameObject.name : base.name;
            set
            {
                if (gameObject != null)
                {
                    gameObject.name = value;
                }
            }
        }

        /// <summary>
        /// The GameObject's tag.
        /// </summary>
        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);

        public bool TryGetComponent(Type type, out Component component) => gameObject.TryGetComponent(type, out component);

        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false) => gameObject.GetComponentInChildren(type, includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);

        public bool CompareTag(string value) => gameObject.CompareTag(value);
    }

    /// <summary>
    /// A component that can be enabled and receives the lifecycle messages.
    /// </summary>
    public class Behaviour : Component
    {
        private bool isEnabled = true;
        internal bool awoken;
        internal bool enableSent;
        internal bool started;

        /// <summary>
        /// Enabling or disabling sends OnEnable/OnDisable while the GameObject is active.
        /// </summary>
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    Engine.Refresh(gameObject);
                }
            }
        }

        /// <summary>
        /// Enabled and on an active GameObject.
        /// </summary>
        public bool isActiveAndEnabled => enableSent;
    }

    /// <summary>
    /// Base of the game's scripts; runs coroutines.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Starts a coroutine; it runs until its first yield at once.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }

            var coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        /// <summary>
        /// Logs a message.
        /// </summary>
        public static void print(object message) => Debug.Log(message);
    }

    /// <summary>
    /// A data asset outside scenes.
    /// </summary>
    public class ScriptableObject : Object
    {
        internal bool awoken;

        /// <summary>
        /// Creates an asset and sends it Awake and OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>
        /// Creates an asset of a type and sends it Awake and OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => Engine.CreateAsset(type, null);
    }

    /// <summary>
    /// Position, rotation and place in the hierarchy of a GameObject.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        /// <summary>
        /// Position relative to the parent.
        /// </summary>
        public Vector3 localPosition { get; set; } = Vector3.zero;

        /// <summary>
        /// Rotation relative to the parent.
        /// </summary>
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        /// <summary>
        /// The parent, or null for a root; setting it keeps the world pose.
        /// </summary>
        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        /// <summary>
        /// The topmost ancestor.
        /// </summary>
        public Transform root => parentTransform == null ? this : parentTransform.root;

        /// <summary>
        /// Number of children.
        /// </summary>
        public int childCount => children.Count;

        /// <summary>
        /// The child at an index.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// World position.
        /// </summary>
        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform == null ? value : Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        /// <summary>
        /// World rotation.
        /// </summary>
        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Inverse(parentTransform.rotation) * value;
        }

        /// <summary>
        /// World rotation in degrees.
        /// </summary>
        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>
        /// Moves this transform under another one, keeping the world pose when asked.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (newParent != null)
            {
                gameObject.sceneHandle = 0;
            }
            else if (gameObject.sceneHandle == 0)
            {
                gameObject.sceneHandle = SceneManager.GetActiveScene().handle;
            }

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }

            Engine.Refresh(gameObject);
        }

        private static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
    }

    /// <summary>
    /// The Transform of a UI element.
    /// </summary>
    public class RectTransform : Transform
    {
    }
}
