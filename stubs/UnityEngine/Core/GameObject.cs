// Stand-in for UnityEngine.GameObject: components, activation and searches over the loaded scenes.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Holds an object's components, transform first, and hands activation changes and component
    /// adds to the engine.
    /// </summary>
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData; // set on root objects only; null for assets
        internal bool active = true;
        internal int wiredDepth; // how many field-wiring steps made this object

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        /// <summary>
        /// Any string is taken as a tag here; Unity reports an error for a tag not defined in its
        /// tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) { return this.tag == tag; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(Engine.SceneForNew(), name) { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(SceneData scene, string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives a plain object a
            // Transform.
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            sceneData = scene;
            if (scene != null) scene.roots.Add(this);
        }

        internal SceneData RootScene { get { Transform t = transform; while (t.parent != null) t = t.parent; return t.gameObject.sceneData; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            var tree = Engine.Tree(this);
            var before = Engine.LiveStates(tree);
            active = value;
            Engine.Transition(tree, before);
        }

        public T AddComponent<T>() where T : Component { return (T)Engine.AddComponent(this, typeof(T)); }
        public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }

        public T GetComponent<T>() { foreach (Component c in components) if (c is T) return (T)(object)c; return default(T); }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (Component c in components) if (c is T) l.Add((T)(object)c); return l.ToArray(); }
        public Component GetComponent(Type type) { foreach (Component c in components) if (type.IsInstanceOfType(c)) return c; return null; }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(this, includeInactive || activeInHierarchy, includeInactive, l, true);
            return l.Count > 0 ? l[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(this, includeInactive || activeInHierarchy, includeInactive, l, false);
            return l.ToArray();
        }
        static void Collect<T>(GameObject go, bool visit, bool includeInactive, List<T> found, bool first)
        {
            if (!visit) return;
            foreach (Component c in go.components) if (c is T) { found.Add((T)(object)c); if (first) return; }
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive || child.gameObject.active, includeInactive, found, first);
                if (first && found.Count > 0) return;
            }
        }
        public T GetComponentInParent<T>()
        {
            if (!activeInHierarchy) return default(T);
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        // A visible placeholder shape: a renderer, and a box collider for a cube.
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Unity also adds a MeshFilter and a collider to every primitive; here there is no
            // MeshFilter and only a cube gets a collider.
            var go = new GameObject(type.ToString(), typeof(MeshRenderer));
            if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
            return go;
        }

        // A plain name matches any active object; "a/b" finds child path b below an active object named a.
        public static GameObject Find(string name)
        {
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in Engine.AllObjects(true))
            {
                if (go.name != parts[0] || (rootOnly && go.transform.parent != null)) continue;
                if (parts.Length == 1) return go;
                Transform t = go.transform.Find(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }
}
