// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject, Transform): only the members that the game, host/ and tests/
// use. The engine itself does not run here; Engine.cs plays its frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int lastId;
        private readonly int id = ++lastId;
        internal bool destroyed;

        public string name { get; set; }

        public int GetInstanceID() => id;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => id;

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(Object obj)
        {
            // Marks the root of obj's hierarchy as kept even when obj sits under a parent; Unity
            // applies DontDestroyOnLoad only to root objects and warns for others.
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.kept = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Instantiate(original, parent);

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.Objects)
                if (go.activeInHierarchy && go.GetComponent(type) is Component c)
                    return c;
            return null;
        }

    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        internal bool kept;
        private bool active = true;

        public Transform transform { get; private set; }
        public string tag = "Untagged";

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            // Every GameObject gets a RectTransform here, where Unity gives a plain Transform to
            // objects outside a UI.
            transform = new RectTransform();
            Attach(transform);
            Engine.Register(this);
        }

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal void Attach(Component c)
        {
            c.gameObject = this;
            // The component's name is copied once from its object, so renaming the object later
            // does not rename it; in Unity a component's name is always its object's name.
            c.name = name;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.Sync(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            // Searches the whole subtree, inactive objects included; Unity's
            // GetComponentInChildren() skips inactive ones by default.
            foreach (GameObject go in transform.Subtree())
                if (go.GetComponent(typeof(T)) is Component c)
                    return (T)(object)c;
            return default;
        }

        public bool CompareTag(string value) => tag == value;

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            foreach (GameObject go in transform.Subtree())
                foreach (Component c in go.components.ToArray())
                    Engine.Sync(c);
        }

        public static GameObject Find(string name)
        {
            // Matches the whole name only; Unity's Find also takes a '/'-separated path.
            foreach (GameObject go in Engine.Objects)
                if (go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Engine.Objects)
                if (go.tag == tag && go.activeInHierarchy)
                    return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal bool awoken, enabledState, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public bool CompareTag(string value) => gameObject.CompareTag(value);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set { m_Enabled = value; Engine.Sync(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }

    /// <summary>
    /// Position and scale only (no rotation): the world values go through the parents.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public void SetParent(Transform value, bool worldPositionStays = true)
        {
            Vector3 world = position, scale = lossyScale;
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                Vector3 p = value == null ? Vector3.one : value.lossyScale;
                localScale = new Vector3(Div(scale.x, p.x), Div(scale.y, p.y), Div(scale.z, p.z));
            }
            foreach (GameObject go in Subtree())
                foreach (Component c in go.components.ToArray())
                    Engine.Sync(c);
        }

        private static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
            set
            {
                if (parentTransform == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 d = value - parentTransform.position, s = parentTransform.lossyScale;
                localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public void Translate(float x, float y, float z) => position += new Vector3(x, y, z);

        /// <summary>
        /// A path of child names separated by '/'.
        /// </summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.Find(c => !c.destroyed && c.gameObject.name == part);
                if (current == null)
                    return null;
            }
            return current;
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return gameObject;
            foreach (Transform child in children.ToArray())
                foreach (GameObject go in child.Subtree())
                    yield return go;
        }

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;

        /// <summary>
        /// Always at the origin and sized by sizeDelta alone; Unity offsets rect by the pivot and
        /// sizes it with the anchors too.
        /// </summary>
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
    }
}
