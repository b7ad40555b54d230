// Stand-in for UnityEngine.GameObject: name, tag, layer, active state, its components, and the scene-wide lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfRaw = true;
        internal bool registered;
        internal bool keptOnLoad;
        Transform trans;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] types) : this(name, true)
        {
            foreach (Type t in types) AddComponent(t);
        }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives a new GameObject a plain
            // Transform, so a check for a RectTransform succeeds on every object in this stub.
            trans = new RectTransform();
            Attach(trans);
            if (register) Engine.Register(this);
        }

        public Transform transform { get { return trans; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is taken as a tag here, unlike Unity, which throws for a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored, unlike Unity, which reports an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfRaw; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !registered) return false;
                for (Transform t = trans; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfRaw) return false;
                return true;
            }
        }
        static SceneManagement.Scene SceneManager_Active() { return SceneManagement.SceneManager.GetActiveScene(); }

        public void SetActive(bool value)
        {
            if (activeSelfRaw == value) return;
            bool before = activeInHierarchy;
            if (!value && before) Engine.Deactivate(this);
            activeSelfRaw = value;
            if (value && activeInHierarchy) Engine.Activate(this);
        }

        public bool CompareTag(string t) { return tag == t; }

        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform t && trans != null && trans != t) return;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return trans;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy) Engine.Activate(this);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(trans, includeInactive, list);
            return list.ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            Collect(trans, includeInactive, result);
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            GameObject g = t.gameObject;
            if (g.destroyed || !includeInactive && !g.activeSelfRaw) return;
            list.AddRange(g.components.Where(c => !c.destroyed && c is T).Cast<T>());
            foreach (Transform child in t.children.ToList()) Collect(child, includeInactive, list);
        }

        /// <summary>Finds an active object by name, or by a path of names ("Canvas/Panel/Button").</summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                bool fromRoot = name.StartsWith("/");
                string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
                foreach (GameObject go in Engine.AllObjects)
                {
                    if (go.name != parts[0] || !go.activeInHierarchy || fromRoot && go.transform.parent != null) continue;
                    Transform t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.AllObjects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        /// <summary>
        /// A tag that is not defined gives an empty array here, and null from
        /// FindGameObjectWithTag, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.AllObjects.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }
    }
}
