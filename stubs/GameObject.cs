// Stand-in of the Unity engine (see README.md, "The stand-ins"): GameObject, its components, tags, layers,
// activation and the lookups by name and tag.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keptOnLoad;
        internal bool asset;

        /// <summary>
        /// Any string can be set here; Unity throws when a tag is not in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            World.Register(this);
            Attach(new Transform());
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfValue) return false;
                var parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>True for an object of the scene: not destroyed, and not part of a prefab asset.</summary>
        internal bool InScene => !destroyed && !transform.root.gameObject.asset;

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (!wasActive && activeInHierarchy) World.AwakeTree(this);
            if (wasActive && !activeInHierarchy) World.StopCoroutinesInTree(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            if (c is Transform t) transform = t;
            components.Add(c);
        }

        /// <summary>UI components live on a RectTransform: the plain Transform is swapped for one, as in Unity.</summary>
        internal RectTransform UseRectTransform()
        {
            if (transform is RectTransform rect) return rect;
            var old = transform;
            var rt = new RectTransform { localPositionValue = old.localPositionValue, localRotationValue = old.localRotationValue, localScaleValue = old.localScaleValue, gameObject = this };
            rt.parentValue = old.parentValue;
            if (old.parentValue != null) old.parentValue.children[old.parentValue.children.IndexOf(old)] = rt;
            foreach (var child in old.children) { child.parentValue = rt; rt.children.Add(child); }
            components[components.IndexOf(old)] = rt;
            transform = rt;
            return rt;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (var required in type.GetCustomAttributes<RequireComponent>(true))
                if (!components.Any(c => required.type.IsInstanceOfType(c))) AddComponent(required.type);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            c.OnAttached();
            if (c is MonoBehaviour mb) World.Track(mb);
            if (c is MonoBehaviour b && activeInHierarchy && InScene && !World.loading) World.Awake(b);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (!c.destroyed && c is T t) return t;
            return default;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        /// <summary>
        /// The searched object's own components come back even while it is inactive; Unity's
        /// GetComponentInChildren returns one only from an active object.
        /// </summary>
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>The components of this object and of its active children, depth first.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, found, true);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found, bool self)
        {
            if (!self && !go.activeSelfValue) return;
            found.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children) Collect(child.gameObject, found, false);
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects count here; Unity's default returns components only from active
            // ones.
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>Calls the method of that name on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var mb in GetComponents<MonoBehaviour>())
                World.Call(mb, methodName, value == null ? Array.Empty<object>() : new[] { value });
        }

        static IEnumerable<GameObject> Active => World.Objects().Where(g => g.activeInHierarchy);

        /// <summary>
        /// Names are only compared whole; Unity also reads a name with / in it as a path through
        /// the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Active.FirstOrDefault(g => g.name == name);

        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Active.FirstOrDefault(g => g.tag == tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Active.Where(g => g.tag == tag).ToArray();
    }
}
